// Stand-in for CRS.SvgParser's DBRegion (CRS.SvgParser.dll), written for this project: the same numbers as
// com.fennozo.CRSGlobals.Constants.Enums.DBRegion.
namespace CRS.SvgParser
{
    /// <summary>
    /// The region of the vehicle database.
    /// </summary>
    public enum DBRegion
    {
        DB_REGION_INVALID = -1,
        DB_REGION_USA     = 1,
        DB_REGION_EU      = 2,
        DB_REGION_PACIFIC = 3,
        DB_REGION_RSA     = 4,
        DB_REGION_UK      = 5,
    }
}
