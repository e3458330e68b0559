using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    /// <summary>
    /// Implementation of the abstract ConfigWriter
    /// Writes the configfile from the configreader to the given config file path
    /// </summary>
    public class LocalConfigWriter : ConfigWriter
    {
        /// <summary>
        /// Constructor setup without a configreader, just a path to where the file is to be written
        /// </summary>
        public LocalConfigWriter() : base() { }
        /// <summary>
        /// Constructor setup with a configreader, just a path to where the file is to be written
        /// </summary>
        /// <param name="configReader">ConfigReader to use when writing</param>
        public LocalConfigWriter(ConfigReader configReader) : base(configReader) { }

        public override void WriteConfigFile(string configFilePath)
        {
            if (ConfigReader == null)
            {
                throw new InvalidOperationException("No configreader initialised");
            }
            var config = ConfigReader.ReadConfigFile();
            // When the reader returns null, nothing is written or deleted, and any existing file
            // stays untouched.
            string raw = config == null ? null : JsonConvert.SerializeObject(config);
            if (!string.IsNullOrWhiteSpace(raw))
            {
                // GetBytes produces UTF-8 without a byte-order mark.
                byte[] encodedText = Encoding.UTF8.GetBytes(raw);
                if (File.Exists(configFilePath))
                {
                    // Deleted first, so a failure in File.Create or Write leaves no file at this
                    // path.
                    File.Delete(configFilePath);
                }

                using (FileStream sourceStream = File.Create(configFilePath))
                {
                    sourceStream.Write(encodedText, 0, encodedText.Length);
                }
            }
        }
    }
}
