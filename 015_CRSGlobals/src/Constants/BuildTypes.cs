namespace com.fennozo.CRSGlobals.Constants
{
    /*
     * Identifies what kind of BT file has been installed
     */
    public static class BuildTypes
    {
        /// <summary>
        /// Const values are compiled into callers, so rebuild dependents after changing one.
        /// </summary>
        public const string OEM = "OEM"; // Generic Product
        public const string ASS = "ASS";
        public const string AGA = "AGA";
    }
}
