using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Models
{
    /// <summary>
    /// Data class sent as parameter to the update ExecuteAsync method.
    /// </summary>
    public class DataInstallationInfo
    {
        /// <summary>
        /// The installation files (only the file names, it is assumed that they are found in the download folder).
        /// </summary>
        public IEnumerable<string> InstallationFiles;

        /// <summary>
        /// Destination folder for the files.
        /// </summary>
        public string DestinationFolder;

        /// <summary>
        /// Specifies if the source file shall overwrite an existing destination file.
        /// </summary>
        public bool OverwriteExistingFiles = true;
    }
}
