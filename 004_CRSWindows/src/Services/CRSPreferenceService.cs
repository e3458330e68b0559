/*
 * Loads, caches, saves and rewrites the application's preference record, which lives as a
 * serialized file at the device root path joined with the configured preference file name. Load
 * reads that file once, or creates a localized default file on first run. It then pushes the
 * service base addresses into the process-wide AppConfiguration instance and caches the object in
 * CRSPreferences, so later loads return that same instance. The reset methods,
 * SyncSettingsWithAzure and ProcessPreConfiguration start from preferences and persist through
 * Save, which writes the file, replaces the cache and raises PreferencesSaved. CreatePrefences
 * changes the cached object in place but does not save it.
 */
namespace com.fennozo.CRS.Windows.Services
{
  using com.fennozo.CRS.Windows.AppSettingsOptions;
  using com.fennozo.CRS.Windows.HelperFunctions;
  using com.fennozo.CRS.Windows.Models;
  using com.fennozo.CRS.Windows.Models.Camera;
  using com.fennozo.CRS.Windows.Models.Configurations;
  using com.fennozo.CRS.Windows.Models.CustomSettings;
  using com.fennozo.CRS.Windows.Models.Exceptions;
  using com.fennozo.CRS.Windows.Models.Preferences;
  using com.fennozo.CRS.Windows.Services.Camera;
  using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
  using com.fennozo.CRS.Windows.Services.FileSystem;
  using com.fennozo.CRSGlobals.Constants.Enums;
  using com.fennozo.StringCrypto;
  using CRSAppConfiguration;
  using global::CRS.Fennozo.Resources.Windows;
  using Microsoft.Extensions.Logging;
  using Microsoft.Extensions.Options;
  using System;
  using System.Globalization;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;

  /// <summary>
  /// Holds at most one cached preferences object per service instance; Load hands out that same
  /// reference, so every caller that changes it changes the shared copy.
  /// </summary>
  public class CRSPreferenceService : ICRSPreferenceService
  {
    private readonly AppSettings _appSettings;
    private readonly IDeviceHelperFunctions _deviceHelperFunctions;
    private readonly ICRSCulturePreferenceService _crsCulturePreferenceService;
    private readonly IAzureConfigurationService _azureAppConfiguration;
    private readonly IFileSystemService _fileSystemService;
    private readonly IVideoService _videoService;
    private readonly ILogger<CRSPreferenceService> _logger;
    /// <summary>
    /// Every dependency except videoService is checked for null here. videoService is only read by
    /// Load, to pick a default camera. The options wrapper is unwrapped once, so the AppSettings
    /// captured here are the ones used for every later path.
    /// </summary>
    public CRSPreferenceService(ILogger<CRSPreferenceService> logger,
      IOptions<AppSettings> appSettings,
      IAzureConfigurationService azureAppConfiguration,
      IDeviceHelperFunctions deviceHelperFunctions,
      ICRSCulturePreferenceService crsCulturePreferenceService,
      IFileSystemService fileSystemService,
      IVideoService videoService)
    {
      if (appSettings is null)
      {
        throw new ArgumentNullException(nameof(appSettings));
      }

      _appSettings = appSettings.Value;
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
      _crsCulturePreferenceService = crsCulturePreferenceService ?? throw new ArgumentNullException(nameof(crsCulturePreferenceService));
      _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
      _videoService = videoService;

      _azureAppConfiguration = azureAppConfiguration ?? throw new ArgumentNullException(nameof(azureAppConfiguration));
    }

    /// <summary>
    /// Codes passed to CRSException.Create so each failure point can be told apart by its number
    /// rather than by exception type alone.
    /// </summary>
    private enum Errors
    {
      LOAD_CRSPREFERENCEFILE_NULL_REFERENCE_EXCEPTION = 42101,
      LOAD_ROOTPATH_NULL_REFERENCE_EXCEPTION = 42102,
      LOAD_ARGUMENT_NULL_EXCEPTION = 42103,
      SAVE_CRSPREFERENCEFILE_NULL_REFERENCE_EXCEPTION = 42104,
      SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION = 42105,
      SAVE_DIRECTORY_NOT_FOUND_EXCEPTION = 42106,
      SAVE_FILE_NOT_FOUND_EXCEPTION = 42107,
      SAVE_ARGUMENT_NULL_EXCEPTION = 42108,
      SAVE_ARGUMENT_EXCEPTION = 42109,
      SAVE_GENERAL_EXCEPTION = 42110,
      CREATEPREFERENCEJSONFILE_FILEPATH_NULL_ARGUMENT = 42111,
      CREATEPREFERENCEJSONFILE_ROOTPATH_NULL_REFERENCE_EXCEPTION = 42112,
      CREATEPREFERENCEJSONFILE_ARGUMENT_NULL_EXCEPTION = 42113,
      CREATEPREFERENCEJSONFILE_ARGUMENT_EXCEPTION = 42114,
      CREATEPREFERENCEJSONFILE_DIRECTORY_NOT_FOUND_EXCEPTION = 42115,
      CREATEPREFERENCEJSONFILE_IOEXCEPTION_EXCEPTION = 42116,
      CREATEPREFERENCEJSONFILE_GENERAL_EXCEPTION = 42117,
      CREATEPREFENCES_CREATEPREFERENCEINFO_ARGUMENT_NULL_EXCEPTION = 42118,
      SYNC_PREFERENCES_AZURE = 42119

    }

