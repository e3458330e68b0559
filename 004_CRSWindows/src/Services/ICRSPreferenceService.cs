/*
 * Owns CRSPreferences: it loads and saves them, exposes the current object and offers a
 * PreferencesSaved event. It also resets to plain or localized defaults, applies an embedded
 * pre-configuration and builds preferences from creation info. It converts a locale to a culture
 * string and syncs with Azure, which can be cancelled through an optional token.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Configurations;
using com.fennozo.CRS.Windows.Models.Preferences;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services
{
    public interface ICRSPreferenceService
    {
        CRSPreferences Load();
        void Save(CRSPreferences preferences);
        Task SyncSettingsWithAzure(CancellationToken token = default);
        void ResetToDefaultPreferences();
        void ResetToLocalizedDefaultPreferences();
        void ProcessPreConfiguration(EmbeddedConfigFile configFile);
        string ConvertCRSLocaleToCultureInfoString(CRSGlobals.Constants.Enums.CRSLocale locale);
        CRSPreferences CreatePrefences(CreatePreferenceInfo generatePreferenceInfo);
        CRSPreferences CRSPreferences { get; }
        event EventHandler? PreferencesSaved;
    }
}
