/*
 * Holds the licence, OS, software, database and build details that make up a configuration filter,
 * and normalises the version string so that a bare number can be turned into a Version. ToString
 * lists the non-null properties by reflection and skips those marked JsonIgnore, so the derived
 * CurrentConfigVersion is left out of both JSON output and the text dump.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;

namespace com.fennozo.ConfigBusinessEntities
{
    public class CRSConfigFilter
    {
        private string _currentVersion;

        public string LicenceCode { get; set; }
        public string CurrentVersion { get => _currentVersion;
            // A blank value becomes "0.0" and a bare major such as "3" becomes "3.0", because
            // Version needs at least two parts; "3.1" is kept as given.
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _currentVersion = "0.0";
                }
                else if(!value.Contains("."))
                {
                    _currentVersion = value + ".0";
                }
                else
                {
                    _currentVersion = value;
                }
            }
        }

        [JsonIgnore]
        public Version CurrentConfigVersion
        {
            get
            {
                // Until the setter has run, the backing field is null, so this covers an instance
                // whose version was never assigned.
                if (string.IsNullOrWhiteSpace(CurrentVersion))
                {
                    CurrentVersion = "0.0";
                }
                return new Version(CurrentVersion);
            }
        }

        public string OS { get; set; }
        public string OSVersionNumber { get; set; }
        public string SoftwareVersion { get; set; }
        public string CurrentDb { get; set; }
        public string BuildType { get; set; }


        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Values of filter:");
            var type = this.GetType();
            foreach (var item in type.GetProperties())
            {
                var propName = item.Name;
                var propValue = item.GetValue(this);
                var customAttr = item.GetCustomAttributes(false);
                if (customAttr != null && customAttr.Length > 0)
                {
                    var jsonIgnoreAttr = customAttr.SingleOrDefault(a => a.GetType() == typeof(JsonIgnoreAttribute));
                    if(jsonIgnoreAttr != null)
                    {
                        continue;
                    }
                }
                // Properties with a null value are left out, not printed as empty.
                if (propValue != null)
                {
                    sb.AppendLine($"{propName}: {propValue.ToString()}");
                }
            }
            return sb.ToString();
        }
    }
}
