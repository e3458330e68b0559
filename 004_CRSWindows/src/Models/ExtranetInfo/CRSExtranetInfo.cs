using System;

namespace com.fennozo.CRS.Windows.Models.ExtranetInfo
{
    /// <summary>
    /// What the Fennozo extranet last received from this client (stored in the file AppSettings.CRSExtranetInfoFile
    /// names), and how the local licence was activated.
    /// </summary>
    public class CRSExtranetInfo
    {
        /// <summary>
        /// Leaves both versions as empty strings and the timestamp at DateTime's default value.
        /// </summary>
        public CRSExtranetInfo()
        {
        }

        public CRSExtranetInfo(string extranetDatabaseVersion, string extranetSoftwareVersion, LicenseStatus localLicenseStatus)
        {
            ExtranetDatabaseVersion = extranetDatabaseVersion;
            ExtranetSoftwareVersion = extranetSoftwareVersion;
            LocalLicenseStatus = localLicenseStatus;
            // Local time rather than UTC, taken when the instance is created.
            ExtranetUpdateTimestamp = DateTime.Now;
        }

        public string ExtranetDatabaseVersion { get; set; } = string.Empty;

        public string ExtranetSoftwareVersion { get; set; } = string.Empty;

        public LicenseStatus LocalLicenseStatus { get; set; }

        public DateTime ExtranetUpdateTimestamp { get; set; }
    }
}
