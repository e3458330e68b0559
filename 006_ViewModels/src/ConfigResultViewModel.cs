/*
 * Result of a configuration lookup: the app and data configuration plus flags for whether newer
 * software or database updates exist.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public class ConfigResultViewModel
    {
        public ConfigResultViewModel()
        {
        }

        public AppConfigViewModel AppConfig { get; set; }

        public DataConfigViewModel DataConfig { get; set; }

        public bool NewSoftwareUpdateAvailable { get; set; }

        public bool NewDatabaseUpdateAvailable { get; set; }
    }
}
