namespace com.fennozo.CRS.Windows.Services.HardwareManagement
{
    /// <summary>
    /// Represents a business service for retrieving information about the hard disks.
    /// </summary>
    public interface IHarddiskInfoBusinessService
    {
        /// <summary>
        /// Returns a disk with an empty SerialNumber when none can be resolved.
        /// </summary>
        PhysicalDisk GetPhysicalDiskFromCurrentDrive();
    }
}
