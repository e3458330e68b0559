/*
 * Root object that the config JSON is deserialized into and serialized from, with ConfigInfo,
 * LicenceInfo and Presets sections. The getters take their input as a parameter rather than
 * reading this object's own properties, and return null when that input is null.
 */
using com.fennozo.CRS.Windows.Models.Configurations;
using System.Collections.Generic;
namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class EmbeddedConfigFile
    {
        #region Sections
        public ConfigInfo ConfigInfo { get; set; }
        public LicenceInfo LicenceInfo { get; set; }
        #endregion

        #region presets 
        public Presets Presets { get; set; }
        #endregion 
        
        #region getters
        public Selection GetSelectionPresets(Presets presets)
        {return presets?.Selection;}
        
        public CountrySpecific GetCountrySpecificPresets(Presets presets)
        { return presets?.CountrySpecific; }
        public RemoteService GetRemoteServicePresets(Presets presets) 
        { return presets?.RemoteService; }

        public DownloadUpdates GetDownloadUpdatesPresets(Presets presets)
        { return presets?.DownloadUpdates; }

        /// <summary>
        /// Unlike the other getters, this one gives an empty list instead of null, so callers can
        /// enumerate the result directly.
        /// </summary>
        public List<MainMenuTileConfiguration> GetMainMenuTiles(Presets presets)
        { return presets?.MainMenuTiles ?? new List<MainMenuTileConfiguration>();}

        public ExtraSettings GetExtraSettings(Presets presets)
        { return presets?.ExtraSettings; }
        public string GetAuthenticationUsername(Authentication authentication) { return authentication?.Username; }
        public string GetAuthenticationPassword(Authentication authentication) { return authentication?.Password; }
        public string GetServerUrl(Server server) { return server?.Url; }
        public Authentication GetServerAuthentication(Server server) {return server?.Authentication;}
        #endregion 
    }
}
