// Stand-in for CRS.SvgParser's CRSLocale (CRS.SvgParser.dll), written for this project: the same numbers as
// com.fennozo.CRSGlobals.Constants.Enums.CRSLocale, which callers compare it with.
namespace CRS.SvgParser
{
    /// <summary>
    /// The language of the rescue sheet.
    /// </summary>
    public enum CRSLocale
    {
        LOCALE_NLD = 1,
        LOCALE_ENU = 2,
        LOCALE_GER = 3,
        LOCALE_FRA = 4,
        LOCALE_ESP = 5,
        LOCALE_POR = 6,
        LOCALE_ITA = 7,
        LOCALE_POL = 8,
        LOCALE_CZE = 9,
        LOCALE_SWE = 10,
        LOCALE_DAN = 11,
        LOCALE_NOR = 12,
        LOCALE_FIN = 13,
        LOCALE_HUN = 14,
        LOCALE_HRV = 15,
        LOCALE_HEB = 16,
        LOCALE_SLV = 17,
        LOCALE_RUS = 18,
        LOCALE_ARA = 19,
        LOCALE_UKR = 20,
    }
}
