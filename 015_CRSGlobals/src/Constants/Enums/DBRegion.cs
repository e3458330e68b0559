/*
 * Numbers five database regions 1 to 5, with -1 as invalid and 0 unnamed.
 */
namespace com.fennozo.CRSGlobals.Constants.Enums;

public enum DBRegion
{
    DB_REGION_INVALID = -1,
    DB_REGION_USA     = 1,
    DB_REGION_EU      = 2,
    DB_REGION_PACIFIC = 3,
    DB_REGION_RSA     = 4,
    DB_REGION_UK      = 5,
}
