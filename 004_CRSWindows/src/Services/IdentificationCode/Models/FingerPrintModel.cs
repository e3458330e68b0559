namespace com.fennozo.CRS.Windows.Services.IdentificationCode.Models
{
    /// <summary>
    /// The content of the fingerprint file (crs.bin).
    /// </summary>
    public class FingerPrintModel
    {
        /// <summary>
        /// Property names are the JSON keys in the file; renaming one breaks reading existing
        /// files.
        /// </summary>
        public string HardwareProperties { get; set; }

        public string Serialnumber { get; set; }

        public string UniqueGuid { get; set; }
    }
}
