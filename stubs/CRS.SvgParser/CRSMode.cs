// Stand-in for CRS.SvgParser's CRSMode (CRS.SvgParser.dll), written for this project: the same numbers as
// com.fennozo.CRSGlobals.Constants.Enums.CRSMode.
namespace CRS.SvgParser
{
    /// <summary>
    /// The product mode the rescue sheet is drawn for.
    /// </summary>
    public enum CRSMode
    {
        CRSMODE_FULL = 1,
        CRSMODE_LITE = 2,
        CRSMODE_EC = 3,
        CRSMODE_HTML = 4,
        CRSMODE_APP_LT = 5,
        CRSMODE_SVG_APP = 6,
        CRSMODE_ADV_FULL = 7,
        CRSMODE_ADV_LITE = 8,
        CRSMODE_BASIC = 9,
        CRSMODE_ADV_BASIC = 10,
        CRSMODE_SVG_APP_BASIC = 11,
        CRSMODE_RSA = 12,
        CRSMODE_ADV_RSA = 13,
        CRSMODE_SVG_APP_RSA = 14,
    }
}
