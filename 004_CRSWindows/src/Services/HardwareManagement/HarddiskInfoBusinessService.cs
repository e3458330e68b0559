using System;
using System.IO;
using System.Management;

using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.HardwareManagement
{
    /// <summary>
    /// Retrieves information about the hard disks through WMI.
    /// </summary>
    public class HarddiskInfoBusinessService : IHarddiskInfoBusinessService
    {
        private readonly ILogger<HarddiskInfoBusinessService> _logger;

        public HarddiskInfoBusinessService(ILogger<HarddiskInfoBusinessService> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Gets the physical disk that holds the drive the application runs from
        /// (Win32_LogicalDisk -> Win32_DiskPartition -> Win32_DiskDrive).
        /// </summary>
        public PhysicalDisk GetPhysicalDiskFromCurrentDrive()
        {
            _logger.LogTrace($"Executing {nameof(HarddiskInfoBusinessService)}::{nameof(GetPhysicalDiskFromCurrentDrive)}");

            // Win32_LogicalDisk.DeviceID has no trailing backslash, so "C:\" from GetPathRoot
            // becomes "C:".
            string drive = Path.GetPathRoot(AppContext.BaseDirectory).TrimEnd('\\');
            PhysicalDisk physicalDisk = new() { SerialNumber = string.Empty };

            using ManagementObjectSearcher partitionSearcher = new($"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{drive}'}} WHERE AssocClass = Win32_LogicalDiskToPartition");
            foreach (ManagementObject partition in partitionSearcher.Get())
            {
                using ManagementObjectSearcher diskSearcher = new($"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{partition["DeviceID"]}'}} WHERE AssocClass = Win32_DiskDriveToDiskPartition");
                // Only the first disk of the first partition is used. Its serial is trimmed, and a
                // missing value gives an empty string.
                foreach (ManagementObject disk in diskSearcher.Get())
                {
                    physicalDisk.SerialNumber = disk["SerialNumber"]?.ToString()?.Trim() ?? string.Empty;
                    return physicalDisk;
                }
            }

            // Reached when WMI returns no partition or disk. The caller gets an empty
            // SerialNumber, never null.
            _logger.LogWarning($"{nameof(GetPhysicalDiskFromCurrentDrive)}:: No physical disk found for drive {drive}");
            return physicalDisk;
        }
    }
}
