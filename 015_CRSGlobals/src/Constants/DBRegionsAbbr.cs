/*
 * Holds the database region abbreviations as string constants; the RSA entry's value is SA rather
 * than RSA.
 */
namespace com.fennozo.CRSGlobals.Constants
{
    /*
    * Database Regions
    */
    public static class DBRegionsAbbr
    {
        public const string EU = "EU";
        public const string PAC = "PAC";
        public const string UK = "UK";
        public const string USA = "USA";
        public const string RSA = "SA";
    }
}
