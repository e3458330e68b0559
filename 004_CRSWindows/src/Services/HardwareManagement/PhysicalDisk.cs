namespace com.fennozo.CRS.Windows.Services.HardwareManagement
{
    /// <summary>
    /// A physical disk of the device.
    /// </summary>
    public class PhysicalDisk
    {
        /// <summary>
        /// Set to empty rather than null by HarddiskInfoBusinessService when unknown.
        /// </summary>
        public string SerialNumber { get; set; }
    }
}
