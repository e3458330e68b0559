/*
 * Names fifteen countries by fixed numbers that are neither sorted nor contiguous, and none is 0.
 */
namespace com.fennozo.CRSGlobals.Constants.Enums;

public enum SystemLanguageID
{
    AUSTRALIA            = 12,
    BELGIUM              = 21,
    CANADA               = 39,
    DENMARK              = 36,
    GERMANY              = 94,
    LIECHTENSTEIN        = 145,
    NORWAY               = 177,
    NEW_ZEALAND          = 183,
    SOUTH_AFRICA         = 209,
    SWEDEN               = 221,
    SWITZERLAND          = 223,
    UNITED_ARAB_EMIRATES = 224,
    UK                   = 242,
    USA                  = 244,
    /// <summary>
    /// Declared last, yet its value 81 falls between the others, so declaration order says nothing
    /// about value.
    /// </summary>
    FRO                  = 81,
}
