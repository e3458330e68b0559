/*
 * Base for readers that turn a configuration JSON document into an EmbeddedConfigFile; subclasses
 * supply the raw text through GetRawJson and the full object through ReadConfigFile. The public
 * getters for update reader type, config version and licence code each call GetRawJson anew. Each
 * passes the text to a matching protected Parse method, which reads one field with JObject instead
 * of deserializing the whole file. When the raw text is empty or whitespace, each getter returns
 * its default without parsing: RESOURCE, null or an empty string. ReadCurrentConfigFile is a
 * shared helper for subclasses that read from a file path.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    /// <summary>
    /// Abstract ConfigReader which reads out the configuration from the supplied path
    /// </summary>
    public abstract class ConfigReader
    {
        /// <summary>
        /// Must be implemented for the specific reader
        /// </summary>
        /// <returns>EmbeddedConfigFile embodying all needed config info for running the app</returns>
        public abstract EmbeddedConfigFile ReadConfigFile();
        /// <summary>
        /// Should be implemented with an extra validation on whether the raw json is correct
        /// </summary>
        /// <returns>Raw json in string format</returns>
        protected abstract string GetRawJson();
        /// <summary>
        /// Reads the configfile from the given path
        /// </summary>
        /// <param name="pathToCurrentFile">path to the embedded config file</param>
        /// <returns>The embedded config file read from disk</returns>
        protected EmbeddedConfigFile ReadCurrentConfigFile(string pathToCurrentFile)
        {
            // Stays null when the file does not exist, so callers must handle a null result;
            // exceptions from reading or deserializing are not caught here.
            EmbeddedConfigFile embeddedConfigFile = null;
            if (File.Exists(pathToCurrentFile))
            {
                using (StreamReader sr = new StreamReader(pathToCurrentFile))
                {
                    string raw = sr.ReadToEnd();
                    embeddedConfigFile = JsonConvert.DeserializeObject<EmbeddedConfigFile>(raw);
                }
            }
            return embeddedConfigFile;
        }
        /// <summary>
        /// Gets the update reader type that is in the config file
        /// </summary>
        /// <returns>ConfigReaderType</returns>
        public virtual ConfigReaderType GetUpdateReaderType()
        {
            ConfigReaderType configReaderType = ConfigReaderType.RESOURCE;
            string rawJson = GetRawJson();
            if (!string.IsNullOrWhiteSpace(rawJson))
            {
                configReaderType = ParseUpdateReaderType(rawJson);
            }
            return configReaderType;
        }

        /// <summary>
        /// A null result means there was no raw JSON or no ConfigVersion field; the service builder
        /// uses null to leave a source out of its version comparison.
        /// </summary>
        public virtual Version GetConfigFileVersion()
        {
            Version configFileVersion = null;
            string rawJson = GetRawJson();
            if (!string.IsNullOrWhiteSpace(rawJson))
            {
                configFileVersion = ParseConfigFileVersion(rawJson);
            }
            return configFileVersion;
        }

        /// <summary>
        /// Returns the 8-character code from ParseConfigFileLicenceCode, or an empty string; the
        /// service builder compares sources' licence codes through this method.
        /// </summary>
        public virtual string GetConfigLicenceCode()
        {
            string licenceCode = string.Empty;
            string rawJson = GetRawJson();
            if (!string.IsNullOrWhiteSpace(rawJson))
            {
                licenceCode = ParseConfigFileLicenceCode(rawJson);
            }
            return licenceCode;
        }

        /// <summary>
        /// Parses the updatereadertype from the raw json
        /// </summary>
        /// <param name="rawJson">raw json read out of the embedded config file</param>
        /// <returns>ConfigReaderType</returns>
        protected virtual ConfigReaderType ParseUpdateReaderType(string rawJson)
        {
            ConfigReaderType configReaderType = ConfigReaderType.RESOURCE;
            string updateReaderStringValue = string.Empty;
            if (!string.IsNullOrWhiteSpace(rawJson))
            {
                JObject parsed = JObject.Parse(rawJson);
                // Both keys are looked up by exact name; when the ConfigInfo section itself is
                // absent, the second indexer runs on null and throws instead of falling back to
                // RESOURCE.
                JToken updateReaderToken = parsed["ConfigInfo"]["UpdateConfigReader"];
                if (updateReaderToken != null)
                {
                    updateReaderStringValue = updateReaderToken.ToString();
                    if (!string.IsNullOrWhiteSpace(updateReaderStringValue))
                    {
                        // Enum.Parse is case-sensitive here and throws ArgumentException for a
                        // value that names no ConfigReaderType member.
                        configReaderType = (ConfigReaderType)Enum.Parse(typeof(ConfigReaderType), updateReaderStringValue);
                    }
                }
            }
            return configReaderType;
        }

        protected virtual Version ParseConfigFileVersion(string rawJson)
        {
            Version configFileVersion = null;
            if (!string.IsNullOrWhiteSpace(rawJson))
            {
                JObject parsed = JObject.Parse(rawJson);
                JToken configFileVersionToken = parsed["ConfigInfo"]["ConfigVersion"];
                if (configFileVersionToken != null)
                {
                    // Version(string) needs two to four numeric parts: "2.1" gives 2.1, while "2"
                    // or "2.x" throws, and the exception reaches the caller.
                    configFileVersion = new Version(configFileVersionToken.Value<string>());
                }
            }
            return configFileVersion;
        }

        /// <summary>
        /// Reduces IDCode to an 8-character code: an 8-character value is kept, and 25- or
        /// 29-character values are cut down by taking eight fixed positions. Any other length gives
        /// an empty string. Surrounding whitespace is trimmed before the length is checked.
        /// </summary>
        protected virtual string ParseConfigFileLicenceCode(string rawJson)
        {
            string licenceCode = string.Empty;
            StringBuilder formattedLicenceBuilder = new StringBuilder();
            string rawLicenceCode = string.Empty;
            if (!string.IsNullOrWhiteSpace(rawJson))
            {
                JObject parsed = JObject.Parse(rawJson);
                JToken licenceCodeToken = parsed["LicenceInfo"]["IDCode"];
                if (licenceCodeToken != null)
                {
                    rawLicenceCode = licenceCodeToken.Value<string>();
                    if (rawLicenceCode.Trim().Length == 8)
                    {
                        licenceCode = rawLicenceCode.Trim();
                    }
                    else if (rawLicenceCode.Trim().Length == 25)
                    {
                        // Takes zero-based positions 1, 3, 5, 9, 12, 17, 20 and 24; for example
                        // ABCDEFGHIJKLMNOPQRSTUVWXY becomes BDFJMRUY.
                        var array = rawLicenceCode.Trim().ToArray();
                        formattedLicenceBuilder.Append(array.ElementAt(1));
                        formattedLicenceBuilder.Append(array.ElementAt(3));
                        formattedLicenceBuilder.Append(array.ElementAt(5));
                        formattedLicenceBuilder.Append(array.ElementAt(9));
                        formattedLicenceBuilder.Append(array.ElementAt(12));
                        formattedLicenceBuilder.Append(array.ElementAt(17));
                        formattedLicenceBuilder.Append(array.ElementAt(20));
                        formattedLicenceBuilder.Append(array.ElementAt(24));
                        licenceCode = formattedLicenceBuilder.ToString();
                    }
                    else if (rawLicenceCode.Trim().Length == 29)
                    {
                        // Takes zero-based positions 1, 3, 6, 10, 14, 20, 24 and 28, the last
                        // being the final character, so a 29-character input also yields exactly
                        // eight characters.
                        var array = rawLicenceCode.Trim().ToArray();
                        formattedLicenceBuilder.Append(array.ElementAt(1));
                        formattedLicenceBuilder.Append(array.ElementAt(3));
                        formattedLicenceBuilder.Append(array.ElementAt(6));
                        formattedLicenceBuilder.Append(array.ElementAt(10));
                        formattedLicenceBuilder.Append(array.ElementAt(14));
                        formattedLicenceBuilder.Append(array.ElementAt(20));
                        formattedLicenceBuilder.Append(array.ElementAt(24));
                        formattedLicenceBuilder.Append(array.ElementAt(28));
                        licenceCode = formattedLicenceBuilder.ToString();
                    }
                }
            }
            return licenceCode;
        }
    }
}
