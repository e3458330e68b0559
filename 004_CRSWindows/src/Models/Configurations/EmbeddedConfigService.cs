using com.fennozo.CallaLin.Http;
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    /// <summary>
    /// Service class to read and write a config file
    /// If setup with only a ConfigReader it can be used to read the configuration on disk
    /// If setup with a ConfigWriter it can be used to read and write configuration
    /// </summary>
    public class EmbeddedConfigService
    {
        private readonly ConfigReader _configReader;
        private readonly ConfigWriter _configWriter;

        /// <summary>
        /// Constructor takes a ConfigReader as parameter
        /// This is the most simple use of the EmbeddedConfigService, enabling it to read out the provided ConfigReader
        /// </summary>
        /// <param name="configReader">ConfigReader</param>
        public EmbeddedConfigService(ConfigReader configReader)
        {
            // With this constructor _configWriter stays null. IsNewConfigFileAvailable and the
            // first two CopyFile overloads need the two-argument constructor.
            _configReader = configReader ?? throw new ArgumentNullException(nameof(configReader));
        }
        /// <summary>
        /// Constructor takes a ConfigReader and a ConfigWriter as parameters
        /// This can be used to also write a config file
        /// </summary>
        /// <param name="configReader">ConfigReader</param>
        /// <param name="configWriter">ConfigWriter</param>
        public EmbeddedConfigService(ConfigReader configReader, ConfigWriter configWriter)
        {
            _configReader = configReader ?? throw new ArgumentNullException(nameof(configReader));
            _configWriter = configWriter ?? throw new ArgumentNullException(nameof(configWriter));
        }


        public static bool ResourceConfigAvailable(string nameOfConfigResource)
        {
            if (!string.IsNullOrWhiteSpace(nameOfConfigResource))
            {
                // Only the assembly that defines CRSFunctions is searched, so the resource must be
                // embedded there under its full manifest name.
                Assembly assembly = typeof(CRSFunctions).GetTypeInfo().Assembly;
                if (assembly != null)
                {
                    // Contains compares names exactly and is case-sensitive. The count check is
                    // already implied by a successful Contains.
                    if (assembly.GetManifestResourceNames().Count() >= 1
                        && assembly.GetManifestResourceNames().Contains(nameOfConfigResource))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Convenient method to read out the given ConfigReader
        /// </summary>
        /// <returns>EmbeddedConfigFile</returns>
        public EmbeddedConfigFile Read()
        {
            // Returns null when the reader finds nothing, for example when the local file does not
            // exist.
            return this._configReader.ReadConfigFile();
        }

        /// <summary>
        /// Method to read the licencecode from the given licenceInfo object
        /// </summary>
        /// <param name="licenceInfo"></param>
        /// <returns></returns>
        public string GetLicenceCode(LicenceInfo licenceInfo)
        {
            // licenceInfo must not be null. A blank or whitespace-only code comes back as an empty
            // string. The two getters below follow the same rule.
            if (!string.IsNullOrWhiteSpace(licenceInfo.IDCode))
            {
                return licenceInfo.IDCode;
            }
            return String.Empty;
        }

        /// <summary>
        /// Method to read the activationcode from the given licenceInfo object
        /// </summary>
        /// <param name="licenceInfo"></param>
        /// <returns></returns>
        public string GetActivationCode(LicenceInfo licenceInfo)
        {
            if (!string.IsNullOrWhiteSpace(licenceInfo.ActivationCode))
            {
                return licenceInfo.ActivationCode;
            }
            return String.Empty;
        }

        /// <summary>
        /// Method to read the organisation from the given licenceInfo object
        /// </summary>
        /// <param name="licenceInfo"></param>
        /// <returns></returns>
        public string GetOrganisation(LicenceInfo licenceInfo)
        {
            if (!string.IsNullOrWhiteSpace(licenceInfo.Organisation))
            {
                return licenceInfo.Organisation;
            }
            return String.Empty;
        }

        /// <summary>
        /// Method to compare the version of the installed config file to the current available config file
        /// </summary>
        /// <param name="currentInstalledConfigVersion">Version</param>
        /// <returns></returns>
        public bool IsNewConfigFileAvailable(Version currentInstalledConfigVersion)
        {
            // Compares what the writer's reader would supply against the file this service's
            // reader has installed. Returns false when the writer has no reader.
            return _configWriter.HasConfigReader && newConfigFileAvailable(_configReader, _configWriter.GetConfigReader(), currentInstalledConfigVersion);
        }

        /// <summary>
        /// Copies the config file read by the default configreader to the given location
        /// </summary>
        /// <param name="outputFilePath">path where we need the file to be placed</param>
        public void CopyFile(string outputFilePath)
        {
            if (string.IsNullOrWhiteSpace(outputFilePath)) { throw new ArgumentNullException(nameof(outputFilePath)); }
            if (_configWriter == null) 
            { 
                throw new InvalidOperationException("Configwriter not initialised"); 
            }
            if (!this._configWriter.HasConfigReader)
            {
                // Fallback to the embedded resource reader. The reader stays set on the writer, so
                // later calls use it as well.
                _configWriter.SetConfigReader(new ResourceConfigReader("com.fennozo.CRS.Configurations.config.json"));
            }
            _configWriter.WriteConfigFile(outputFilePath);
        }

        /// <summary>
        /// Copies the config file read by the given source configreader to the given location
        /// </summary>
        /// <param name="outputFilePath">path where we need the file to be placed</param>
        /// <param name="sourceConfigReader">ConfigReader to read with</param>
        public void CopyFile(string outputFilePath, ConfigReader sourceConfigReader)
        {
            if (string.IsNullOrWhiteSpace(outputFilePath)) { throw new ArgumentNullException(nameof(outputFilePath)); }
            if (sourceConfigReader == null) { throw new ArgumentNullException(nameof(sourceConfigReader)); }
            if (_configWriter == null) { throw new InvalidOperationException("Configwriter not initialised"); }
            // Replaces the writer's reader permanently. Later calls to the one-argument CopyFile
            // and to IsNewConfigFileAvailable then use sourceConfigReader.
            _configWriter.SetConfigReader(sourceConfigReader);
            _configWriter.WriteConfigFile(outputFilePath);
        }

        /// <summary>
        /// Copies the config file read by the source configreader of the given configwriter to the given location
        /// </summary>
        /// <param name="outputFilePath">path where we need the file to be placed</param>
        /// <param name="configWriter">ConfigWriter containing ConfigReader to use for reading</param>
        public void CopyFile(string outputFilePath, ConfigWriter configWriter)
        {
            if (string.IsNullOrWhiteSpace(outputFilePath)) { throw new ArgumentNullException(nameof(outputFilePath)); }
            if (configWriter == null) { throw new InvalidOperationException("Configwriter not initialised"); }
            if (!configWriter.HasConfigReader) { throw new ArgumentNullException("Configwriter has no initialised configreader"); }
            // Uses the writer passed in, not _configWriter, so this overload also works with the
            // single-argument constructor.
            configWriter.WriteConfigFile(outputFilePath);
        }
        
        /// <summary>
        /// Check if there is a new config file available
        /// </summary>
        /// <param name="currentConfigReader">The ConfigReader reading the current configfile</param>
        /// <param name="newConfigReader">The ConfigReader reading a potential new configfile</param>
        /// <param name="versionOfCurrentInstalledConfig">Version of the installed configfile</param>
        /// <returns></returns>
        private bool newConfigFileAvailable(ConfigReader currentConfigReader, ConfigReader newConfigReader, Version versionOfCurrentInstalledConfig)
        {
            EmbeddedConfigFile newConfigfile = null;
            EmbeddedConfigFile currentconfigfile = null;

            if (currentConfigReader != null && newConfigReader != null)
            {
                newConfigfile = newConfigReader.ReadConfigFile();
                // Both sources are read in full on every call, and nothing is cached between
                // calls.
                currentconfigfile = currentConfigReader.ReadConfigFile();

                // A readable new file counts as an update when nothing is installed, whatever its
                // version.
                if (newConfigfile != null && currentconfigfile == null)
                {
                    return true;
                }

                if (newConfigfile != null && currentconfigfile != null)
                {
                    // Any change of licence code counts as new, regardless of versions. When the
                    // current file has no LicenceInfo, the expression is null and this check is
                    // skipped.
                    if (!currentconfigfile.LicenceInfo?.IDCode.Equals(newConfigfile.LicenceInfo?.IDCode) == true)
                    {
                        return true;
                    }
                    // new Version throws when the new file has no ConfigVersion or it is not a
                    // valid version string. Example: installed 1.2 and new "1.3" returns true.
                    if (new Version(newConfigfile?.ConfigInfo?.ConfigVersion) > versionOfCurrentInstalledConfig)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
