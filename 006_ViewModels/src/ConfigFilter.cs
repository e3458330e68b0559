/*
 * Carries the values used to query a configuration: licence, OS, OS version, software version,
 * current database and build type.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public class ConfigFilter
    {
        public string LicenceCode { get; set; }

        public string OS { get; set; }

        private string _osVersionNumber = string.Empty;

        public string OSVersionNumber
        {
            get => _osVersionNumber;
            // Appends ".0" to a one-character version, so "9" is stored as "9.0", while "10" or
            // "9.1" are kept as given; a value equal to the stored one is skipped.
            set
            {
                if (_osVersionNumber != value)
                {
                    if (value.Length == 1)
                    {
                        _osVersionNumber = string.Concat(value, ".0");
                    }
                    else
                    {
                        _osVersionNumber = value;
                    }
                }
            }
        }

        public string SoftwareVersion { get; set; }

        public string CurrentDb { get; set; }

        public string BuildType { get; set; }
    }
}
