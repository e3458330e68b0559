namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// Properties of the device CRS runs on
    /// </summary>
    public class DeviceProperties
    {
        public string DeviceName { get; set; }

        public string Model { get; set; }

        public XPlatform Platform { get; set; }

        public string SoftwareVersion { get; set; }

        public XDeviceType DeviceType { get; set; }

        public string SystemVersion { get; set; }

        /// <summary>
        /// Null means no figure is available. Zero is a real value meaning no free space.
        /// </summary>
        public ulong? FreeAvailableSpace { get; set; }

        public bool UsingVM { get; set; }
    }
}
