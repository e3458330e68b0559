/*
 * Holds the ConfigInfo section of the config JSON, where UpdateConfigReader is read and written as
 * the enum's name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class ConfigInfo
    {
        public string FileVersion { get; set; }
        public string ConfigVersion { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ConfigReaderType? UpdateConfigReader { get; set; }
    }
}
