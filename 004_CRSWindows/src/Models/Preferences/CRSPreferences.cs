using com.fennozo.CRS.Windows.Models.Camera;
using com.fennozo.CRS.Windows.Models.Configurations;
using com.fennozo.CRS.Windows.Models.CustomSettings;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace com.fennozo.CRS.Windows.Models.Preferences
{
  /// <summary>
  /// The user's preferences, kept as JSON in the preference file (AppSettings:CRSPreferenceFile).
  /// A new instance holds the defaults.
  /// </summary>
  public class CRSPreferences
  {
    public CRSPreferences()
    {
    }

    /// <summary>
    /// The default preferences, as the reset to the default settings writes them.
    /// </summary>
    public CRSPreferences(IFileSystemService fileSystemService) : this()
    {
    }

    #region Culture
    public CRSCountry CRS_Country { get; set; } = CRSCountry.Unknown;
    public CRSLocale CRS_Language { get; set; } = CRSLocale.LOCALE_ENU;
    public DBRegion CRS_Region { get; set; } = DBRegion.DB_REGION_EU;
    public string CRS_USAState { get; set; }

    /// <summary>
    /// The culture of <see cref="CRS_Language"/>.
    /// </summary>
    [JsonIgnore]
    public CultureInfo CultureInfo => new CultureInfo(Language.LanguageList.Single(l => l.LanguageLocale == CRS_Language).LanguageCultureInfo);
    #endregion

    #region Service addresses
    public string ApiServiceBaseAddress { get; set; } = "http://127.0.0.1:5080/vehicledata/";
    public string OCRServiceBaseAddress { get; set; } = "http://127.0.0.1:5080/ocr";
    public string ConfigServiceBaseAddress { get; set; } = "http://127.0.0.1:5080/config/";
    public string SubServiceBaseAddress { get; set; } = "http://127.0.0.1:5080/subscription";
    public string VrsServiceBaseAddress { get; set; } = "http://127.0.0.1:5080/vrs/";
    public string UpdateServerAddress { get; set; } = "http://127.0.0.1:5080/update/";
    public string UpdateServerUsername { get; set; }
    public string UpdateServerPassword { get; set; }
    public string UpdateServiceAPIAddress { get; set; } = "http://127.0.0.1:5080/updateapi";
    public string DocServiceBaseAddress { get; set; } = "http://127.0.0.1:5080/document/";
    public string HandoverProtocolServiceBaseAddress { get; set; } = "http://127.0.0.1:5080/handover/";
    public string CrsBearerTokenBaseAddress { get; set; } = "http://127.0.0.1:5080/token/";
    public string VehicleAccessServiceBaseAddress { get; set; } = "http://127.0.0.1:5080/vehicledata/";
    public string GraphicServiceBaseAddress { get; set; } = "http://127.0.0.1:5080/graphic/";
    public string ExternalGraphicContentConnectionString { get; set; } = "UseDevelopmentStorage=true";
    public string ExternalGraphicContentContainer { get; set; } = "external-graphic-files";
    #endregion

    #region Vehicle registration servers
    public string VrsServiceBaseAddressBelgium { get; set; }
    public int VrsServicePortBelgium { get; set; } = 443;
    public string VrsServiceUsernameBelgium { get; set; }
    public string VrsServicePasswordBelgium { get; set; }
    public CustomSettingsBE CustomSettingsBelgium { get; set; }

    public string VrsServiceBaseAddressGermany { get; set; }
    public int VrsServicePortGermany { get; set; } = 443;
    public string VrsServiceUsernameGermany { get; set; }
    public string VrsServicePasswordGermany { get; set; }

    public bool UseCrsGateway { get; set; }
    public string CrsGatewayBaseAddress { get; set; }
    public string CrsGatewayUsername { get; set; }
    public string CrsGatewayPassword { get; set; }
    #endregion

    #region Selection
    public bool LPEnabled { get; set; } = true;
    public bool VINEnabled { get; set; } = true;
    public bool CRSIDEnabled { get; set; } = true;
    public bool OEMIDEnabled { get; set; } = true;
    public bool QRCodeEnabled { get; set; } = true;
    public bool SearchEnabled { get; set; } = true;
    public bool ManualSelectionSearchFieldEnabled { get; set; } = true;
    public bool QuickSelect { get; set; } = true;
    public bool WorstCase { get; set; }
    public bool ShowUKMYIdentifyer { get; set; }

    /// <summary>
    /// The UK model year identifier exists only in the UK database.
    /// </summary>
    [JsonIgnore]
    public bool IsShowUKMYIdentifyerVisible => CRS_Region == DBRegion.DB_REGION_UK;

    public CRSCountry? LastUsedLicencePlateSelectionCountry { get; set; }
    public string LastUsedLicencePlateSelectionState { get; set; }
    public string LastUsedLicencePlateSelectionAustralianStateAbbreviation { get; set; }
    public CRSCountry? LastUsedVinCodeSelectionCountry { get; set; }
    public VideoDevice SelectedCamera { get; set; }
    public List<MainMenuTileConfiguration> MainMenuTiles { get; set; }
    #endregion

    #region Online services and updates
    public bool OnlineServicesEnabled { get; set; } = true;
    public bool DcResultsEnabled { get; set; } = true;
    public DatabaseSource DatabaseSource { get; set; } = DatabaseSource.Local;
    public DataUpdateMode DataUpdateMode { get; set; } = DataUpdateMode.Manually;
    public TimeSpan ScheduledUpdateStartTime { get; set; } = new TimeSpan(2, 0, 0);
    public TimeSpan ScheduledUpdateEndTime { get; set; } = new TimeSpan(5, 0, 0);
    public bool AppUpdatesEnabled { get; set; } = true;
    public bool AppUpdatesEnableToggle { get; set; } = true;
    public bool MobileDataEnabled { get; set; }
    public bool CheckLocalStorageForInitialDB { get; set; }
    public bool RemoveLocalSourceForInitialDB { get; set; }
    public bool SuppressStartupDataUpdateMessage { get; set; }

    /// <summary>
    /// The version of the last configuration file applied; 0.0 when none was.
    /// </summary>
    [JsonConverter(typeof(VersionConverter))]
    public Version ConfigVersion { get; set; } = new Version(0, 0);
    #endregion

    #region Display
    public bool DarkMode { get; set; }
    public bool StartupMaximized { get; set; }
    public bool PreferencesHidden { get; set; }
    public bool ConnectivityHidden { get; set; }
    public bool ShowShutdownConfirmation { get; set; } = true;
    public bool EnableUsageMetrics { get; set; }
    #endregion
  }
}
