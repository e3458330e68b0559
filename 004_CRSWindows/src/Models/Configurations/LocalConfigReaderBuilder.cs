/*
 * Builds a LocalConfigReader from a path given through SetLocalConfigPath; Build throws
 * InvalidOperationException when the path is null, empty or whitespace, so the path must be set
 * before building.
 */
using System;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class LocalConfigReaderBuilder : ConfigReaderBuilder<LocalConfigReader, LocalConfigReaderBuilder>
    {
        private string _localConfigPath;

        public LocalConfigReaderBuilder SetLocalConfigPath(string localConfigPath)
        {
            _localConfigPath = localConfigPath;
            return this;
        }

        public override LocalConfigReader Build()
        {
            if (string.IsNullOrWhiteSpace(_localConfigPath))
            {
                throw new InvalidOperationException("Path to configfile is not set");
            }

            return new LocalConfigReader(_localConfigPath);
        }
    }
}
