using System;
using System.Net.Http;
using System.Threading.Tasks;
using CRS.Fennozo.Resources.Windows;
using Microsoft.Extensions.Logging;
using Polly;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    using com.fennozo.ConfigBusinessEntities;
    using com.fennozo.CRS.Windows.Models;
    using com.fennozo.CRS.Windows.Models.Configurations;
    using com.fennozo.CRS.Windows.Models.Exceptions;
    using com.fennozo.CRS.Windows.Models.Preferences;
    using com.fennozo.CRS.Windows.Services;
    using com.fennozo.CRS.Windows.Services.FileSystem;
    using com.fennozo.CRSSubscription;

    /// <summary>
    /// Helper function for local and remote configuration file reading and updating
    /// </summary>
    public class ConfigServiceHelperFunctions : GlobalHelperFunctions, IConfigServiceHelperFunctions
    {
        #region private property
        private readonly ILogger<ConfigServiceHelperFunctions> _logger;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        private readonly INetworkStatusHelperFunctions _networkHelperFunctions;
        private readonly IFileSystemService _fileSystemService;
        private readonly IHttpClientFactory _httpClientFactory;
        private string rootPath;
        #endregion

        #region Constructor
        /// <summary>Constructor</summary>
        /// <param name="logger"></param>
        /// <param name="preferenceService"></param>
        /// <param name="deviceHelperFunctions"></param>
        /// <param name="httpClientFactory"></param>
        /// <param name="networkHelperFunctions"></param>
        /// <param name="fileSystemService"></param>
        public ConfigServiceHelperFunctions(
            ILogger<ConfigServiceHelperFunctions> logger,
            ICRSPreferenceService preferenceService,
            IDeviceHelperFunctions deviceHelperFunctions,
            IHttpClientFactory httpClientFactory,
            INetworkStatusHelperFunctions networkHelperFunctions,
            IFileSystemService fileSystemService)
            : base(logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            _networkHelperFunctions = networkHelperFunctions ?? throw new ArgumentNullException(nameof(networkHelperFunctions));
            _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            // The root path is read once here. All config file paths in this class are built from
            // it.
            rootPath = _deviceHelperFunctions.RootPath;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The licensecode taken from it's local configuration file
        /// </summary>
        public string LicenseCode { get; private set; }

        /// <summary>
        /// The full local embedded configuration file path
        /// </summary>
        public string EmbeddedConfigFilePath
        {
            get
            {
                return _fileSystemService.CombinePaths(rootPath, "config.json");
            }
        }

        /// <summary>
        /// The local embedded configuration file's license type
        /// </summary>
        public com.fennozo.CRSSubscription.LicenseType CrsLicenseType { get; private set; }

        /// <summary>
        /// The name of the organization which this copy of the app is licensed to
        /// </summary>
        public string Organisation { get; private set; }

        /// <summary>
        /// The code used when activation takes place off line
        /// </summary>
        public string OfflineActivationCode { get; private set; }

        #endregion

        #region Public Methods
        /// <summary>
        /// True when a local configuration file exist and it's contents are valid
        /// </summary>
        /// <param name="activation">A valid ICRSActivation</param>
        /// <returns>True if a local file exist, is valid and activation is valid</returns>
        public bool ValidEmbeddedConfigFileAvailable(IActivation activation)
        {
            // The existence check runs first, so the file is only read when it is present.
            return LocalConfigFileExist() && IsEmbeddedConfigFileValid(activation);
        }

        /// <summary>
        /// True if a locallly installed configuration file is valid
        /// </summary>
        /// <param name="activation"></param>
        /// <returns></returns>
        private bool IsEmbeddedConfigFileValid(IActivation activation)
        {
            var embeddedConfigService = new EmbeddedConfigService(new LocalConfigReader(EmbeddedConfigFilePath));

            // A file without content or licence info gives null. That null matches only when the
            // subscription's licence code is itself null.
            return embeddedConfigService.Read()?.LicenceInfo?.IDCode == activation.SubscriptionInfo.LicenseCode;
        }

        /// <summary>
        /// Check if a local configuration file exist and install a new one if a newer one exist
        /// </summary>
        /// <param name="activation">An ICRSActivation instance with a valid ICRSSubscritionInfo</param>
        /// <param name="requireActivation">True if activation is required for the import of the new configuration file// </param>
        /// <param name="progress">An IProgress object to track install progress to user interface</param>
        /// <param name="reloadPreConfig">reloads current pre config that is in the local config file</param>
        /// <returns></returns>
        public async Task<bool> CheckConfigurationAsync(
            IActivation activation,
            bool requireActivation,
            IProgress<string> progress = null,
            bool reloadPreConfig = false)
        {
            // Wrapped as a CRSException so that CheckInitialConfigurationAsync retries this case
            // like any other CRSException.
            if (activation == null)
                throw CRSException.Create((int)Errors.CHECKCONFIG_ACTIVATION_NULL_ARG_ERROR, new ArgumentNullException(nameof(activation)));

            bool hasInternetConnection = false;
            bool configFileUpdated = false;

            CRSConfigFilter configFilter = null;

            string localConfigfilePath = _fileSystemService.CombinePaths(rootPath, "config.json");
            CRSPreferences preferences = _preferenceService.Load();

            //check if we are in full mode and online services are require by no configuration file is available
            // look for a new configuration file only when remote services are reachabel 
            if (!requireActivation
                    && activation.SubscriptionInfo?.InFullMode() == true
                    && activation.SubscriptionInfo?.LicenseType == LicenseType.SITE)
            {
                // create  a factory and intialize CRS config service
                var embeddedConfigService = new EmbeddedConfigService(new LocalConfigReader(localConfigfilePath));
                if (embeddedConfigService == null)
                {
                    throw CRSException.Create(
                        (int)Errors.CHECKCONFIG_EMBEDDEDCONFIGSERVICE_NULL_ERROR);
                }

                // Reachability is probed only when online services are enabled and the internet is
                // not known to be unavailable. Other availability states are still probed.
                if (preferences.OnlineServicesEnabled && _networkHelperFunctions.InternetAvailable != InternetAvailability.UNAVAILABLE)
                {
                    hasInternetConnection = await new com.fennozo.CallaLin.ConfigServiceClient(_httpClientFactory, CRSAppConfiguration.AppConfiguration.Instance.ConfigServiceBaseAddress)
                        .PredefinedCRSConfig.IsReachableAsync();
                }

                Version localVersion;
                if (hasInternetConnection)
                {
                    localVersion = preferences.ConfigVersion ?? new Version(0, 0);
                    if (LocalConfigFileExist())
                    {
                        //if the source does not match the licence, remove it
                        if (IsEmbeddedConfigFileValid(activation) && !reloadPreConfig)
                        {
                            if (preferences.ConfigVersion != null)
                            {
                                localVersion = preferences.ConfigVersion;
                            }
                        }
                        else
                        {
                            RemoveLocalConfig();
                            preferences.ConfigVersion = new Version(0, 0);
                            _preferenceService.Save(preferences);
                            localVersion = preferences.ConfigVersion;
                        }
                    }
                    else
                    {
                        // Without a local file the remote check starts from version 0.0.
                        localVersion = new Version(0, 0);
                        ALogger.LogInformation("No local config file found, checking remote server for available config file");
                    }

                    // Tells the remote service which licence and version are installed, e.g. a
                    // stored version 1.2 is sent as "1.2".
                    configFilter = new CRSConfigFilter
                    {
                        LicenceCode = activation.SubscriptionInfo.LicenseCode,
                        CurrentVersion = localVersion.ToString()
                    };
                }
                else
                    ALogger.LogInformation("Cannot check remote server. Not reachable.");
            }

            // Continues when a packaged config resource exists or the remote check above produced
            // a filter.
            if (EmbeddedConfigService.ResourceConfigAvailable("com.fennozo.CRS.Configurations.config.json") || configFilter != null)
            {
                ALogger.LogInformation("Check embedded or remote configuration.");
                EmbeddedConfigService embeddedPackageConfig = new EmbeddedConfigServiceBuilder()
                                                                .SetLocalConfigFilePath(localConfigfilePath)
                                                                .SetRemoteConfigFilter(configFilter)
                                                                .SetRemoteConnection(
                                                                    baseAddress: CRSAppConfiguration.AppConfiguration.Instance.ConfigServiceBaseAddress,
                                                                    apiVersion: null, // no longer used
                                                                    userAuthentication: null,
                                                                    httpClientFactory: _httpClientFactory)
                                                                .Build();

                if (embeddedPackageConfig != null)
                {
                    // With no local file the config is copied unconditionally, without any version
                    // comparison.
                    if (!LocalConfigFileExist())
                    {
                        try
                        {
                            progress?.Report(Resource.COPY_CONFIG_FILE_PACKAGE);
                            embeddedPackageConfig.CopyFile(localConfigfilePath);
                            configFileUpdated = true;
                        }
                        catch (Exception ex)
                        {
                            // Copy failures surface as CRSException, which the retry policy
                            // handles.
                            throw CRSException.Create((int)Errors.CHECKCONFIG_COPY_CONFIGFILE_PACKAGE_ERROR, ex);
                        }
                    }
                    else
                    {
                        progress?.Report(Resource.CHECK_FOR_UPDATED_CONFIG_FILE);
                        try
                        {
                            // reloadPreConfig forces a copy even when no newer version is
                            // reported.
                            if (embeddedPackageConfig.IsNewConfigFileAvailable(preferences.ConfigVersion) || reloadPreConfig)
                            {
                                progress?.Report(Resource.COPY_UPDATE_CONFIG_FILE);
                                embeddedPackageConfig.CopyFile(localConfigfilePath);
                                configFileUpdated = true;
                            }
                            else
                            {
                                progress?.Report(Resource.NO_NEWER_CONFIG_FILE_AVAILABLE);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw CRSException.Create((int)Errors.CHECKCONFIG_CHECK_FOR_UPDATECONFIG_ERROR, ex);
                        }
                    }

                    EmbeddedConfigFile embeddedConfigBE = embeddedPackageConfig.Read();
                    // Pre-configuration is applied only when a file was copied during this call.
                    // An unchanged file is not processed again.
                    if (embeddedConfigBE != null && configFileUpdated)//only when the configfile is available
                    {
                        // include pre-config
                        if (reloadPreConfig)
                        {
                            ALogger.LogInformation($"Configfile {embeddedConfigBE.GetType()} reloaded with version: {embeddedConfigBE.ConfigInfo?.ConfigVersion}");
                        }
                        else
                        {
                            ALogger.LogInformation($"New {embeddedConfigBE.GetType()} config-file verion found: {embeddedConfigBE.ConfigInfo?.ConfigVersion}");
                        }
                        _preferenceService.ProcessPreConfiguration(embeddedConfigBE);

                        progress?.Report(Resource.NEW_CONFIG_FILE_INSTALLED);
                        // The pause only happens when someone is watching progress, so headless
                        // calls are not delayed.
                        if (progress != null)
                        {
                            //give the user time to read the message
                            await Task.Delay(1500);
                        }
                    }
                }
                else
                {
                    ALogger.LogInformation("No pre-configurations found.");
                }
            }
            else
            {
                ALogger.LogInformation("No embedded configuration.");
            }
            //for UI
            if (preferences.ConfigVersion == new Version("0.0") && ValidEmbeddedConfigFileAvailable(activation))
            {
                var embeddedConfigService = new EmbeddedConfigServiceBuilder()
                                                .SetLocalConfigFilePath(localConfigfilePath)
                                                .Build();
                if (embeddedConfigService != null)
                {
                    EmbeddedConfigFile embeddedConfigBE = embeddedConfigService.Read();
                    _preferenceService.ProcessPreConfiguration(embeddedConfigBE);
                }
            }
            // Returns true only when a file was copied. Every other outcome, including an
            // unreachable server or no newer file, returns false.
            return configFileUpdated;
        }

        /// <summary>Reads the local associated configuration file, sets public properties</summary>
        /// <returns>True if the local file is available and read</returns>
        public bool LoadLocalConfig()
        {
            // When this returns false, the public licence properties keep their previous values.
            bool retVal = false; //default no local file is available

            if (!LocalConfigFileExist())
            {
                return retVal; //is still false
            }

            var embeddedConfigService = new EmbeddedConfigService(new LocalConfigReader(_fileSystemService.CombinePaths(rootPath, "config.json")));
            EmbeddedConfigFile crsConfig = embeddedConfigService.Read();
            if (crsConfig?.LicenceInfo != null)
            {
                LicenseCode = crsConfig.LicenceInfo.IDCode;
                CrsLicenseType = crsConfig.LicenceInfo.LicenceType;
                Organisation = crsConfig.LicenceInfo.Organisation;
                OfflineActivationCode = crsConfig.LicenceInfo.ActivationCode;

                retVal = true;  //file is read
            }
            return retVal;
        }

        /// <summary>
        /// Removes the local embedded configuration file
        /// </summary>
        public void RemoveLocalConfig()
        {
            CRSPreferences preferences = _preferenceService.Load();

            // The recorded version is reset to 0.0 even when no file was present. Saving is
            // skipped when the version is already 0.0.
            if (LocalConfigFileExist())
            {
                string configFilePath = _fileSystemService.CombinePaths(rootPath, "config.json");

                if (_fileSystemService.FileExists(configFilePath))
                {
                    _fileSystemService.DeleteFile(configFilePath);
                }
            }

            if (preferences.ConfigVersion != new Version(0, 0))
            {
                preferences.ConfigVersion = new Version(0, 0);

                _preferenceService.Save(preferences);
            }
        }

        /// <summary>
        /// True if the local configuration file exist
        /// </summary>
        /// <returns></returns>
        public bool LocalConfigFileExist()
        {
            // An empty root path counts as "no file", so no path is ever built from an empty root.
            if (string.IsNullOrWhiteSpace(rootPath))
            {
                return false; //safety first
            }

            return _fileSystemService.FileExists(EmbeddedConfigFilePath);
        }

        public async Task<bool> CheckInitialConfigurationAsync(IActivation activation, bool requireActivation)
        {
            // Each attempt that returns false or throws a CRSException is retried twice, waiting
            // 2^(n-1) seconds: 1 s, then 2 s. That gives three attempts and at most 3 s of
            // waiting. Exceptions of other types are not retried.
            return await Policy
                .Handle<CRSException>()
                .OrResult<bool>(r => r == false) // when the returned object is false, then we retry the policy -> our CheckConfiguration does not throw an error if the remote url is not available, it returns false
                .WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt - 1))) // we don't want the app to hang, in the worst case scenario it means we lose out on 3s of retries
                .ExecuteAsync(async () => await CheckConfigurationAsync(activation, requireActivation));
        }
        #endregion

        /// <summary>
        /// Numeric codes passed to CRSException.Create to identify which configuration step failed.
        /// </summary>
        private enum Errors : int
        {
            CHECKCONFIG_COPY_CONFIGFILE_PACKAGE_ERROR = 38501,
            CHECKCONFIG_CHECK_FOR_UPDATECONFIG_ERROR = 38502,
            CHECKCONFIG_ACTIVATION_NULL_ARG_ERROR = 38503,
            CHECKCONFIG_EMBEDDEDCONFIGSERVICE_NULL_ERROR = 38504,
            CHECKCONFIG_LOCAL_CONFIG_NULL_ERROR = 38505,
        }
    }
}
