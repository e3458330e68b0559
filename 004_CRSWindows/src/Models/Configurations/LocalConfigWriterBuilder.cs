namespace com.fennozo.CRS.Windows.Models.Configurations
{
    /// <summary>
    /// Builder class for LocalConfigWriter
    /// </summary>
    public class LocalConfigWriterBuilder : ConfigWriterBuilder<LocalConfigWriter, LocalConfigWriterBuilder>
    {
        private ConfigReader _configReader;

        /// <summary>
        /// Sets the configreader to be used by the ConfigWriter self
        /// </summary>
        /// <param name="configReader">ConfigReader</param>
        public LocalConfigWriterBuilder SetConfigReader(ConfigReader configReader)
        {
            // No null check here. The LocalConfigWriter constructor rejects null when Build runs.
            _configReader = configReader;
            return this;
        }

        /// <summary>
        /// Builds a LocalConfigWriter
        /// </summary>
        /// <returns>LocalConfigWriter</returns>
        public override LocalConfigWriter Build()
        {
            // A null or unset reader makes the base constructor throw ArgumentNullException, so
            // SetConfigReader must be called with a reader before Build.
            return new LocalConfigWriter(_configReader);
        }
    }
}
