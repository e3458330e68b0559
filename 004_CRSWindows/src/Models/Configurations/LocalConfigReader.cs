using System;
using System.IO;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class LocalConfigReader : ConfigReader
    {
        /// <summary>
        /// local path to configfile
        /// </summary>
        public string ConfigFilePath { get; private set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path">Path to config file</param>
        public LocalConfigReader(string path) { this.ConfigFilePath = path ?? throw new ArgumentNullException(nameof(path)); }

        /// <summary>
        /// Unlike GetRawJson, this path does not catch read or parse errors.
        /// </summary>
        public override EmbeddedConfigFile ReadConfigFile()
        {
           return ReadCurrentConfigFile(this.ConfigFilePath);
        }

        /// <summary>
        /// Reads the raw json from the embedded config file
        /// </summary>
        /// <returns>raw json in string format</returns>
        protected override string GetRawJson()
        {
            string rawJson = string.Empty;
            if (File.Exists(this.ConfigFilePath))
            {
                // Read failures such as a locked file or missing rights become an empty string,
                // which callers treat like a missing file.
                try
                {
                    rawJson = File.ReadAllText(this.ConfigFilePath);
                }
                catch
                {
                    rawJson = string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
            return rawJson;
        }
    }
}
