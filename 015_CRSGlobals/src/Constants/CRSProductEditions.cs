namespace com.fennozo.CRSGlobals.Constants
{
    /*
    * All static constants related to CRSHeader.Details (CRSProductEdition)
    * 
    * Lite - Plus - RSA Editions are specific to the RDW project. Otherwise
    * basic - full - lite are the 3 standard editions in STD projects.
    * 
    */
    public static class CRSProductEditions
    {
        /// <summary>
        /// Full names are listed in the same order as the abbreviations below, so keep both lists
        /// aligned when adding an edition.
        /// </summary>
        public const string STD_LITE = "Standard Lite Edition";
        public const string STD_BASIC = "Standard Basic Edition";
        public const string STD_FULL = "Standard Edition";
        public const string STD_RSA = "Standard Road Assist Edition";
        public const string RDW = "RDW Edition";
        public const string VIN = "VIN Edition";
        public const string RDW_LITE = "RDW Lite Edition";
        public const string RDW_RSA = "RDW Road Assist Edition";
        public const string RDW_PLUS = "RDW+ Edition";
        public const string RDW_PLUS_LITE = "RDW+ Lite Edition";

        /// <summary>
        /// STD_FULL_ABBR is bare "STD" because the full edition name carries no qualifier, unlike
        /// Lite, Basic and RSA.
        /// </summary>
        public const string STD_LITE_ABBR = "STD Lite";
        public const string STD_BASIC_ABBR = "STD Basic";
        public const string STD_FULL_ABBR = "STD";
        public const string STD_RSA_ABBR = "STD RSA";
        public const string RDW_ABBR = "RDW";
        public const string VIN_ABBR = "VIN";
        public const string RDW_LITE_ABBR = "RDW Lite";
        public const string RDW_RSA_ABBR = "RDW RSA";
        public const string RDW_PLUS_ABBR = "RDW+";
        public const string RDW_PLUS_LITE_ABBR = "RDW+ Lite";
    }
}