    /// <summary>
    /// Null until the first successful Load or Save. Once set, Load returns it without touching the
    /// file, and Save replaces it only after a successful write.
    /// </summary>
    public CRSPreferences CRSPreferences { get; private set; }

    /// <summary>
    /// Raised at the end of Save, after CRSPreferences already holds the saved object, so handlers
    /// that read CRSPreferences see the new values.
    /// </summary>
    public event EventHandler? PreferencesSaved;

    public CRSPreferences Load()
    {
      // Even on a cache hit the addresses are reapplied, so changes made in place to the cached
      // object reach AppConfiguration on the next Load.
      if (CRSPreferences != null)
      {
        SetupAppConfigurationInstance(CRSPreferences);
        return CRSPreferences;
      }

      string crsPrefFilePath;
      CRSPreferences preferences = new CRSPreferences();

      // Both settings must be present before a path can be built; whitespace-only counts as
      // missing, and each case throws its own CRSException code.
      if (string.IsNullOrWhiteSpace(_appSettings.CRSPreferenceFile))
      {
        string errMsg = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_appSettings.CRSPreferenceFile));
        throw CRSException.Create((int)Errors.LOAD_CRSPREFERENCEFILE_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errMsg));
      }

      if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
      {
        string errMsg = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_deviceHelperFunctions.RootPath));
        throw CRSException.Create((int)Errors.LOAD_ROOTPATH_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errMsg));
      }

      crsPrefFilePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.CRSPreferenceFile);

      // An existing file is trusted as is: its contents, not the culture service, decide country,
      // language and region, and the UI culture is left unchanged.
      if (_fileSystemService.FileExists(crsPrefFilePath))
      {
        preferences = _fileSystemService.DeserializeFromFile<CRSPreferences>(crsPrefFilePath);
      }
      else
      {
        // First run only: defaults from the culture service are written to disk, and only in this
        // branch is the UI culture switched to the detected language.
        preferences = CreatePreferenceJsonFile(crsPrefFilePath);

        SetUILanguageToPreferenceLanguage(preferences.CRS_Language);
      }

      // Addresses are applied before the object is cached, so AppConfiguration matches whatever
      // Load returns.
      SetupAppConfigurationInstance(preferences);

      // A missing camera is filled from the first video device on each load from the file. The
      // choice stays in memory and reaches the file only on a later Save.
      preferences.SelectedCamera ??= _videoService.GetFirstVideoDevice();

      CRSPreferences = preferences;

      return preferences;
    }

    /// <summary>
    /// Copies thirteen service addresses into the AppConfiguration singleton, overwriting earlier
    /// values, including with null when a preference is null. Fields not listed here, such as the
    /// graphic container settings, are not pushed.
    /// </summary>
    private void SetupAppConfigurationInstance(CRSPreferences preferences)
    {
      AppConfiguration.Instance.ApiBaseAddress = preferences.ApiServiceBaseAddress;
      AppConfiguration.Instance.OcrServiceBaseAddress = preferences.OCRServiceBaseAddress;
      AppConfiguration.Instance.ConfigServiceBaseAddress = preferences.ConfigServiceBaseAddress;
      AppConfiguration.Instance.SubscriptionServiceBaseAddress = preferences.SubServiceBaseAddress;
      AppConfiguration.Instance.VrsServiceBaseAddress = preferences.VrsServiceBaseAddress;
      AppConfiguration.Instance.UpdateServiceBaseAddress = preferences.UpdateServerAddress;
      AppConfiguration.Instance.UpdateServiceAPIBaseAddress = preferences.UpdateServiceAPIAddress;
      AppConfiguration.Instance.VrsServiceBaseAddressBE = preferences.VrsServiceBaseAddressBelgium;
      AppConfiguration.Instance.DocServiceBaseAddress = preferences.DocServiceBaseAddress;
      AppConfiguration.Instance.HandoverProtocolServiceBaseAddress = preferences.HandoverProtocolServiceBaseAddress;
      AppConfiguration.Instance.CrsBearerTokenBaseAddress = preferences.CrsBearerTokenBaseAddress;
      AppConfiguration.Instance.VehicleAccessServiceBaseAddress = preferences.VehicleAccessServiceBaseAddress;
      AppConfiguration.Instance.GraphicServiceBaseAddress = preferences.GraphicServiceBaseAddress;
    }

    public void Save(CRSPreferences preferences)
    {
      // A null argument throws a plain ArgumentNullException rather than a CRSException, unlike
      // the configuration checks below.
      if (preferences == null)
      {
        throw new ArgumentNullException(nameof(preferences));
      }

      if (string.IsNullOrWhiteSpace(_appSettings.CRSPreferenceFile))
      {
        string errMsg = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_appSettings.CRSPreferenceFile));
        throw CRSException.Create((int)Errors.SAVE_CRSPREFERENCEFILE_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errMsg));
      }

      if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
      {
        string errMsg = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_deviceHelperFunctions.RootPath));
        throw CRSException.Create((int)Errors.SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errMsg));
      }

      string filePath = string.Empty;

      // Failures while joining the path or writing the file are wrapped in CRSException with a
      // code per exception type. ArgumentNullException must be caught before ArgumentException
      // because it derives from it. Anything unmatched, including errors from serialization, gets
      // the general code.
      try
      {
        filePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.CRSPreferenceFile);
        _fileSystemService.SerializeToFile(filePath, preferences);
      }
      catch (ArgumentNullException ex)
      {
        throw CRSException.Create((int)Errors.SAVE_ARGUMENT_NULL_EXCEPTION, ex);
      }
      catch (ArgumentException ex)
      {
        throw CRSException.Create((int)Errors.SAVE_ARGUMENT_EXCEPTION, ex);
      }
      catch (System.IO.DirectoryNotFoundException ex)
      {
        throw CRSException.Create((int)Errors.SAVE_DIRECTORY_NOT_FOUND_EXCEPTION, ex);
      }
      catch (System.IO.FileNotFoundException ex)
      {
        throw CRSException.Create((int)Errors.SAVE_FILE_NOT_FOUND_EXCEPTION, ex);
      }
      catch (Exception ex)
      {
        throw CRSException.Create((int)Errors.SAVE_GENERAL_EXCEPTION, ex);
      }

      // Reached only after a successful write; if writing throws, the cache keeps its previous
      // object and no event is raised.
      this.CRSPreferences = preferences;

      this.PreferencesSaved?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Builds default preferences from the culture service, makes sure the target folder exists
    /// under the root path, and writes the file only when it is absent.
    /// </summary>
    private CRSPreferences CreatePreferenceJsonFile(string filePath)
    {
      if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
      {
        string errMsg = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_deviceHelperFunctions.RootPath));
        throw CRSException.Create((int)Errors.CREATEPREFERENCEJSONFILE_ROOTPATH_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errMsg));
      }

      CRSPreferences preferences = new CRSPreferences()
      {
        CRS_Country = _crsCulturePreferenceService.GetCRSCountry(),
        CRS_Language = _crsCulturePreferenceService.GetCRSLocale(),
        CRS_Region = _crsCulturePreferenceService.GetDBRegion()
      };

      // Only the name of the file's immediate folder is kept and recombined with RootPath. For a
      // root R and a path R\Config\prefs.json, the folder created is R\Config.
      string folderName = _fileSystemService.GetFileInfo(filePath).Directory!.Name;

      _fileSystemService.CreateDirectory(_fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, folderName));

      // When the file already exists it is left untouched, yet the defaults built above are still
      // returned instead of its contents.
      if (!_fileSystemService.FileExists(filePath))
      {
        _fileSystemService.SerializeToFile(filePath, preferences);
      }

      return preferences;
    }

    /// <summary>
    /// If the ui language cannot be found we get back to the basic language which is english by default
    /// </summary>
    private void SetUILanguageToPreferenceLanguage(CRSLocale language)
    {
      // new CultureInfo throws CultureNotFoundException for a culture name the system does not
      // recognise; that exception is not caught here and would leave Load.
      Resource.Culture = new CultureInfo(this.ConvertCRSLocaleToCultureInfoString(language));
    }

    /// <summary>
    /// Reseting the app back to the default settings
    /// </summary>
    public void ResetToDefaultPreferences()
    {
      // Uses the CRSPreferences constructor that takes the file system service, unlike the
      // parameterless one used for first-run defaults. Save then overwrites the file and the cache
      // and raises PreferencesSaved.
      var preferences = new CRSPreferences(_fileSystemService);

      this.Save(preferences);
    }

    public void ResetToLocalizedDefaultPreferences()
    {
      // Like ResetToDefaultPreferences, but country, language and region come from the culture
      // service, as on first run. Unlike first run, the UI culture is not changed here.
      CRSPreferences preferences = new CRSPreferences(_fileSystemService)
      {
        CRS_Country = _crsCulturePreferenceService.GetCRSCountry(),
        CRS_Language = _crsCulturePreferenceService.GetCRSLocale(),
        CRS_Region = _crsCulturePreferenceService.GetDBRegion()
      };

      this.Save(preferences);
    }

    /// <summary>
    /// The three edition flags are set on the cached object itself and are not written to the file
    /// here. For CRS_PRODUCTID_RDW_PLUS_LITE, all three come out true; for CRS_PRODUCTID_RDW, only
    /// LPEnabled is true.
    /// </summary>
    public CRSPreferences CreatePrefences(CreatePreferenceInfo createPreferenceInfo)
    {
      if (createPreferenceInfo == null)
      {
        throw CRSException.Create((int)Errors.CREATEPREFENCES_CREATEPREFERENCEINFO_ARGUMENT_NULL_EXCEPTION, new ArgumentNullException(nameof(createPreferenceInfo)));
      }

      var fileCrsPrefences = this.Load();

      fileCrsPrefences.LPEnabled = ShouldEnableNumberplateOption(createPreferenceInfo.Edition);
      fileCrsPrefences.VINEnabled = ShouldEnableVINOption(createPreferenceInfo.Edition);
      fileCrsPrefences.WorstCase = ShouldEnableWorstCaseOption(createPreferenceInfo.Edition);

      return fileCrsPrefences;
    }

    /// <summary>
    /// Overlays remote configuration values onto the loaded preferences. Each key with a non-blank
    /// value replaces its field, and blank or missing values keep the local one. The file is saved
    /// only when at least one key had a value, even if that value equals the current one. All
    /// errors are logged rather than thrown.
    /// </summary>
    public async Task SyncSettingsWithAzure(CancellationToken token = default)
    {
      bool valuesChanged = false;

      // Returns before loading anything when the token is already cancelled.
      if (token.IsCancellationRequested)
      {
        _logger.LogError("Token is already cancelled because of problems with the connection");
        return;
      }

      try
      {
        // Load returns the cached object, so each assignment below changes the shared instance
        // immediately. If a later key fails, earlier changes stay in memory even though Save is
        // never reached.
        var preferences = this.Load();

        if (preferences == null)
        {
          throw new ArgumentNullException(nameof(preferences));
        }

        // Keys are fetched one at a time, in this order, each with the same token.
        var subServiceBaseAddress = await _azureAppConfiguration.GetConfigurationByKeyAsync("subservice_base_address", token).ConfigureAwait(false);

        if (!string.IsNullOrWhiteSpace(subServiceBaseAddress))
        {
          valuesChanged = true;
          preferences.SubServiceBaseAddress = subServiceBaseAddress;
        }

        var apiServiceBaseAddress = await _azureAppConfiguration.GetConfigurationByKeyAsync("api_base_address", token).ConfigureAwait(false);

        if (!string.IsNullOrWhiteSpace(apiServiceBaseAddress))
        {
          valuesChanged = true;
          preferences.ApiServiceBaseAddress = apiServiceBaseAddress;
        }

        var vrsServiceBaseAddress = await _azureAppConfiguration.GetConfigurationByKeyAsync("vrs_base_address", token).ConfigureAwait(false);

        if (!string.IsNullOrWhiteSpace(vrsServiceBaseAddress))
        {
          valuesChanged = true;
          preferences.VrsServiceBaseAddress = vrsServiceBaseAddress;
        }

        var updateServerAddress = await _azureAppConfiguration.GetConfigurationByKeyAsync("update_address", token).ConfigureAwait(false);

        if (!string.IsNullOrWhiteSpace(updateServerAddress))
        {
          valuesChanged = true;
          preferences.UpdateServerAddress = updateServerAddress;
        }

        var updateServiceAPIBaseAddress = await _azureAppConfiguration.GetConfigurationByKeyAsync("default_update_address", token).ConfigureAwait(false);

        if (!string.IsNullOrWhiteSpace(updateServiceAPIBaseAddress))
        {
          valuesChanged = true;
          preferences.UpdateServiceAPIAddress = updateServiceAPIBaseAddress;
        }

        var ocrServiceBaseAddress = await _azureAppConfiguration.GetConfigurationByKeyAsync("ocr_service_base_address", token).ConfigureAwait(false);

        if (!string.IsNullOrWhiteSpace(ocrServiceBaseAddress))
        {
          valuesChanged = true;
          preferences.OCRServiceBaseAddress = ocrServiceBaseAddress;
        }

        var configServiceBaseAddress = await _azureAppConfiguration.GetConfigurationByKeyAsync("config_base_address", token).ConfigureAwait(false);

        if (!string.IsNullOrWhiteSpace(configServiceBaseAddress))
        {
          valuesChanged = true;
          preferences.ConfigServiceBaseAddress = configServiceBaseAddress;
        }

        var docServiceBaseAddress = await _azureAppConfiguration.GetConfigurationByKeyAsync("documents_base_address", token).ConfigureAwait(false);

        if (!string.IsNullOrWhiteSpace(docServiceBaseAddress))
        {
          valuesChanged = true;
          preferences.DocServiceBaseAddress = docServiceBaseAddress;
        }

        var handoverProtocolServiceBaseAddress = await _azureAppConfiguration.GetConfigurationByKeyAsync("handoverprotocol_base_address", token).ConfigureAwait(false);

        if (!string.IsNullOrWhiteSpace(handoverProtocolServiceBaseAddress))
        {
          valuesChanged = true;
          preferences.HandoverProtocolServiceBaseAddress = handoverProtocolServiceBaseAddress;
        }

        // The graphic container name and the connection string that follows are stored only in
        // preferences. SetupAppConfigurationInstance does not copy them into AppConfiguration.
        var graphicAzureBlobName = await _azureAppConfiguration.GetConfigurationByKeyAsync("external_graphic_files_container_name", token).ConfigureAwait(false);

        if (!string.IsNullOrWhiteSpace(graphicAzureBlobName))
        {
          valuesChanged = true;
          preferences.ExternalGraphicContentContainer = graphicAzureBlobName;
        }

        var graphicAzureAzureBlobStorageConnectionString = await _azureAppConfiguration.GetConfigurationByKeyAsync("external_graphic_files_connection_string", token).ConfigureAwait(false);

        if (!string.IsNullOrWhiteSpace(graphicAzureAzureBlobStorageConnectionString))
        {
          valuesChanged = true;
          preferences.ExternalGraphicContentConnectionString = graphicAzureAzureBlobStorageConnectionString;
        }

        // Save writes the file and replaces the cache but does not call
        // SetupAppConfigurationInstance. The new addresses reach AppConfiguration on the next
        // Load.
        if (valuesChanged)
        {
          this.Save(preferences);
        }
      }
      catch (ArgumentNullException ex)
      {
        _logger.LogError(ex.Message, ex);
      }
      catch (TaskCanceledException ex)
      {
        _logger.LogError("Task is cancelled for SyncSettingsWithAzure", ex);
      }
      catch (Exception ex)
      {
        _logger.LogError(ex.Message, ex);
      }
    }

    /// <summary>
    /// Applies an embedded configuration file's presets on top of the loaded preferences, section
    /// by section, and then saves. A null configFile skips everything, including the save. A preset
    /// value is copied only when present: non-null for nullable values, non-blank for strings.
    /// Absent entries keep the current preference.
    /// </summary>
    public void ProcessPreConfiguration(EmbeddedConfigFile configFile)
    {
      var prefs = this.Load();

      Presets? presets = null;
      Selection? selection = null;
      CountrySpecific? cs = null;
      RemoteService? rs = null;
      DownloadUpdates? du = null;
      BelgiumCustomSettings? bcs = null;
      CustomSettingsBE? cbe = null;
      ExtraSettings? extra = null;

      Server? belgiumServer = null;
      Server? updateServer = null;
      Server? dcpServer = null;

      if (configFile != null)
      {
        presets = configFile.Presets;

        // ConfigVersion changes only when the text parses as a Version; for example "2.1.0" gives
        // 2.1.0, while missing or unparsable text keeps the old value.
        if (Version.TryParse(configFile.ConfigInfo?.ConfigVersion, out var version))
        {
          prefs.ConfigVersion = version;
        }

        //apply Selection
        //apply presets to prefs
        if (configFile.GetSelectionPresets(presets!) != null)
        {
          {
            // Selection presets: region, language, country, worst-case, quick selection and the
            // two search switches.
            selection = configFile.GetSelectionPresets(presets!);

            {
              if (selection.DatabaseRegion != null)
              {
                prefs.CRS_Region = selection.DatabaseRegion!.Value;
              }
            }

            {
              if (selection.Language != null)
              {
                prefs.CRS_Language = selection.Language!.Value;
              }
            }

            {
              if (selection.Country != null)
              {
                prefs.CRS_Country = selection.Country.Value;
              }
            }

            {
              if (selection.WorstCase != null)
              {
                prefs.WorstCase = selection.WorstCase.Value;
              }
            }

            if (selection.QuickSelection != null)
            {
              prefs.QuickSelect = selection.QuickSelection.Value;
            }

            if (selection.SearchEnabled != null)
            {
              prefs.SearchEnabled = selection.SearchEnabled.Value;
            }

            if (selection.ManualSelectionSearchFieldEnabled != null)
            {
              prefs.ManualSelectionSearchFieldEnabled = selection.ManualSelectionSearchFieldEnabled.Value;
            }
          }
        }

        //apply CountrySpecific
        //apply presets to prefs
        if (configFile.GetCountrySpecificPresets(presets!) != null)
        {
          {
            // Country-specific presets: the identifier switches, named servers and Belgium custom
            // settings.
            cs = configFile.GetCountrySpecificPresets(presets!);

            if (cs.EnableNumberPlate != null)
            {
              prefs.LPEnabled = cs.EnableNumberPlate.Value;
            }

            if (cs.EnableVIN != null)
            {
              prefs.VINEnabled = cs.EnableVIN.Value;
            }

            if (cs.EnableCRSID != null)
            {
              prefs.CRSIDEnabled = cs.EnableCRSID.Value;
            }

            if (cs.EnableOEMID != null)
            {
              prefs.OEMIDEnabled = cs.EnableOEMID.Value;
            }

            if (cs.ShowUKIdentifier != null)
            {
              prefs.ShowUKMYIdentifyer = cs.ShowUKIdentifier.Value;
            }

            if (cs.Servers.Any())
            {
              // Servers are matched by exact name. SingleOrDefault throws
              // InvalidOperationException when two servers share the name, and nothing here
              // catches it.
              belgiumServer = cs.Servers.Where(s => s.Name == "Astrid").SingleOrDefault();

              if (belgiumServer != null)
              {
                if (!string.IsNullOrWhiteSpace(configFile.GetServerUrl(belgiumServer)))
                {
                  prefs.VrsServiceBaseAddressBelgium = configFile.GetServerUrl(belgiumServer);
                }

                if (configFile.GetServerAuthentication(belgiumServer) != null)
                {
                  if (!string.IsNullOrWhiteSpace(configFile.GetAuthenticationUsername(belgiumServer.Authentication)))
                  {
                    prefs.VrsServiceUsernameBelgium = configFile.GetAuthenticationUsername(belgiumServer.Authentication);
                  }

                  if (!string.IsNullOrWhiteSpace(configFile.GetAuthenticationPassword(belgiumServer.Authentication)))
                  {
                    prefs.VrsServicePasswordBelgium = configFile.GetAuthenticationPassword(belgiumServer.Authentication);
                  }
                }
              }

              // Same handling as the server above, but the URL and credentials go into the Germany
              // fields.
              dcpServer = cs.Servers.Where(s => s.Name == "DispatchCenterPortal").SingleOrDefault();

              if (dcpServer != null)
              {
                if (!string.IsNullOrWhiteSpace(configFile.GetServerUrl(dcpServer)))
                {
                  prefs.VrsServiceBaseAddressGermany = configFile.GetServerUrl(dcpServer);
                }

                if (configFile.GetServerAuthentication(dcpServer) != null)
                {
                  if (!string.IsNullOrWhiteSpace(configFile.GetAuthenticationUsername(dcpServer.Authentication)))
                  {
                    prefs.VrsServiceUsernameGermany = configFile.GetAuthenticationUsername(dcpServer.Authentication);
                  }

                  if (!string.IsNullOrWhiteSpace(configFile.GetAuthenticationPassword(dcpServer.Authentication)))
                  {
                    prefs.VrsServicePasswordGermany = configFile.GetAuthenticationPassword(dcpServer.Authentication);
                  }
                }
              }
            }

            if (cs.BelgiumCustomSettings != null)
            {
              bcs = cs.BelgiumCustomSettings;

              // A new CustomSettingsBE replaces any existing Belgium settings whenever the section
              // is present. Fields blank in the file keep whatever a new CustomSettingsBE holds,
              // not the previous values.
              cbe = new CustomSettingsBE();

              if (!string.IsNullOrWhiteSpace(bcs.UserNationalId))
              {
                cbe.UserNationalId = bcs.UserNationalId;
              }

              if (!string.IsNullOrWhiteSpace(bcs.UserId))
              {
                cbe.UserId = bcs.UserId;
              }

              if (!string.IsNullOrWhiteSpace(bcs.OrganisationCompanyId))
              {
                cbe.OrganisationCompanyId = bcs.OrganisationCompanyId;
              }

              if (!string.IsNullOrWhiteSpace(bcs.OrganisationId))
              {
                cbe.OrganisationId = bcs.OrganisationId;
              }

              if (!string.IsNullOrWhiteSpace(bcs.TargetOrganisationCompanyId))
              {
                cbe.TargetOrganisationCompanyId = bcs.TargetOrganisationCompanyId;
              }

              if (!string.IsNullOrWhiteSpace(bcs.TargetOrganisationId))
              {
                cbe.TargetOrganisationId = bcs.TargetOrganisationId;
              }

              prefs.CustomSettingsBelgium = cbe;
            }
          }
        }

        //apply RemoteService
        //apply presets to prefs
        if (configFile.GetRemoteServicePresets(presets!) != null)
        {
          {
            // Remote service presets switch online services and dispatch-centre results.
            rs = configFile.GetRemoteServicePresets(presets!);

            if (rs.EnableOnlineServices != null)
            {
              prefs.OnlineServicesEnabled = rs.EnableOnlineServices.Value;
            }

            if (rs.EnableDispatchCentre != null)
            {
              prefs.DcResultsEnabled = rs.EnableDispatchCentre.Value;
            }
          }
        }

        //apply DownloadUpdates
        //apply presets to prefs
        if (configFile.GetDownloadUpdatesPresets(presets!) != null)
        {
          {
            // Download presets cover update switches, schedule times, the startup message and an
            // optional update server, whose credentials are handled after this block.
            du = configFile.GetDownloadUpdatesPresets(presets!);

            if (du.EnableAppUpdatesOption != null)
            {
              prefs.AppUpdatesEnabled = du.EnableAppUpdatesOption.Value;
            }

            if (du.DownloadAppUpdates != null)
            {
              prefs.AppUpdatesEnableToggle = du.DownloadAppUpdates.Value;
            }

            if (du.AllowMobileDataForUpdates != null)
            {
              prefs.MobileDataEnabled = du.AllowMobileDataForUpdates.Value;
            }

            if (du.CheckLocalStorageFullDatabase != null)
            {
              prefs.CheckLocalStorageForInitialDB = du.CheckLocalStorageFullDatabase.Value;
            }

            if (du.RemoveLocalSourceData != null)
            {
              prefs.RemoveLocalSourceForInitialDB = du.RemoveLocalSourceData.Value;
            }

            if (du.ScheduledStartTime != null)
            {
              prefs.ScheduledUpdateStartTime = du.ScheduledStartTime.Value;
            }

            if (du.ScheduledEndTime != null)
            {
              prefs.ScheduledUpdateEndTime = du.ScheduledEndTime.Value;
            }

            if (du.SuppressStartupDataUpdateMessage != null)
            {
              prefs.SuppressStartupDataUpdateMessage = du.SuppressStartupDataUpdateMessage.Value;
            }

            if (du.Server != null)
            {
              updateServer = du.Server;
            }
          }
        }

        // updateServer is set only when du and du.Server are non-null, which is what the
        // null-forgiving accesses below rely on. The username is copied whenever it is not null,
        // even if blank. The password must also be non-blank and is decrypted with
        // StringCryptoFunctions before it is stored.
        if (updateServer != null)
        {
          if (configFile.GetServerAuthentication(du!.Server!) != null)
          {
            if (configFile.GetAuthenticationUsername(du.Server!.Authentication!) != null)
            {
              prefs.UpdateServerUsername = configFile.GetAuthenticationUsername(configFile.GetServerAuthentication(updateServer)!); ;
            }

            if (configFile.GetAuthenticationPassword(du.Server!.Authentication!) != null && !string.IsNullOrWhiteSpace(configFile.GetAuthenticationPassword(configFile.GetServerAuthentication(updateServer)!)))
            {
              prefs.UpdateServerPassword = StringCryptoFunctions.Default.DecryptString(configFile.GetAuthenticationPassword(configFile.GetServerAuthentication(updateServer)!))!;
            }
          }
        }

        //apply presets to prefs
        if (du != null && du.DataUpdateMode != null)
        {
          prefs.DataUpdateMode = (DataUpdateMode)du.DataUpdateMode.Value;
        }

        //apply presets to prefs
        if (du != null && du.DatabaseSource != null)
        {
          prefs.DatabaseSource = du.DatabaseSource.Value;
        }

        //apply ExtraSettings
        //apply presets to prefs
        if (configFile.GetExtraSettings(presets!) != null)
        {
          // Extra settings control startup window state, hidden pages, shutdown confirmation and
          // usage metrics.
          extra = configFile.GetExtraSettings(presets!);

          if (extra.StartupMaximized != null)
          {
            prefs.StartupMaximized = extra.StartupMaximized.Value;
          }

          if (extra.PreferencesHidden != null)
          {
            prefs.PreferencesHidden = extra.PreferencesHidden.Value;
          }

          if (extra.ConnectivityHidden != null)
          {
            prefs.ConnectivityHidden = extra.ConnectivityHidden.Value;
          }

          if (extra.ShowShutdownConfirmation != null)
          {
            prefs.ShowShutdownConfirmation = extra.ShowShutdownConfirmation.Value;
          }

          if (extra.EnableUsageMetrics != null)
          {
            prefs.EnableUsageMetrics = extra.EnableUsageMetrics.Value;
          }
        }

        // One Save writes the merged result, refreshes the cache and raises PreferencesSaved.
        // AppConfiguration is refreshed only on the next Load.
        this.Save(prefs);
      }
    }

    /// <summary>
    /// Maps each listed CRSLocale to a culture name; for example, LOCALE_GER gives "de-DE". Any
    /// locale not listed falls back to "en-US", which gives first-run and UI language setup a name
    /// to use for every locale.
    /// </summary>
    public string ConvertCRSLocaleToCultureInfoString(CRSLocale locale)
    {
      string regionalLocale;

      switch (locale)
      {
        case CRSLocale.LOCALE_NLD:
          regionalLocale = "nl-NL";
          break;
        case CRSLocale.LOCALE_GER:
          regionalLocale = "de-DE";
          break;
        case CRSLocale.LOCALE_FRA:
          regionalLocale = "fr-FR";
          break;
        case CRSLocale.LOCALE_ESP:
          regionalLocale = "es-ES";
          break;
        case CRSLocale.LOCALE_POR:
          regionalLocale = "pt-PT";
          break;
        case CRSLocale.LOCALE_ITA:
          regionalLocale = "it-IT";
          break;
        case CRSLocale.LOCALE_POL:
          regionalLocale = "pl-PL";
          break;
        case CRSLocale.LOCALE_CZE:
          regionalLocale = "cs-CZ";
          break;
        case CRSLocale.LOCALE_SWE:
          regionalLocale = "sv-SE";
          break;
        case CRSLocale.LOCALE_DAN:
          regionalLocale = "da-DK";
          break;
        case CRSLocale.LOCALE_NOR:
          regionalLocale = "NO";
          break;
        case CRSLocale.LOCALE_FIN:
          regionalLocale = "fi-FI";
          break;
        case CRSLocale.LOCALE_HUN:
          regionalLocale = "hu-HU";
          break;
        case CRSLocale.LOCALE_HRV:
          regionalLocale = "hr-HR";
          break;
        case CRSLocale.LOCALE_HEB:
          regionalLocale = "he-IL";
          break;
        case CRSLocale.LOCALE_SLV:
          regionalLocale = "sl-SI";
          break;
        case CRSLocale.LOCALE_RUS:
          regionalLocale = "ru-RU";
          break;
        case CRSLocale.LOCALE_ARA:
          regionalLocale = "ar-SA";
          break;
        case CRSLocale.LOCALE_UKR:
          regionalLocale = "uk-UA";
          break;
        default:
          regionalLocale = "en-US";
          break;
      }

      return regionalLocale;
    }

    /// <summary>
    /// Only the RDW family enables it: RDW, RDW_LITE, RDW_RSA, RDW_PLUS and RDW_PLUS_LITE. Every
    /// other edition returns false.
    /// </summary>
    private bool ShouldEnableNumberplateOption(CRSProduct edition)
    {
      // Determine if the NumberplateOption should be enabled for the CRSProduct
      switch (edition)
      {
        case CRSProduct.CRS_PRODUCTID_RDW:
        case CRSProduct.CRS_PRODUCTID_RDW_LITE:
        case CRSProduct.CRS_PRODUCTID_RDW_RSA:
        case CRSProduct.CRS_PRODUCTID_RDW_PLUS:
        case CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE:
          return true;
      }

      return false;
    }

    /// <summary>
    /// The VIN editions and both RDW_PLUS editions enable it, so the PLUS editions get both the
    /// number plate and VIN options.
    /// </summary>
    private bool ShouldEnableVINOption(CRSProduct edition)
    {
      // Determine if the VINOption should be enabled for the CRSProduct
      switch (edition)
      {
        case CRSProduct.CRS_PRODUCTID_VIN:
        case CRSProduct.CRS_PRODUCTID_VIN_LITE:
        case CRSProduct.CRS_PRODUCTID_RDW_PLUS:
        case CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE:
          return true;
      }

      return false;
    }

    /// <summary>
    /// Only the LITE editions turn the worst-case option on; full editions return false.
    /// </summary>
    private bool ShouldEnableWorstCaseOption(CRSProduct edition)
    {
      // Determine if the WorstCase option should be enabled for the CRSProduct
      switch (edition)
      {
        case CRSProduct.CRS_PRODUCTID_STD_LITE:
        case CRSProduct.CRS_PRODUCTID_RDW_LITE:
        case CRSProduct.CRS_PRODUCTID_VIN_LITE:
        case CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE:
          return true;
      }

      return false;
    }

  }
}
