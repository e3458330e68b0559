using System;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    /// <summary>
    /// Abstract class for the ConfigWriter
    /// It can use a ConfigReader to read the config from and then write it to another location
    /// </summary>
    public abstract class ConfigWriter
    {
        /// <summary>
        /// Writes the given configfile to the given path
        /// </summary>
        /// <param name="configFilePath">path where the config file should be written to</param>
        public abstract void WriteConfigFile(string configFilePath);

        /// <summary>
        /// Confogreader from which the configfile is read
        /// </summary>
        protected ConfigReader ConfigReader { get; private set; }

        /// <summary>
        /// Leaves ConfigReader null, so HasConfigReader stays false until SetConfigReader is
        /// called. Writers must check for a reader before calling WriteConfigFile. A null argument
        /// is rejected by the other constructor and by the setter, so the reader can only be unset
        /// through this constructor.
        /// </summary>
        public ConfigWriter() { }

        /// <summary>
        /// Constructor using a given ConfigReader
        /// </summary>
        /// <param name="configReader"></param>
        public ConfigWriter(ConfigReader configReader) { this.ConfigReader = configReader ?? throw new ArgumentNullException(nameof(configReader)); }

        /// <summary>
        /// Allows changing the configreader
        /// </summary>
        /// <param name="configReader">ConfigReader</param>
        public void SetConfigReader(ConfigReader configReader) { this.ConfigReader = configReader ?? throw new ArgumentNullException(nameof(configReader)); }

        /// <summary>
        /// Fetches the current configreader
        /// </summary>
        /// <returns>ConfigReader or null</returns>
        public ConfigReader GetConfigReader() { return this.ConfigReader; }

        /// <summary>
        /// Returns if the configreader is set
        /// </summary>
        public bool HasConfigReader { get { return this.ConfigReader != null; } }
    }
}
