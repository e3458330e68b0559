namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// Hardware fingerprint of the device
    /// </summary>
    public class Fingerprint
    {
        public string FingerPrintString { get; set; }

        public FPType FingerPrintType { get; set; }

        public int Error { get; set; }
    }
}
