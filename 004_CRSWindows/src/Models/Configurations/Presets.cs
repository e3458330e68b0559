/*
 * Groups the preset sections of the config file; any of them may be null when absent, which is why
 * EmbeddedConfigFile's getters use null-conditional access.
 */
using com.fennozo.CRS.Windows.Models.Configurations;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Models.Configurations
{

    public class Presets
    {
        public ExtraSettings ExtraSettings { get; set; }
        public Selection Selection { get; set; }
        public CountrySpecific CountrySpecific { get; set; }
        public RemoteService RemoteService { get; set; }
        public DownloadUpdates DownloadUpdates { get; set; }
        public List<MainMenuTileConfiguration> MainMenuTiles { get; set; }
    }
}
