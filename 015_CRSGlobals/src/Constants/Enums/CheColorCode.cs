/*
 * Maps four colour codes to 0 through 3; the default 0 is UNKNOWN.
 */
namespace com.fennozo.CRSGlobals.Constants.Enums;

public enum CheColorCode
{
    UNKNOWN = 0,
    WHITE   = 1,
    GREEN   = 2,
    BLUE    = 3,
}
