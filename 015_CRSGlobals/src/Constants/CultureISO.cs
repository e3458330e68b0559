namespace com.fennozo.CRSGlobals.Constants
{
    /*
   * ISO 639-1 Codes
   * 
   * NOTES
   * - Faroese support inbuilt with dotnet version 5 as of hance removed from satellite resource assemblies
   * - Hebrew identified as "he" with the new march - 2022 release updates
   */
    public static class CultureISO
    {
        /// <summary>
        /// Two-letter neutral codes with no region part, e.g. "de" rather than "de-DE".
        /// </summary>
        public const string GERMAN = "de";
        public const string DUTCH = "nl";
        public const string FRENCH = "fr";
        public const string SPANISH = "es";
        public const string PORTUGUESE = "pt";
        public const string ITALIAN = "it";
        public const string POLISH = "pl";
        public const string CZECH = "cs";
        public const string SWEDISH = "sv";
        public const string DANISH = "da";
        /// <summary>
        /// "nn" is the ISO 639-1 code for Norwegian Nynorsk; Bokmål is "nb" and the macrolanguage
        /// is "no".
        /// </summary>
        public const string NORWEGIAN = "nn";
        public const string FINNISH = "fi";
        public const string HUNGARIAN = "hu";
        public const string CROATIAN = "hr";
        public const string HEBREW = "he";
        public const string SLOVENIAN = "sl";
        public const string RUSSIAN = "ru";
        public const string ARABIC = "ar";
        public const string UKRAINIAN = "uk";
        public const string FAROESE = "fo";
    }
}
