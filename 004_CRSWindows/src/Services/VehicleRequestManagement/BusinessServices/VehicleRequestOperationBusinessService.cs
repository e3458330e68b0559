/*
 * Prepares what a vehicle request needs before it is sent. It builds request settings from device
 * info, preferences, the current activation and the database version, supplies a client from the
 * helper, and initialises the helper for the request's country. It also decides whether online
 * lookup may be attempted. Settings use a custom builder with Belgium settings for country 2 and a
 * default builder otherwise. Preferences are reloaded from the preference service on each use
 * rather than held in a field. CanRequestForVehicleInfoAsync checks the local preference before
 * making the reachability call.
 */
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.CustomSettings;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.CRSSubscription;
using com.fennozo.BriviDex;
using com.fennozo.BriviDex.Models;
using com.fennozo.BriviDex.Models.Builders;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices
{
    public class VehicleRequestOperationBusinessService : IVehicleRequestOperationBusinessService
    {
        #region Declarations

        private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
        private readonly IDeviceInfo _deviceInfoService;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly IBriviDexHelperFunctions _briviDexHelper;
        private readonly IDataAccessServiceRouter _dataAccessService;
        #endregion

        #region Constructors

        /// <summary>
        /// Each stored dependency is required; a null one throws ArgumentNullException during
        /// construction.
        /// </summary>
        public VehicleRequestOperationBusinessService(ILogger<VehicleRequestOperationBusinessService> logger, ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService, IDeviceInfo deviceInfoService, ICRSPreferenceService preferenceService, IActivationHelperFunctions activationFunctions, IDeviceHelperFunctions deviceHelperFunctions, IBriviDexHelperFunctions briviDexHelperFunctions, IDataAccessServiceRouter dataAccessService)
        {
            _checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
            _deviceInfoService = deviceInfoService ?? throw new ArgumentNullException(nameof(deviceInfoService));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
            _briviDexHelper = briviDexHelperFunctions ?? throw new ArgumentNullException(nameof(briviDexHelperFunctions));
            _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
        }
        #endregion

        #region Public methods

        public async Task<VehicleRequestSettings> CreateVehicleRequestSettingsAsync(IRequestInfo requestInfo)
        {
            // A null request throws error 48901.
            if (requestInfo == null) throw CRSException.Create((int)Errors.CREATEVEHICLEREQUESTSETTINGSASYNC_REQUESTINFO_NULL, new ArgumentNullException(nameof(requestInfo)));

            // Without device info the method returns null before preferences, activation or
            // database version are loaded, so callers must handle a null result.
            var deviceProperties = _deviceInfoService.GetDeviceInfo();
            if (deviceProperties == null) return null;

            var crsPreferences = LoadPreferences();
            // Throws a CRSException if the subscription info fails to load, so settings are never
            // built without a device ID.
            var activation = await GetCurrentActivation();
            var databaseVersion = await _dataAccessService.GetCurrentDatabaseVersion();

            VehicleRequestSettings vehicleRequestSettings;

            // Country 2 takes the custom builder; any other value, for example 1 or 3, takes the
            // default builder. Both builders set the same seven fields, and only the custom one
            // adds custom settings.
            if (requestInfo.Country == 2)
            {
                // This is null when preferences hold no Belgium settings, and it is passed on as
                // it is.
                var customSettingsBe = CreateBelgiumCustomSettings();

                // Country and CRS language are cast to int, the activation's DeviceID becomes the
                // identification code, and the platform is sent as its ToString text.
                vehicleRequestSettings = new VehicleRequestSettingsCustomBuilder()
                            .SetCountry((int)requestInfo.Country)
                            .SetCRSLanguage((int)crsPreferences.CRS_Language)
                            .SetDatabaseVersion(databaseVersion)
                            .SetSofwareVersion(deviceProperties.SoftwareVersion)
                            .SetIdentificationCode(activation.SubscriptionInfo.DeviceID)
                            .SetDevice(deviceProperties.DeviceName)
                            .SetOSVersion(deviceProperties.Platform.ToString())
                            .SetCustomSettings(customSettingsBe)
                            .Build();
            }
            else
            {
                vehicleRequestSettings = new VehicleRequestSettingsDefaultBuilder()
                            .SetCountry((int)requestInfo.Country)
                            .SetCRSLanguage((int)crsPreferences.CRS_Language)
                            .SetDatabaseVersion(databaseVersion)
                            .SetSofwareVersion(deviceProperties.SoftwareVersion)
                            .SetIdentificationCode(activation.SubscriptionInfo.DeviceID)
                            .SetDevice(deviceProperties.DeviceName)
                            .SetOSVersion(deviceProperties.Platform.ToString())
                            .Build();
            }

            return vehicleRequestSettings;
        }

        /// <summary>
        /// Delegates to the helper; this class keeps no client of its own.
        /// </summary>
        public BriviDexClient CreateVRSClient()
        {
            return _briviDexHelper.CreateBriviDexClient();
        }

        public void InitialiseVehicleRequest(VehicleRequestInfo vehicleRequestInfo)
        {
            // A null request throws error 48902.
            if (vehicleRequestInfo == null) throw CRSException.Create((int)Errors.INITIALISEVEHICLEREQUEST_VEHICLEREQUESTINFO_NULL, new ArgumentNullException(nameof(vehicleRequestInfo)));

            // The int country from the request settings is cast to the CRS country enum, so
            // VehicleRequestSettings must already be set.
            _briviDexHelper.Initialise((CRSGlobals.Constants.Enums.CRSCountry)vehicleRequestInfo.VehicleRequestSettings.Country);
        }

        public async Task<bool> CanRequestForVehicleInfoAsync()
        {
            // With online services disabled in preferences this returns false without contacting
            // the reachability service; otherwise the reachability result decides.
            var isOnlineServiceEnabled = IsOnlineServiceEnabled();
            if (isOnlineServiceEnabled)
            {
                return await IsServiceReachableAsync();
            }

            return isOnlineServiceEnabled;

        }
        #endregion

        #region Private methods

        /// <summary>
        /// Loads preferences again and returns null when they hold no Belgium settings; otherwise
        /// it copies the six user and organisation identifiers into the builder's settings object.
        /// </summary>
        private CustomSettings CreateBelgiumCustomSettings()
        {
            var crsPreferences = LoadPreferences();
            CustomSettings customSettingsBelgium = null;
            com.fennozo.CRS.Windows.Models.CustomSettings.CustomSettingsBE customSettingsBe;
            if ((customSettingsBe = crsPreferences.CustomSettingsBelgium) != null)
            {
                customSettingsBelgium = new CustomSettingsBuilderBE()
                    .SetUserNationalID(customSettingsBe.UserNationalId)
                    .SetUserID(customSettingsBe.UserId)
                    .SetOrganisationCompanyID(customSettingsBe.OrganisationCompanyId)
                    .SetOrganisationID(customSettingsBe.OrganisationId)
                    .SetTargetOrganisationCompanyID(customSettingsBe.TargetOrganisationCompanyId)
                    .SetTargetOrganisationID(customSettingsBe.TargetOrganisationId)
                    .Build();
            }

            return customSettingsBelgium;
        }
        /// <summary>
        /// Builds an XML-stored, online-sourced activation from fresh preferences; a non-zero load
        /// result is thrown as a CRSException with that code.
        /// </summary>
        private async Task<IActivation> GetCurrentActivation()
        {
            var crsPreferences = LoadPreferences();
            var currentActivation = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML,
                                                                                            Source.ONLINE,
                                                                                            crsPreferences);

            int result;
            if ((result = await currentActivation.LoadSubscriptionInfo()) != 0) throw CRSException.Create(result);
            return currentActivation;
        }

        private async Task<bool> IsServiceReachableAsync()
        {
            // Passes the fixed label "VRS service" to the reachability check and returns its
            // answer.
            return await _checkFennozoServiceReachabilityBusinessService.ExecuteAsync("VRS service");
        }

        private bool IsOnlineServiceEnabled()
        {
            var crsPreferences = LoadPreferences();
            return crsPreferences.OnlineServicesEnabled;
        }

        /// <summary>
        /// Each call is a fresh Load. One settings build loads preferences three times for country
        /// 2 (settings, activation, Belgium settings) and twice for other countries.
        /// </summary>
        private CRSPreferences LoadPreferences()
        {
            return _preferenceService.Load();
        }
        #endregion

        #region Enums

        /// <summary>
        /// These codes are used by the two null-argument checks above.
        /// </summary>
        private enum Errors
        {
            CREATEVEHICLEREQUESTSETTINGSASYNC_REQUESTINFO_NULL = 48901,
            INITIALISEVEHICLEREQUEST_VEHICLEREQUESTINFO_NULL = 48902,
        }
        #endregion
    }
}
