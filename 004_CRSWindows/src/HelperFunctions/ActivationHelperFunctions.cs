/*
 * Manages the license activation lifecycle of the desktop client. It builds an IActivation object
 * tied to the device root path, loads its subscription info to decide whether activation is
 * required, and drives online activation, offline single-seat and site activation, online renewal,
 * client-info updates and license reset against the subscription service. The shared Activation
 * property is created in the constructor and replaced by LoadActivationAsync and
 * LoadActiveSubscriptionInfoAsync, and most other public methods read it, so it and usually its
 * SubscriptionInfo must exist first. Outcomes are persisted through SaveExtranetInfo as database
 * version, software version and LicenseStatus, and UpdateClientInfoExtranet later compares those
 * stored versions with freshly generated ActivationInformation. Failures surface either as
 * CRSException instances carrying codes from the private Errors enum or as returned
 * subscription-service error descriptions.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using CRS.Fennozo.Resources.Windows;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.Models.ExtranetInfo;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using SkiaSharp;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using Exception = System.Exception;
using ArgumentNullException = System.ArgumentNullException;


namespace com.fennozo.CRS.Windows.HelperFunctions;
/// <summary>
/// Every dependency is mandatory: the constructor rejects any null one, then immediately builds the
/// initial Activation, so an instance is never observed without one.
/// </summary>
public class ActivationHelperFunctions : GlobalHelperFunctions, IActivationHelperFunctions
{
    private readonly ILogger<ActivationHelperFunctions> _logger;

    /// <summary>
    /// Supplies RootPath, which anchors both the activation store settings and the removalcode.txt
    /// file written and deleted by this class.
    /// </summary>
    private readonly IDeviceHelperFunctions _deviceHelperFunctions;

    /// <summary>
    /// Source of device name, software version, platform, device type and model for
    /// ActivationInformation and for the subscription summary model.
    /// </summary>
    private readonly IDeviceInfo _deviceInfoService;

    /// <summary>
    /// Handed to ActivationFactory.Make each time a new activation object is built.
    /// </summary>
    private readonly IHttpClientFactory _httpClientFactory;

    /// <summary>
    /// Loaded in the constructor and in LoadActiveSubscriptionInfoAsync; the other methods receive
    /// preferences as parameters instead.
    /// </summary>
    private readonly ICRSPreferenceService _preferenceService;

    /// <summary>
    /// Holds the last saved versions and LocalLicenseStatus, which select renewal branches and
    /// decide whether client info must be pushed to the extranet.
    /// </summary>
    private readonly ICRSExtranetInfoService _extranetInfoService;

    /// <summary>
    /// Queried with the "Subscription service" name before online activation and before client-info
    /// updates.
    /// </summary>
    private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;

    /// <summary>
    /// Turns a license code into the id code used by ShouldActivate and placed in
    /// ActivationInformation.
    /// </summary>
    private readonly ICRSIdentificationCodeService _identificationCodeService;

    /// <summary>
    /// Used only to show the warning dialog raised by ShouldActivate when the result asks for
    /// SHUTDOWN.
    /// </summary>
    private readonly INotificationDialogService _notificationDialogService;

    /// <summary>
    /// Used only for creating, checking and deleting the removalcode.txt file.
    /// </summary>
    private readonly IFileSystemService _fileSystemService;

    /// <summary>
    /// Provides the current database version for ActivationInformation and for the subscription
    /// summary.
    /// </summary>
    private readonly IDataAccessServiceRouter _dataAccessService;

    /// <summary>
    /// Passed to ActivationTelemetry.TrackActivationAsync around activate and renew requests, and
    /// told directly about network errors in ActivateOnlineLicenseAsync.
    /// </summary>
    private readonly ICrsTelemetry _telemetry;

    public ActivationHelperFunctions(
        ILogger<ActivationHelperFunctions> logger,
        IDeviceHelperFunctions deviceHelperFunctions,
        IDeviceInfo deviceInfoService,
        ICRSPreferenceService preferenceService,
        IHttpClientFactory httpClientFactory,
        ICRSExtranetInfoService extranetInfoService,
        ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService,
        ICRSIdentificationCodeService identificationCodeService,
        INotificationDialogService notificationDialogService,
        IFileSystemService fileSystemService,
        IDataAccessServiceRouter dataAccessService,
        ICrsTelemetry telemetry) : base(logger)
    {
        // All fields are assigned before the InitialiseActivationObject call below, which reads
        // _deviceHelperFunctions and _httpClientFactory; moving that call above these lines would
        // make it dereference unset fields.
        _telemetry = telemetry ?? throw new ArgumentNullException(nameof(telemetry));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
        _deviceInfoService = deviceInfoService ?? throw new ArgumentNullException(nameof(deviceInfoService));
        _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        _extranetInfoService = extranetInfoService ?? throw new ArgumentNullException(nameof(extranetInfoService));
        _checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
        _identificationCodeService = identificationCodeService ?? throw new ArgumentNullException(nameof(identificationCodeService));
        _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
        _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
        _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));

        // Construction fails with a CRSException when the loaded preferences are null or the
        // device root path is null; afterwards Activation is set but its subscription info is not
        // yet loaded.
        CRSPreferences preferences = _preferenceService.Load();
        InitialiseActivationObject(ActivationInformationStoreType.XML, Source.ONLINE, preferences);
    }

    /// <summary>
    /// Error codes handed to CRSException.Create. Only the first member has an explicit value, so
    /// each later one is one higher: INITIALISEACTIVATIONOBJECT_PREFERENCES_NULL_ARGUMENT is 38302,
    /// and the last of the 54 members,
    /// LOADACTIVESUBSCRIPTIONINFOASYNC_NO_PERMISSION_CRS_FILE_EXCEPTION, is 38354. Inserting or
    /// reordering members shifts every later code, so new members belong at the end.
    /// </summary>
    private enum Errors
    {
        INITIALISEACTIVATIONOBJECT_GENERAL_EXCEPTION = 38301,
        INITIALISEACTIVATIONOBJECT_PREFERENCES_NULL_ARGUMENT,
        INITIALISEACTIVATIONOBJECT_ROOTPATH_NULL_REFERENCE,
        INITIALISEACTIVATIONOBJECT_ACTIVATION_GENERAL_EXCEPTION,
        INITIALISEACTIVATIONOBJECT_ACTIVATION_PREFERENCES_NULL_ARGUMENT,
        INITIALISEACTIVATIONOBJECT_ACTIVATION_ROOTPATH_NULL_REFERENCE,
        LOADACTIVATIONASYNC_PREFERENCES_NULL_ARGUMENT,
        CHECKACTIVATIONASYNC_ACTIVATION_NULL_ARGUMENT,
        GENERATEACTIVATIONINFORMATIONASYNC_DEVICEPROPERTIES_NULL_REFERENCE,
        GENERATEACTIVATIONINFORMATIONASYNC_EXTRANETINFO_NULL_REFERENCE,
        ACTIVATEONLINELICENSEASYNC_ACTVATION_NULL_ARGUMENT,
        ACTIVATEONLINELICENSEASYNC_ACTVATIONINFORMATION_NULL_ARGUMENT,
        ACTIVATEONLINELICENSEASYNC_PREFERENCES_NULL_ARGUMENT,
        ACTIVATEONLINELICENSEASYNC_GENERAL_EXCEPTION,
        ACTIVATEONLINELICENSEASYNC_INTERNET_ISSUES,
        ACTIVATESINGLESEATLICENSEASYNC_ACTVATION_NULL_ARGUMENT,
        ACTIVATESINGLESEATLICENSEASYNC_ACTVATION_SUBSCRIPTION_NULL_ARGUMENT,
        ACTIVATESINGLESEATLICENSEASYNC_ACTVATIONINFORMATION_NULL_ARGUMENT,
        ACTIVATESINGLESEATLICENSEASYNC_EXTRANETINFO_NULL_REFERENCE,
        ACTIVATEOFFLINESITELICENSEASYNC_ACTVATION_NULL_ARGUMENT,
        ACTIVATEOFFLINESITELICENSEASYNC_ACTVATION_SUBSCRIPTION_NULL_ARGUMENT,
        ACTIVATEOFFLINESITELICENSEASYNC_ACTVATIONINFORMATION_NULL_ARGUMENT,
        ACTIVATEOFFLINESITELICENSEASYNC_EXTRANETINFO_NULL_REFERENCE,
        RENEWONLINEASYNC_EXTRANETINFO_NULL_REFERENCE,
        RENEWONLINEASYNC_ACTVATION_NULL_REFERENCE,
        RENEWONLINEASYNC_ACTVATION_SUBSCRIPTION_NULL_REFERENCE,
        RENEWONLINEASYNC_ACTVATIONINFORMATION_NULL_REFERENCE,
        RESETLICENSEASYNC_ACTVATION_NULL_REFERENCE,
        RESETLICENSEASYNC_LOADSUBSCRIPTIONINFO_ERROR_CODE,
        RESETLICENSEASYNC_ACTVATION_SUBSCRIPTION_NULL_REFERENCE,
        RESETLICENSEASYNC_ACTVATIONINFORMATION_NULL_REFERENCE,
        RESETLICENSEASYNC_EXTRANETINFO_NULL_REFERENCE,
        ACTIVATELICENSE_EXTRANETINFO_NULL_REFERENCE,
        ACTIVATELICENSE_PREFERENCES_NULL_REFERENCE,
        ACTIVATELICENSE_ACTIVATION_NULL_REFERENCE,
        ACTIVATELICENSE_GENERAL_EXCEPTION,
        REACTIVATEONLINE_ACTIVATION_NULL_REFERENCE,
        REACTIVATEONLINE_ACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE,
        UPDATEFENNOZOEXTRANET_ACTIVATION_NULL_ARGUMENT,
        UPDATEFENNOZOEXTRANET_PREFERENCE_NULL_REFERENCE,
        LOADACTIVESUBSCRIPTIONINFOASYNC_CURRENTACTIVATION_NULL_REFERENCE,
        LOADACTIVESUBSCRIPTIONINFOASYNC_LOADSUBSCRIPTIONINFO_ERROR,
        LOADACTIVESUBSCRIPTIONINFOASYNC_ACTIVATION_SUBSCRIPTIONINFO_NULL_REF,
        LOADACTIVESUBSCRIPTIONINFOASYNC_ARGUMENT_NULL_EXCEPTION,
        LOADACTIVESUBSCRIPTIONINFOASYNC_INVALID_OPERATION_EXCEPTION,
        LOADACTIVESUBSCRIPTIONINFOASYNC_ARGUMENT_OUT_OF_RANGE_EXCEPTION,
        LOADACTIVESUBSCRIPTIONINFOASYNC_FORMAT_EXCEPTION,
        LOADACTIVESUBSCRIPTIONINFOASYNC_GENERAL_EXCEPTION,
        UPDATECLIENTINFOEXTRANET_ACTVATION_NULL_REFERENCE,
        UPDATECLIENTINFOEXTRANET_ACTVATION_SUBSCRIPTION_NULL_REFERENCE,
        GETCURRENTDATABASEVERSION_GENERAL_EXCEPTION,
        ACTIVATEOFFLINELICENCEONLINEASYNC_ACTVATION_NULL_REFERENCE,
        ACTIVATEOFFLINELICENCEONLINEASYNC_ACTVATION_SUBSCRIPTION_NULL_REFERENCE,
        LOADACTIVESUBSCRIPTIONINFOASYNC_NO_PERMISSION_CRS_FILE_EXCEPTION,
    }

    /// <summary>
    /// Set by LoadActivationAsync and cleared only after a successful request in
    /// ActivateOnlineLicenseAsync or the two offline activation methods; CheckActivationAsync,
    /// RenewOnlineAsync and ResetLicenseAsync never change it.
    /// </summary>
    public bool RequireActivation { get; private set; }

    /// <summary>
    /// Replaced whenever the three-argument InitialiseActivationObject runs, which includes
    /// LoadActivationAsync and LoadActiveSubscriptionInfoAsync, so subscription info loaded on an
    /// earlier object is no longer reachable through this property afterwards.
    /// </summary>
    public IActivation? Activation { get; internal set; }

    #region public methods
    /// <summary>
    /// Builds a new activation object through ActivationFactory for the given store type, points
    /// its store settings at the device root path, sets its source, and stores it in Activation as
    /// well as returning it. Preferences are only null-checked, not otherwise read. The two
    /// precondition failures have their own codes; anything thrown by the factory or the settings
    /// calls is wrapped with INITIALISEACTIVATIONOBJECT_GENERAL_EXCEPTION.
    /// </summary>
    public IActivation? InitialiseActivationObject(ActivationInformationStoreType storeType, Source sourceType, CRSPreferences preferences)
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::InitialiseActivationObject");
        if (preferences == null)
        {
            throw CRSException.Create((int)Errors.INITIALISEACTIVATIONOBJECT_PREFERENCES_NULL_ARGUMENT, new ArgumentNullException(nameof(preferences)));
        }

        // Checked before the try block so a missing root path is reported with its own code rather
        // than through the general catch below.
        if (_deviceHelperFunctions.RootPath == null)
        {
            var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_deviceHelperFunctions.RootPath));
            throw CRSException.Create((int)Errors.INITIALISEACTIVATIONOBJECT_ROOTPATH_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
        }

        try
        {
            Activation = ActivationFactory.Make(storeType, _httpClientFactory);
            Activation.StoreSettings.SetInfoSettings(_deviceHelperFunctions.RootPath);
            Activation.Source = sourceType;
        }
        catch (Exception e)
        {
            throw CRSException.Create((int)Errors.INITIALISEACTIVATIONOBJECT_GENERAL_EXCEPTION, e);
        }
        return Activation;
    }

    /// <summary>
    /// Same steps as the overload above, but the Activation property is left untouched. The
    /// incoming activation argument is not read; it is overwritten with a new factory instance, and
    /// because it is passed by value the caller's variable keeps its old reference, so only the
    /// returned object carries the new one.
    /// </summary>
    public IActivation? InitialiseActivationObject(ActivationInformationStoreType storeType, Source sourceType, CRSPreferences preferences, IActivation? activation)
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::InitialiseActivationObject");
        if (preferences == null)
        {
            throw CRSException.Create((int)Errors.INITIALISEACTIVATIONOBJECT_ACTIVATION_PREFERENCES_NULL_ARGUMENT, new ArgumentNullException(nameof(preferences)));
        }

        if (_deviceHelperFunctions.RootPath == null)
        {
            var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_deviceHelperFunctions.RootPath));
            throw CRSException.Create((int)Errors.INITIALISEACTIVATIONOBJECT_ACTIVATION_ROOTPATH_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
        }

        try
        {
            activation = ActivationFactory.Make(storeType, _httpClientFactory);
            activation.StoreSettings.SetInfoSettings(_deviceHelperFunctions.RootPath);
            activation.Source = sourceType;
        }
        catch (Exception e)
        {
            throw CRSException.Create((int)Errors.INITIALISEACTIVATIONOBJECT_ACTIVATION_GENERAL_EXCEPTION, e);
        }
        return activation;
    }

    /// <summary>
    /// Rebuilds Activation, loads its subscription info and sets RequireActivation. With a zero
    /// load result and subscription info present, ShouldActivate decides. A non-zero load result
    /// other than 20036 forces RequireActivation to true and is then rethrown at the end through
    /// CRSException.Create(error), so callers get both the flag and the exception. Without
    /// subscription info activation is always required, and a non-zero load result still throws.
    /// </summary>
    public async Task LoadActivationAsync(CRSPreferences preferences)
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::LoadActivationAsync");

        if (preferences == null)
        {
            throw CRSException.Create((int)Errors.LOADACTIVATIONASYNC_PREFERENCES_NULL_ARGUMENT, new ArgumentNullException(nameof(preferences)));
        }

        int error = 0;
        Activation = InitialiseActivationObject(ActivationInformationStoreType.XML, Source.ONLINE, preferences);

        error = await Activation.LoadSubscriptionInfo();

        // Per its log text, 20036 means folder permission was denied; it aborts before
        // RequireActivation is touched and uses its own code instead of the raw load error.
        if (error == 20036)
        {
            ALogger.LogError($"{nameof(LoadActivationAsync)}: {nameof(Activation.LoadSubscriptionInfo)} check returned error: {error}. Folder permission was denied because the user doesn't have enough rights");
            string errorMessage = $"Couldn't load subscriptioninfo because folder permission was denied, please check the rights of the user";
            throw CRSException.Create((int)Errors.LOADACTIVESUBSCRIPTIONINFOASYNC_NO_PERMISSION_CRS_FILE_EXCEPTION, errorMessage);
        }

        if (Activation.SubscriptionInfo != null)
        {
            string idCode = _identificationCodeService.CreateIdCode(Activation.SubscriptionInfo.LicenseCode, FPType.UNKNOWN);

            if (error != 0)
            {
                RequireActivation = true;
            }
            else
            {
                var boolResult = await ShouldActivate(idCode);
                RequireActivation = boolResult.Result;
                error = boolResult.Error;

                // ShouldActivate errors never leave this method: they are logged, reset to zero so
                // the final check does not throw, and replaced by a forced activation requirement.
                if (error != 0)
                {
                    ALogger.LogError($"{nameof(LoadActivationAsync)}: {nameof(Activation.ShouldActivate)} check returned error: {error}. Reset error and set Require Activation set to TRUE");
                    error = 0;
                    RequireActivation = true;
                }
            }
        }
        else
        {
            RequireActivation = true;
        }

        if (error != 0)
        {
            throw CRSException.Create(error);
        }
    }

    /// <summary>
    /// Reloads preferences and builds a fresh activation object, which also replaces Activation,
    /// then copies license fields and composes display strings into a new
    /// ActiveSubscriptionInfoModel. Unlike LoadActivationAsync, any non-zero load result, 20036
    /// included, throws with the LOADSUBSCRIPTIONINFO_ERROR code, and missing subscription info
    /// throws too.
    /// </summary>
    public async Task<ActiveSubscriptionInfoModel> LoadActiveSubscriptionInfoAsync()
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::LoadActiveSubscriptionInfoAsync");
        CRSPreferences preferences = _preferenceService.Load();
        IActivation? currentActivation = InitialiseActivationObject(ActivationInformationStoreType.XML, Source.ONLINE, preferences);
        ActiveSubscriptionInfoModel activeSubscriptionInfoModel = new ActiveSubscriptionInfoModel();

        if (currentActivation == null)
        {
            throw CRSException.Create((int)Errors.LOADACTIVESUBSCRIPTIONINFOASYNC_CURRENTACTIVATION_NULL_REFERENCE, new Exception(nameof(currentActivation)));
        }

        var error = await currentActivation.LoadSubscriptionInfo();

        if (error != 0)
        {
            string errorMessage = $"{nameof(currentActivation.LoadSubscriptionInfo)} failed, errorcode={error}";
            throw CRSException.Create((int)Errors.LOADACTIVESUBSCRIPTIONINFOASYNC_LOADSUBSCRIPTIONINFO_ERROR, new Exception(errorMessage));
        }

        if (currentActivation.SubscriptionInfo == null)
        {
            throw CRSException.Create((int)Errors.LOADACTIVESUBSCRIPTIONINFOASYNC_ACTIVATION_SUBSCRIPTIONINFO_NULL_REF, new Exception(nameof(currentActivation)));
        }

        activeSubscriptionInfoModel.LicenseCode = currentActivation.SubscriptionInfo.LicenseCode;
        activeSubscriptionInfoModel.LicenseType = currentActivation.SubscriptionInfo.LicenseType;
        activeSubscriptionInfoModel.CompanyName = currentActivation.SubscriptionInfo.CompanyName;
        activeSubscriptionInfoModel.DeviceID = currentActivation.SubscriptionInfo.DeviceID;

        // Each expected exception type maps to its own code; a CRSException raised by any call
        // inside is rethrown unchanged so its code survives, and everything else gets the general
        // code.
        try
        {
            Product activatedProduct = new();

            // SingleOrDefault picks the product whose PRODUCTID matches the subscription's
            // product; two or more matches raise InvalidOperationException, which maps to the
            // INVALID_OPERATION code below.
            activatedProduct = activatedProduct.GetProductList().SingleOrDefault(p => p.PRODUCTID == currentActivation.SubscriptionInfo.Product);
            DeviceProperties deviceProperties = _deviceInfoService.GetDeviceInfo();
            string appVersion = deviceProperties.SoftwareVersion;
            string databaseVersion = await _dataAccessService.GetCurrentDatabaseVersion();
            StringBuilder installedDatabasesBuilder = new();
            // The database summary always starts with the all-regions resource text; the current
            // database version is appended after ", " only when it is non-empty, otherwise the
            // resource text stands alone.
            installedDatabasesBuilder.Append($"{Resource.CRS_DB_ALL_REGIONS}");

            if (!string.IsNullOrEmpty(databaseVersion))
            {
                installedDatabasesBuilder.Append($", {databaseVersion}");
            }

            activeSubscriptionInfoModel.SubscriptionEdition = activatedProduct.ToString();
            string patchString = string.Empty;
            // The result is "CRS Desktop App v" followed by the software version reported by the
            // device info service.
            activeSubscriptionInfoModel.SubscriptionSoftware = "CRS Desktop App v" + appVersion + patchString;
            activeSubscriptionInfoModel.SubscriptionDatabase = installedDatabasesBuilder.ToString();
            // Formatted as two-digit day, abbreviated month name and four-digit year joined by
            // dashes; no culture is passed, so the month abbreviation follows the current culture.
            activeSubscriptionInfoModel.SubscriptionEndDate = currentActivation.SubscriptionInfo.EndDate.ToString("dd-MMM-yyyy");
        }
        catch (ArgumentNullException ae)
        {
            throw CRSException.Create((int)Errors.LOADACTIVESUBSCRIPTIONINFOASYNC_ARGUMENT_NULL_EXCEPTION, ae);
        }
        catch (InvalidOperationException ioe)
        {
            throw CRSException.Create((int)Errors.LOADACTIVESUBSCRIPTIONINFOASYNC_INVALID_OPERATION_EXCEPTION, ioe);
        }
        catch (ArgumentOutOfRangeException aore)
        {
            throw CRSException.Create((int)Errors.LOADACTIVESUBSCRIPTIONINFOASYNC_ARGUMENT_OUT_OF_RANGE_EXCEPTION, aore);
        }
        catch (FormatException fe)
        {
            throw CRSException.Create((int)Errors.LOADACTIVESUBSCRIPTIONINFOASYNC_FORMAT_EXCEPTION, fe);
        }
        catch (CRSException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.LOADACTIVESUBSCRIPTIONINFOASYNC_GENERAL_EXCEPTION, ex);
        }
        return activeSubscriptionInfoModel;
    }

    /// <summary>
    /// Reports whether activation is needed without touching RequireActivation. The
    /// LoadSubscriptionInfo result code is not inspected; only whether SubscriptionInfo is present
    /// matters. With no subscription info the answer is Result true and Error 0. Otherwise the id
    /// code is built from the argument's license code, but ShouldActivate queries the shared
    /// Activation property, not the argument. A non-zero Error is logged and returned, never
    /// thrown.
    /// </summary>
    public async Task<BoolResult> CheckActivationAsync(IActivation activation)
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::CheckActivationAsync");

        if (activation == null)
        {
            throw CRSException.Create((int)Errors.CHECKACTIVATIONASYNC_ACTIVATION_NULL_ARGUMENT, new ArgumentNullException(nameof(activation)));
        }
        BoolResult boolResult = null;

        await activation.LoadSubscriptionInfo();
        if (activation.SubscriptionInfo != null)
        {
            string idCode = _identificationCodeService.CreateIdCode(activation.SubscriptionInfo.LicenseCode, FPType.UNKNOWN);
            boolResult = await ShouldActivate(idCode);
        }
        else
        {
            boolResult = new BoolResult
            {
                Error = 0,
                Result = true
            };
        }

        if (boolResult.Error != 0)
        {
            LogErrorCode(nameof(CheckActivationAsync), boolResult.Error);
        }

        return boolResult;
    }

    /// <summary>
    /// Assembles the ActivationInformation sent with activation, renewal, reset and update requests
    /// from the given license data plus current device properties and database version. The id code
    /// is computed only when deviceID is blank; any non-blank deviceID yields an empty IDCode, and
    /// deviceID itself is not stored. A blank database version becomes "Unknown", so
    /// DatabaseVersion is never empty. A null device properties result throws, so the method never
    /// returns null.
    /// </summary>
    public async Task<ActivationInformation> GenerateActivationInformationAsync(string licenseCode, CRSProduct crsProduct, DateTime endDateOfSubscription, CRSBuildType buildType, string deviceID = "")
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::GenerateActivationInformationAsync");
        string idCode = string.IsNullOrWhiteSpace(deviceID) ? _identificationCodeService.CreateIdCode(licenseCode, FPType.UNKNOWN) : string.Empty;
        DeviceProperties deviceProperties = _deviceInfoService.GetDeviceInfo();

        if (deviceProperties == null)
        {
            var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(DeviceProperties));
            throw CRSException.Create((int)Errors.GENERATEACTIVATIONINFORMATIONASYNC_DEVICEPROPERTIES_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
        }

        string databaseVersion = await _dataAccessService.GetCurrentDatabaseVersion();

        return new ActivationInformation
        {
            IDCode = idCode,
            EndDate = endDateOfSubscription,
            LicenseCode = licenseCode,
            Product = crsProduct,
            BuildType = buildType,
            ComputerName = deviceProperties.DeviceName,
            SoftwareVersion = deviceProperties.SoftwareVersion,
            DatabaseVersion = string.IsNullOrWhiteSpace(databaseVersion) ? "Unknown" : databaseVersion,
            Platform = CRSFunctions.XPlatformOSToPlatformOS(deviceProperties.Platform),
            DeviceType = CRSFunctions.XDeviceTypeToDeviceType(deviceProperties.DeviceType),
            ModelName = deviceProperties.Model
        };
    }

    /// <summary>
    /// Performs a first-time online activation of the given object and returns an empty string on
    /// success or a user-facing description when the service rejects the request. It requires
    /// stored extranet info, online services enabled in preferences and a reachable subscription
    /// service; otherwise it throws with the INTERNET_ISSUES code and a three-line no-connection
    /// message. On success RequireActivation is cleared, the versions are stored as
    /// LICENCE_ACTIVATED_ONLINE and any saved removal code file is deleted.
    /// </summary>
    public async Task<string> ActivateOnlineLicenseAsync(IActivation activation, ActivationInformation activationInformation, CRSPreferences preferences)
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::ActivateOnlineLicenseAsync");
        if (activation == null)
        {
            throw CRSException.Create((int)Errors.ACTIVATEONLINELICENSEASYNC_ACTVATION_NULL_ARGUMENT, new ArgumentNullException(nameof(activation)));
        }

        if (activationInformation == null)
        {
            throw CRSException.Create((int)Errors.ACTIVATEONLINELICENSEASYNC_ACTVATIONINFORMATION_NULL_ARGUMENT, new ArgumentNullException(nameof(activationInformation)));
        }

        if (preferences == null)
        {
            throw CRSException.Create((int)Errors.ACTIVATEONLINELICENSEASYNC_PREFERENCES_NULL_ARGUMENT, new ArgumentNullException(nameof(preferences)));
        }

        int error = 0;
        // Source is forced to ONLINE before any check, so the argument stays set to online even
        // when a later check throws.
        activation.Source = Source.ONLINE;
        string errorResponseMessage = string.Empty;

        // Only the presence of stored extranet info is checked here; its contents are not used by
        // this method.
        if (_extranetInfoService.Load() == null)
        {
            var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(CRSExtranetInfo));
            throw CRSException.Create((int)Errors.GENERATEACTIVATIONINFORMATIONASYNC_EXTRANETINFO_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
        }

        // Reachability is awaited before the test below, so the network check runs even when
        // online services are disabled.
        bool isReachable = await _checkFennozoServiceReachabilityBusinessService.ExecuteAsync("Subscription service");

        // Both operands are plain bools already computed, so the non-short-circuit & gives the
        // same result as && here.
        if (preferences.OnlineServicesEnabled & isReachable)
        {
            ALogger.LogInformation($"{nameof(ActivateOnlineLicenseAsync)}:: Subscription service reachable");
            // The wrapper runs Activate for the telemetry record, and the integer it yields is the
            // error code, zero meaning success.
            error = await ActivationTelemetry.TrackActivationAsync(
                _telemetry,
                () => activation.Activate(activationInformation));

            if (error.Equals(0))
            {
                ALogger.LogInformation($"{nameof(ActivateOnlineLicenseAsync)}:: Online activation succesfull");
                RequireActivation = false;

                try
                {
                    SaveExtranetInfo(
                        activationInformation.DatabaseVersion,
                        activationInformation.SoftwareVersion,
                        LicenseStatus.LICENCE_ACTIVATED_ONLINE);

                    DeleteRemovalCode();
                }
                catch (CRSException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw CRSException.Create((int)Errors.ACTIVATEONLINELICENSEASYNC_GENERAL_EXCEPTION, e);
                }
            }
            else
            {
                ALogger.LogError($"Online activating failed, {error}");
                // The "new" action selects the activation wording when the code has no specific
                // message in GetSubscriptionServiceErrorDescription.
                errorResponseMessage = GetSubscriptionServiceErrorDescription(error, "new");
            }
        }
        else
        {
            // NetworkError goes to telemetry only when online services are enabled but the service
            // is unreachable; with online services disabled nothing is reported, yet the same
            // exception is thrown.
            if (preferences.OnlineServicesEnabled)
            {
                _telemetry.ActivationCompleted(ActivationOutcome.NetworkError);
            }

            string message = $"{Resource.NO_INTERNET_CONNECTION}{Environment.NewLine}{Resource.INTERNET_CONNECTION_IS_REQUIRED}{Environment.NewLine}{Resource.ESTABLISH_INTERNET_CONNECTION}";
            throw CRSException.Create((int)Errors.ACTIVATEONLINELICENSEASYNC_INTERNET_ISSUES, message);
        }
        return errorResponseMessage;
    }

    /// <summary>
    /// Renews or activates an offline single-seat license and throws CRSException.Create(error) on
    /// any non-zero result, whereas ActivateOfflineSiteLicenseAsync returns the code instead. Both
    /// subscription info and stored extranet info must exist. On success the status saved becomes
    /// LICENCE_RENEWED_OFFLINE or LICENCE_ACTIVATED_OFFLINE, RequireActivation is cleared and the
    /// removal code file is deleted.
    /// </summary>
    public async Task ActivateOfflineSingleSeatLicenseAsync(IActivation activation, ActivationInformation ai)
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::ActivateOfflineSingleSeatLicenseAsync");
        if (activation == null)
        {
            throw CRSException.Create((int)Errors.ACTIVATESINGLESEATLICENSEASYNC_ACTVATION_NULL_ARGUMENT, new ArgumentNullException(nameof(activation)));
        }

        if (activation.SubscriptionInfo == null)
        {
            throw CRSException.Create((int)Errors.ACTIVATESINGLESEATLICENSEASYNC_ACTVATION_SUBSCRIPTION_NULL_ARGUMENT, new ArgumentNullException(nameof(activation.SubscriptionInfo)));
        }

        if (ai == null)
        {
            throw CRSException.Create((int)Errors.ACTIVATESINGLESEATLICENSEASYNC_ACTVATIONINFORMATION_NULL_ARGUMENT, new ArgumentNullException(nameof(ai)));
        }

        int error = 0;
        LicenseStatus licenseStatus = LicenseStatus.LICENCE_NOT_ACTIVATED;
        var extranetInfo = _extranetInfoService.Load();

        if (extranetInfo == null)
        {
            var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(CRSExtranetInfo));
            throw CRSException.Create((int)Errors.ACTIVATESINGLESEATLICENSEASYNC_EXTRANETINFO_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
        }

        // The starting status is the stored one; it is replaced on success and persisted only on
        // success.
        licenseStatus = extranetInfo.LocalLicenseStatus;
        // The count is bumped before the branch, so both paths send it: a stored RenewalCount of 2
        // goes out as 3.
        ai.RenewalCount = activation.SubscriptionInfo.RenewalCount + 1;

        // Renewal needs a non-blank activation code and an end date later than now. Example: a
        // code present and an end date a week ahead goes to Renew; a blank code, or an end date
        // already passed, goes to Activate.
        if (activation.SubscriptionInfo != null && !string.IsNullOrWhiteSpace(activation.SubscriptionInfo.ActivationCode) && activation.SubscriptionInfo.EndDate > DateTime.Now)
        {
            ALogger.LogInformation($"{nameof(ActivateOfflineSingleSeatLicenseAsync)}:: License information found try renewal");
            error = await ActivationTelemetry.TrackActivationAsync(
                _telemetry,
                () => activation.Renew(ai));

            if (error.Equals(0))
            {
                ALogger.LogInformation($"{nameof(ActivateOfflineSingleSeatLicenseAsync)}:: Offline single seat renewal succesfull");
                licenseStatus = LicenseStatus.LICENCE_RENEWED_OFFLINE;
            }
        }
        else
        {
            ALogger.LogInformation($"{nameof(ActivateOfflineSingleSeatLicenseAsync)}:: No license information found try activation");
            error = await ActivationTelemetry.TrackActivationAsync(
                _telemetry,
                () => activation.Activate(ai));

            if (error.Equals(0))
            {
                ALogger.LogInformation($"{nameof(ActivateOfflineSingleSeatLicenseAsync)}:: Offline single seat activation succesfull");
                licenseStatus = LicenseStatus.LICENCE_ACTIVATED_OFFLINE;
            }
        }

        if (error.Equals(0))
        {
            ALogger.LogInformation($"{nameof(ActivateOfflineSingleSeatLicenseAsync)}:: Completing local license info");
            RequireActivation = false;
            SaveExtranetInfo(ai.DatabaseVersion, ai.SoftwareVersion, licenseStatus);
            DeleteRemovalCode();
        }
        else
        {
            ALogger.LogError($"{nameof(ActivateOfflineSiteLicenseAsync)}:: Error occured during activation. Errorcode: {error}");
            throw CRSException.Create(error);
        }
    }

    /// <summary>
    /// Same flow and preconditions as the single-seat method, but a failed request is only logged
    /// and its non-zero code returned, so callers must check the result; zero means the request
    /// succeeded, RequireActivation was cleared and extranet info saved.
    /// </summary>
    public async Task<int> ActivateOfflineSiteLicenseAsync(IActivation activation, ActivationInformation ai)
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::ActivateOfflineSiteLicenseAsync");
        if (activation == null)
        {
            throw CRSException.Create((int)Errors.ACTIVATEOFFLINESITELICENSEASYNC_ACTVATION_NULL_ARGUMENT, new ArgumentNullException(nameof(activation)));
        }

        if (activation.SubscriptionInfo == null)
        {
            throw CRSException.Create((int)Errors.ACTIVATEOFFLINESITELICENSEASYNC_ACTVATION_SUBSCRIPTION_NULL_ARGUMENT, new ArgumentNullException(nameof(activation.SubscriptionInfo)));
        }

        if (ai == null)
        {
            throw CRSException.Create((int)Errors.ACTIVATEOFFLINESITELICENSEASYNC_ACTVATIONINFORMATION_NULL_ARGUMENT, new ArgumentNullException(nameof(ai)));
        }

        int error = 0;
        LicenseStatus licenseStatus = LicenseStatus.LICENCE_NOT_ACTIVATED;
        var extranetInfo = _extranetInfoService.Load();

        if (extranetInfo == null)
        {
            var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(CRSExtranetInfo));
            throw CRSException.Create((int)Errors.ACTIVATEOFFLINESITELICENSEASYNC_EXTRANETINFO_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
        }
        licenseStatus = extranetInfo.LocalLicenseStatus;
        // As in the single-seat method, a stored RenewalCount of 2 is sent as 3 on whichever path
        // runs.
        ai.RenewalCount = activation.SubscriptionInfo.RenewalCount + 1;

        if (activation.SubscriptionInfo != null && !string.IsNullOrWhiteSpace(activation.SubscriptionInfo.ActivationCode) && activation.SubscriptionInfo.EndDate > DateTime.Now)
        {
            ALogger.LogInformation($"{nameof(ActivateOfflineSiteLicenseAsync)}:: License information found try renewal");
            error = await ActivationTelemetry.TrackActivationAsync(
                _telemetry,
                () => activation.Renew(ai));

            if (error.Equals(0))
            {
                ALogger.LogInformation($"{nameof(ActivateOfflineSiteLicenseAsync)}:: Offline site renewal succesfull");
                licenseStatus = LicenseStatus.LICENCE_RENEWED_OFFLINE;
            }
        }
        else
        {
            ALogger.LogInformation($"{nameof(ActivateOfflineSiteLicenseAsync)}:: No license information found try activation");
            error = await ActivationTelemetry.TrackActivationAsync(
                _telemetry,
                () => activation.Activate(ai));

            if (error.Equals(0))
            {
                ALogger.LogInformation($"{nameof(ActivateOfflineSiteLicenseAsync)}:: Offline site activation succesfull");
                licenseStatus = LicenseStatus.LICENCE_ACTIVATED_OFFLINE;
            }
        }

        if (error.Equals(0))
        {
            ALogger.LogInformation($"{nameof(ActivateOfflineSiteLicenseAsync)}:: Completing local license information");
            RequireActivation = false;
            SaveExtranetInfo(ai.DatabaseVersion, ai.SoftwareVersion, licenseStatus);
            DeleteRemovalCode();
        }
        else
        {
            ALogger.LogError($"{nameof(ActivateOfflineSiteLicenseAsync)}:: Error occured during activation. Errorcode: {error}");
        }
        return error;
    }

    /// <summary>
    /// Moves a license that was activated or renewed offline onto the online service; any other
    /// stored status makes the method end after building the activation information. It first tries
    /// a fresh activation with unknown product and minimum end date, falling back to
    /// UpdateClientInfo when that fails. Only a zero result saves LICENCE_ACTIVATED_ONLINE; if both
    /// requests fail, no exception is raised. Neither request goes through the telemetry wrapper.
    /// </summary>
    public async Task ActivateOfflineLicenceOnlineAsync()
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::ActivateOfflineLicenceOnlineAsync");
        if (Activation == null)
        {
            throw CRSException.Create((int)Errors.ACTIVATEOFFLINELICENCEONLINEASYNC_ACTVATION_NULL_REFERENCE, new ArgumentNullException(nameof(Activation)));
        }

        if (Activation.SubscriptionInfo == null)
        {
            throw CRSException.Create((int)Errors.ACTIVATEOFFLINELICENCEONLINEASYNC_ACTVATION_SUBSCRIPTION_NULL_REFERENCE, new ArgumentNullException(nameof(Activation.SubscriptionInfo)));
        }
        
        var extranetInfo = _extranetInfoService.Load();
        LicenseStatus licenseStatus = extranetInfo.LocalLicenseStatus;
        ActivationInformation? ai = await GenerateActivationInformationAsync(Activation.SubscriptionInfo.LicenseCode, Activation.SubscriptionInfo.Product, Activation.SubscriptionInfo.EndDate, Activation.SubscriptionInfo.BuildType);
        
        if (ai == null)
        {
            var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(ActivationInformation));
            throw CRSException.Create((int)Errors.RENEWONLINEASYNC_ACTVATIONINFORMATION_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
        }

        if (licenseStatus == LicenseStatus.LICENCE_ACTIVATED_OFFLINE || licenseStatus == LicenseStatus.LICENCE_RENEWED_OFFLINE)
        {
            ALogger.LogInformation($"{nameof(ActivateOfflineLicenceOnlineAsync)}:: Current licensestatus is offline");

            // Product and end date are blanked before Activate, the same values RenewOnlineAsync
            // uses when it re-activates an offline site license.
            ai.Product = CRSProduct.CRS_PRODUCTID_UKNOWN;
            ai.EndDate = DateTime.MinValue;
            int error = await Activation.Activate(ai);

            if (error != 0)
            {
                ALogger.LogInformation($"{nameof(ActivateOfflineLicenceOnlineAsync)}:: Activation failed, try update");
                error = await Activation.UpdateClientInfo(ai);
            }

            if (error == 0)
            {
                ALogger.LogInformation($"{nameof(ActivateOfflineLicenceOnlineAsync)}:: License succesfully activated/updated in extranet");
                licenseStatus = LicenseStatus.LICENCE_ACTIVATED_ONLINE;
                SaveExtranetInfo(ai.DatabaseVersion, ai.SoftwareVersion, licenseStatus);
            }
        }
    }

    /// <summary>
    /// Renews the current license online, or re-activates an offline-activated site license, and
    /// returns a user-facing description, empty when there is nothing to report. The whole decision
    /// runs inside one telemetry-tracked lambda that writes the captured error, licenseStatus and
    /// errorResponseMessage locals, which the code after the lambda reads. A zero result saves
    /// versions and status; a non-zero one is only logged, and the description stays empty for
    /// codes IsSubscriptionServiceError rejects.
    /// </summary>
    public async Task<string> RenewOnlineAsync()
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::RenewOnlineAsync");

        if (Activation == null)
        {
            throw CRSException.Create((int)Errors.RENEWONLINEASYNC_ACTVATION_NULL_REFERENCE, new ArgumentNullException(nameof(Activation)));
        }

        if (Activation.SubscriptionInfo == null)
        {
            throw CRSException.Create((int)Errors.RENEWONLINEASYNC_ACTVATION_SUBSCRIPTION_NULL_REFERENCE, new ArgumentNullException(nameof(Activation.SubscriptionInfo)));
        }

        ActivationInformation? ai = null;
        string errorResponseMessage = string.Empty;
        int error = 0;
        var extranetInfo = _extranetInfoService.Load();

        if (extranetInfo == null)
        {
            var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(CRSExtranetInfo));
            throw CRSException.Create((int)Errors.RENEWONLINEASYNC_EXTRANETINFO_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
        }

        LicenseStatus licenseStatus = extranetInfo.LocalLicenseStatus;
        extranetInfo.ExtranetUpdateTimestamp = DateTime.Now;

        // The activation information carries the stored product and end date unless a branch below
        // blanks them.
        ai = await GenerateActivationInformationAsync(Activation.SubscriptionInfo.LicenseCode, Activation.SubscriptionInfo.Product, Activation.SubscriptionInfo.EndDate, Activation.SubscriptionInfo.BuildType);

        if (ai == null)
        {
            var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(ActivationInformation));
            throw CRSException.Create((int)Errors.RENEWONLINEASYNC_ACTVATIONINFORMATION_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
        }

        // Every request made inside the lambda below runs with Source set to ONLINE.
        Activation.Source = Source.ONLINE;

        int trackedError = await ActivationTelemetry.TrackActivationAsync(
            _telemetry,
            async () =>
            {
                int activationError;
                // A SITE license whose stored status is LICENCE_ACTIVATED_OFFLINE is activated
                // again with unknown product and minimum end date; every other site status and
                // every non-site license goes through a plain Renew.
                if (Activation.SubscriptionInfo.LicenseType.Equals(LicenseType.SITE))
                {
                    if (extranetInfo.LocalLicenseStatus.Equals(LicenseStatus.LICENCE_ACTIVATED_OFFLINE))
                    {
                        ALogger.LogInformation($"{nameof(RenewOnlineAsync)}:: Offline activated site license found, try activation");

                        ai.Product = CRSProduct.CRS_PRODUCTID_UKNOWN;
                        ai.EndDate = DateTime.MinValue;
                        activationError = await Activation.Activate(ai);

                        error = activationError;
                        if (error.Equals(0))
                        {
                            ALogger.LogInformation($"{nameof(RenewOnlineAsync)}:: Offline activated site license succesfully activated online");
                            licenseStatus = LicenseStatus.LICENCE_ACTIVATED_ONLINE;
                        }
                    }
                    else
                    {
                        ALogger.LogInformation($"{nameof(RenewOnlineAsync)}:: Regular activation found, try normal renewal");
                        activationError = await Activation.Renew(ai);

                        error = activationError;
                        if (error.Equals(0))
                        {
                            ALogger.LogInformation($"{nameof(RenewOnlineAsync)}:: Online renewal succesfull");
                            licenseStatus = LicenseStatus.LICENCE_RENEWED_ONLINE;
                        }
                    }
                }
                else
                {
                    ALogger.LogInformation($"{nameof(RenewOnlineAsync)}:: Regular activation found, try normal renewal");
                    activationError = await Activation.Renew(ai);

                    error = activationError;
                    if (error.Equals(0))
                    {
                        ALogger.LogInformation($"{nameof(RenewOnlineAsync)}:: Online renewal succesfull");
                        licenseStatus = LicenseStatus.LICENCE_RENEWED_ONLINE;
                    }
                }

                // Recovery is attempted only for codes IsSubscriptionServiceError accepts; other
                // non-zero codes skip it and leave errorResponseMessage empty.
                if (error != 0)
                {
                    ALogger.LogError($"{nameof(RenewOnlineAsync)}:: Online renewal/activation resulted in errorcode: {error}");
                    if (Activation.IsSubscriptionServiceError(error))
                    {
                        ALogger.LogError($"{nameof(RenewOnlineAsync)}:: Error {error} is subscriptionservice error, try to recover");
                        switch (error)
                        {
                            // 1707 and 1708, logged as an already-registered site client, lead to
                            // a Renew with the real product and end date, but only when the stored
                            // status is offline-activated; otherwise nothing changes and the
                            // original code stays.
                            case 1707:
                            case 1708:
                                ALogger.LogInformation($"{nameof(RenewOnlineAsync)}:: Error indicated activation error SITELICENSECLIENT_ALREADY_REGISTERED");
                                if (extranetInfo.LocalLicenseStatus.Equals(LicenseStatus.LICENCE_ACTIVATED_OFFLINE))
                                {
                                    ALogger.LogInformation($"{nameof(RenewOnlineAsync)}:: Error indicated activation error SITELICENSECLIENT_ALREADY_REGISTERED, current license offline. Trying to renew");
                                    // Try to recover online offline activated site license
                                    ai.Product = Activation.SubscriptionInfo.Product;
                                    ai.EndDate = Activation.SubscriptionInfo.EndDate;
                                    activationError = await Activation.Renew(ai);

                                    error = activationError;
                                    if (error.Equals(0))
                                    {
                                        licenseStatus = LicenseStatus.LICENCE_RENEWED_ONLINE;
                                    }
                                    else
                                    {
                                        errorResponseMessage = GetSubscriptionServiceErrorDescription(error, "renewal");
                                    }
                                }
                                break;
                            // 1711, logged as not registered for renewal, retries as a fresh
                            // activation with blanked product and end date, whatever the stored
                            // status.
                            case 1711:
                                ALogger.LogInformation($"{nameof(RenewOnlineAsync)}:: Error indicated renewal error SITELICENSECLIENT_NOT_REGISTERED_RENEWAL, try activation");
                                // Try to recover online offline activated site license
                                ai.Product = CRSProduct.CRS_PRODUCTID_UKNOWN;
                                ai.EndDate = DateTime.MinValue;
                                activationError = await Activation.Activate(ai);

                                error = activationError;
                                if (error.Equals(0))
                                {
                                    licenseStatus = LicenseStatus.LICENCE_ACTIVATED_ONLINE;
                                }
                                else
                                {
                                    errorResponseMessage = GetSubscriptionServiceErrorDescription(error, "new");
                                }
                                break;
                            default:
                                break;
                        }

                        // Runs after any recovery attempt, so a code that is still a service error
                        // ends with the description built for "renewal", replacing any description
                        // set inside the switch.
                        if (error != 0 && Activation.IsSubscriptionServiceError(error))
                        {
                            ALogger.LogError($"{nameof(RenewOnlineAsync)}:: Failed to recover from subscription service error. (new) errorcode: {error}");
                            errorResponseMessage = GetSubscriptionServiceErrorDescription(error, "renewal");
                        }
                    }
                }
                else
                {
                    // Every zero result reaching this point ends as LICENCE_RENEWED_ONLINE,
                    // including the offline site path that set LICENCE_ACTIVATED_ONLINE above,
                    // because this assignment runs after it.
                    licenseStatus = LicenseStatus.LICENCE_RENEWED_ONLINE;
                }

                return error;
            });

        error = trackedError;
        if (error != 0)
        {
            LogErrorCode(nameof(RenewOnlineAsync), error);
        }
        else
        {
            ALogger.LogInformation($"{nameof(RenewOnlineAsync)}:: License succesfully renewed");
            SaveExtranetInfo(ai.DatabaseVersion, ai.SoftwareVersion, licenseStatus);
        }

        return errorResponseMessage;
    }

    /// <summary>
    /// Best-effort renewal: loads subscription info when it is missing, asks
    /// ShouldTryAutoOnlineRenewal and calls RenewOnlineAsync, logging every failure instead of
    /// throwing it. Activation must already be set, since it is dereferenced directly.
    /// </summary>
    public async Task TryAutoRenewOnlineAsync()
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::TryAutoRenewOnlineAsync");
        if (Activation.SubscriptionInfo == null)
        {
            // A failed load ends the attempt after logging; loaded info is kept on Activation for
            // the checks below.
            var error = await Activation.LoadSubscriptionInfo();
            if (error != 0)
            {
                ALogger.LogError($"{nameof(TryAutoRenewOnlineAsync)}: {nameof(Activation.LoadSubscriptionInfo)} returned errorcode: {error}. Skipping auto-renewal");
                return;
            }
        }

        if (await ShouldTryAutoOnlineRenewal(Activation.SubscriptionInfo))
        {
            ALogger.LogInformation($"{nameof(TryAutoRenewOnlineAsync)}:: Conditions met for auto renewal");
            try
            {
                string errorDescription = await RenewOnlineAsync();
                if (!string.IsNullOrWhiteSpace(errorDescription))
                {
                    // Descriptions join their parts with Environment.NewLine, so only the text
                    // before the first line break is logged.
                    var firstLine = errorDescription.Split(Environment.NewLine, StringSplitOptions.None).First();
                    ALogger.LogError($"{nameof(TryAutoRenewOnlineAsync)}: {nameof(RenewOnlineAsync)} returned error: {firstLine}");
                    return;
                }
                ALogger.LogInformation($"{nameof(TryAutoRenewOnlineAsync)}:: Auto renewal succesfull");
            }
            catch (CRSException e)
            {
                ALogger.LogError($"{nameof(TryAutoRenewOnlineAsync)}: CRSException thrown by {nameof(RenewOnlineAsync)}, errorcode: {e.ErrorCode}{Environment.NewLine}{e.Message}{Environment.NewLine}{e.StackTrace}");
            }
            catch (Exception e)
            {
                ALogger.LogError($"{nameof(TryAutoRenewOnlineAsync)}: Exception thrown by {nameof(RenewOnlineAsync)}: {e.Message}{Environment.NewLine}{e.StackTrace}");
            }
        }
    }

    /// <summary>
    /// Reloads the info, then requires three things in order: validity GRACE or EXPIRED, or fewer
    /// than 40 days left; a reachable subscription service; and InFullMode. Example: 39 days left
    /// with a valid license qualifies, 40 does not. The reachability call runs only when the first
    /// condition holds, so licenses with time to spare trigger no network check.
    /// </summary>
    private async Task<bool> ShouldTryAutoOnlineRenewal(SubscriptionInfo info)
    {
        await info.Load();
        var retValue = info.LicenseValidity == LicenseValidity.GRACE ||
                info.LicenseValidity == LicenseValidity.EXPIRED ||
                info.DaysLeft < 40;

        if (retValue)
        {
            retValue = await Activation.IsSubscriptionServiceReachable();
        }

        return retValue && info.InFullMode();
    }

    /// <summary>
    /// Pushes current software and database versions to the extranet client record when they differ
    /// from the stored ones, the service is reachable and ActiveExtranetStatus agrees. A successful
    /// update saves the new versions with the unchanged stored license status. On 1712 the client
    /// record is created instead, its result unchecked, and the stored versions stay old, so the
    /// next call compares and tries again.
    /// </summary>
    public async Task UpdateClientInfoExtranet()
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::UpdateClientInfoExtranet");

        if (Activation == null)
        {
            throw CRSException.Create((int)Errors.UPDATECLIENTINFOEXTRANET_ACTVATION_NULL_REFERENCE, new NullReferenceException(nameof(Activation)));
        }

        if (Activation.SubscriptionInfo == null)
        {
            throw CRSException.Create((int)Errors.UPDATECLIENTINFOEXTRANET_ACTVATION_SUBSCRIPTION_NULL_REFERENCE, new ArgumentNullException(nameof(Activation.SubscriptionInfo)));
        }

        var extranetInfo = _extranetInfoService.Load();

        ActivationInformation? ai = await GenerateActivationInformationAsync(Activation.SubscriptionInfo.LicenseCode, Activation.SubscriptionInfo.Product, Activation.SubscriptionInfo.EndDate, Activation.SubscriptionInfo.BuildType);

        // Both the comparison and the reachability check run before either is used, so the network
        // check happens even when no update is needed.
        bool updateCLientInfoNeeded = ShouldUpdateExtranet(extranetInfo, ai);
        bool isReachable = await _checkFennozoServiceReachabilityBusinessService.ExecuteAsync("Subscription service");
        ALogger.LogInformation($"{nameof(UpdateClientInfoExtranet)}:: {nameof(updateCLientInfoNeeded)}: {updateCLientInfoNeeded}, subscriptionservice reachable: {isReachable}");
        
        if (isReachable && updateCLientInfoNeeded)
        {
            // ActiveExtranetStatus is consulted only after the version and reachability checks
            // pass, and a false answer ends the method without saving.
            if (await Activation.ActiveExtranetStatus(ai))
            {
                ALogger.LogInformation($"{nameof(UpdateClientInfoExtranet)}:: Active extranet status");
                var result = await Activation.UpdateClientInfo(ai);

                if (result.Equals(0))
                {
                    SaveExtranetInfo(ai.DatabaseVersion, ai.SoftwareVersion, extranetInfo.LocalLicenseStatus);
                }
                else
                {
                    LogErrorCode($"{nameof(Activation)}.{nameof(Activation.UpdateClientInfo)} result in {result}", result);
                    if (1712 == result)
                    {
                        await Activation.CreateClientInfo(ai);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when either version differs from the last saved one, using ordinal, case-sensitive
    /// string equality. After ResetLicenseAsync stores empty versions this is always true, because
    /// DatabaseVersion from GenerateActivationInformationAsync is never empty.
    /// </summary>
    private bool ShouldUpdateExtranet(CRSExtranetInfo extranetInfo, ActivationInformation ai)
    {
        return !ai.SoftwareVersion.Equals(extranetInfo.ExtranetSoftwareVersion) || !ai.DatabaseVersion.Equals(extranetInfo.ExtranetDatabaseVersion);
    }

    /// <summary>
    /// Builds a new CRSExtranetInfo from just these three values and hands it to the service;
    /// successful activation, renewal and update paths end here, and ResetLicenseAsync always does.
    /// </summary>
    private void SaveExtranetInfo(string extranetDatabaseVersion, string extranetSoftwareVersion, LicenseStatus licenseStatus)
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::SaveExtranetInfo");
        CRSExtranetInfo crsExtranetInfo = new CRSExtranetInfo(extranetDatabaseVersion, extranetSoftwareVersion, licenseStatus);
        _extranetInfoService.Save(crsExtranetInfo);
    }

    /// <summary>
    /// Resets the current license online, offline or both, and returns a message for the user,
    /// empty when nothing needs showing. Subscription info is reloaded first and a load error
    /// throws. Extranet info is saved at the end with empty versions and the resulting status,
    /// whether or not a reset request succeeded.
    /// </summary>
    public async Task<string> ResetLicenseAsync(Source source, bool tryOfflineResetOnOnlineFailure = true)
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::ResetLicenseAsync");
        if (Activation == null)
        {
            throw CRSException.Create((int)Errors.RESETLICENSEASYNC_ACTVATION_NULL_REFERENCE, new NullReferenceException(nameof(Activation)));
        }

        int error = 0;
        StringBuilder resultMessage = new StringBuilder();
        LicenseStatus licenseStatus = LicenseStatus.LICENCE_NOT_ACTIVATED;

        // Load errors abort before any reset request, with the original code included in the inner
        // exception message.
        error = await Activation.LoadSubscriptionInfo();
        if (error != 0)
        {
            throw CRSException.Create((int)Errors.RESETLICENSEASYNC_LOADSUBSCRIPTIONINFO_ERROR_CODE, new Exception($"Reset license {nameof(Activation.LoadSubscriptionInfo)} failed at {nameof(ResetLicenseAsync)}. Errorcode={error}"));
        }

        var ai = await GenerateActivationInformationAsync(Activation.SubscriptionInfo.LicenseCode, Activation.SubscriptionInfo.Product, Activation.SubscriptionInfo.EndDate, Activation.SubscriptionInfo.BuildType);

        if (Activation.SubscriptionInfo == null)
        {
            throw CRSException.Create((int)Errors.RESETLICENSEASYNC_ACTVATION_SUBSCRIPTION_NULL_REFERENCE, new NullReferenceException(nameof(Activation.SubscriptionInfo)));
        }

        if (ai == null)
        {
            var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(ActivationInformation));
            throw CRSException.Create((int)Errors.RESETLICENSEASYNC_ACTVATIONINFORMATION_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
        }

        bool isUnknownDeviceError = false;
        if (source.Equals(Source.ONLINE))
        {
            ALogger.LogInformation($"{nameof(ResetLicenseAsync)}:: Trying online license reset");
            Activation.Source = Source.ONLINE;
            error = await Activation.Reset(ai);
            if (error != 0) 
            {
                ALogger.LogError($"{nameof(ResetLicenseAsync)}:: Online license reset failed. Errorcode: {error}");
                if (Activation.IsSubscriptionServiceError(error))
                {
                    ALogger.LogInformation($"{nameof(ResetLicenseAsync)}:: Errorcode {error} suggest subscription service error");
                    // 1710, which the later log describes as a device unknown to the server, is
                    // remembered so the end of the method resets locally and drops any message.
                    isUnknownDeviceError = error == 1710;
                    var validationResultMessage = GetSubscriptionServiceErrorDescription(error, "reset");
                    // An empty description, as returned for
                    // SITELICENSECLIENT_NOT_REGISTERED_RESET, falls back to the generic reset
                    // error text.
                    if (!string.IsNullOrWhiteSpace(validationResultMessage))
                    {
                        resultMessage.Append(validationResultMessage);
                    }
                    else
                    {
                        resultMessage.Append(string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_RESET_ERROR, error, Environment.NewLine, Resource.CONTACT_SOLMEVEL_FOR_SUPPORT));
                    }
                }
                else
                {
                    ALogger.LogInformation($"{nameof(ResetLicenseAsync)}:: Errorcode {error} suggest no subscription service error");
                    resultMessage.Append(string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_RESET_ERROR, error, Environment.NewLine, Resource.CONTACT_SOLMEVEL_FOR_SUPPORT));
                }
            }
            else
            {
                ALogger.LogInformation($"{nameof(ResetLicenseAsync)}:: License succesfully reset");
                licenseStatus = LicenseStatus.LICENCE_NOT_ACTIVATED;
            }
        }

        // && binds tighter than ||, so this reads (online failed and fallback allowed) or offline
        // requested. Example: ONLINE source, an online error and tryOfflineResetOnOnlineFailure
        // true runs the offline reset too; with it false only the online message is returned. A
        // successful online reset leaves error 0 and skips this block.
        if (error != 0 && tryOfflineResetOnOnlineFailure || source.Equals(Source.OFFLINE))
        {
            ALogger.LogInformation($"{nameof(ResetLicenseAsync)}:: Trying offline reset");
            Activation.Source = Source.OFFLINE;
            // The status is set before the request, and the messages below depend on
            // SubscriptionInfo rather than on the code this Reset returns.
            licenseStatus = LicenseStatus.LICENSE_RESET_OFFLINE;
            error = await Activation.Reset(ai);
            if (Activation.SubscriptionInfo != null)
            {
                ALogger.LogInformation($"{nameof(ResetLicenseAsync)}:: License succesfully reset offline");
                // If device was single seat save removal code
                // If device was site license, show computername
                if (!string.IsNullOrWhiteSpace(Activation.SubscriptionInfo.RemovalCode) && Activation.SubscriptionInfo.LicenseType == LicenseType.SINGLESEAT)
                {
                    ALogger.LogInformation($"{nameof(ResetLicenseAsync)}:: Reset license was single seat, saving removal code");
                    resultMessage.Append(Resource.ACTIVATION_WRITE_DOWN_REMOVALCODE);
                    // The code is written to removalcode.txt in addition to the message asking the
                    // user to write it down.
                    SaveRemovalCode(Activation.SubscriptionInfo.RemovalCode);
                }
                else if (Activation.SubscriptionInfo.LicenseType == LicenseType.SITE)
                {
                    ALogger.LogInformation($"{nameof(ResetLicenseAsync)}:: Reset license was site, displaying computer name");
                    var deviceProperties = _deviceInfoService.GetDeviceInfo();
                    resultMessage.Append(Resource.ACTIVATION_CRS_SITE_COMPUTERNAME);
                }
            }
        }

        var extranetInfo = _extranetInfoService.Load();

        if (extranetInfo == null)
        {
            var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(CRSExtranetInfo));
            throw CRSException.Create((int)Errors.RESETLICENSEASYNC_EXTRANETINFO_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
        }

        // Overrides whatever the offline block set: the status becomes LICENCE_NOT_ACTIVATED and
        // the message builder is replaced, so an empty string is returned.
        if (isUnknownDeviceError)
        {
            ALogger.LogInformation($"{nameof(ResetLicenseAsync)}:: Subscription service error {error} suggested that device is unkown to server, reset locally");
            licenseStatus = LicenseStatus.LICENCE_NOT_ACTIVATED;
            resultMessage = new StringBuilder();
        }

        // Saved even when both reset requests failed, with LICENCE_NOT_ACTIVATED or
        // LICENSE_RESET_OFFLINE as decided above.
        SaveExtranetInfo(string.Empty, string.Empty, licenseStatus);
        return resultMessage.ToString();
    }

    #endregion

    /// <summary>
    /// Writes the removal code to removalcode.txt under the device root path with dashes removed,
    /// so "ABCD-1234" is stored as "ABCD1234". A blank code is logged but not written, leaving any
    /// existing file as it was.
    /// </summary>
    private void SaveRemovalCode(string removalCode)
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::SaveRemovalCode");
        ALogger.LogInformation($"{nameof(SaveRemovalCode)}:: Saving removalcode: {removalCode}");
        string removalCodePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, "removalcode.txt");
        if (!string.IsNullOrWhiteSpace(removalCode))
        {
            _fileSystemService.WriteStringToFile(removalCodePath, removalCode.Replace("-", string.Empty));
        }
    }

    /// <summary>
    /// Removes the file SaveRemovalCode writes and does nothing when it is absent; it runs after
    /// each successful online or offline activation, so a code saved by an earlier offline reset is
    /// gone once the device is active again.
    /// </summary>
    private void DeleteRemovalCode()
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::DeleteRemovalCode");
        string removalCodePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, "removalcode.txt");
        if (_fileSystemService.FileExists(removalCodePath))
        {
            _fileSystemService.DeleteFile(removalCodePath);
        }
    }

    /// <summary>
    /// Asks the shared Activation whether activation is needed for the id code and returns its
    /// BoolResult unchanged. When the result carries an error with ErrorAction SHUTDOWN, a warning
    /// dialog about license file access is queued on the UI dispatcher with BeginInvoke, which
    /// returns at once, so this method does not wait for the dialog and the caller still receives
    /// the error in the result.
    /// </summary>
    private async Task<BoolResult> ShouldActivate(string idCode)
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::ShouldActivate");

        BoolResult result = await Activation.ShouldActivate(idCode) as BoolResult;

        ALogger.LogInformation($"{nameof(ShouldActivate)}:: {nameof(Activation.ShouldActivate)} result: {nameof(result.Result)}: {result.Result}, {nameof(result.Error)}: {result.Error}, {nameof(result.ErrorAction)}: {result.ErrorAction}");

        if (result.Error != 0 && result.ErrorAction == ErrorActions.SHUTDOWN)
        {
            CRSException crsException = new CRSException(result.Error, Resource.LICENSE_FILE_NO_ACCESS + Environment.NewLine + Resource.RESTART_CRS)
            {
                AdditionalInformation = Resource.CONTACT_SOLMEVEL_IF_PERSISTS
            };

            ALogger.LogError($"{nameof(ShouldActivate)}:: {nameof(Activation.ShouldActivate)} result: {result.Error}  {crsException.Description}");

            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING, crsException.Description, true, false, true, false);
            });
        }

        return result;
    }

    #region Activation subscription service reset related
    /// <summary>
    /// Maps a subscription service code to a formatted resource message, always passing the code, a
    /// line break and the support contact info as format arguments 0 to 2. Codes with a specific
    /// message get it whatever requestAction is; only unmatched codes use requestAction, where
    /// "new", "renewal" and "reset" select activation, renewal and reset wording and any other
    /// string yields an empty result.
    /// </summary>
    private string GetSubscriptionServiceErrorDescription(int? error, string requestAction)
    {
        // A zero code returns an empty string unless zero is a defined SubscriptionServiceErrors
        // value, in which case the switch handles it.
        if (!error.HasValue || error.Value == 0)
        {
            if (!Enum.IsDefined(typeof(SubscriptionServiceErrors), error))
            {
                return string.Empty;
            }
        }

        switch (error!.Value)
        {
            case (int)SubscriptionServiceErrors.RENEWAL_PROHIBITED:
                return string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_ONLINE_PROHIBITED, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
            case (int)SubscriptionServiceErrors.LICENSECODE_IN_USE:
            case (int)SubscriptionServiceErrors.LICENSECODE_IN_USE2:
            case (int)SubscriptionServiceErrors.LICENSECODE_IN_USE3:
                return string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_LICENSECODE_ALREADY_IN_USE, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
            case (int)SubscriptionServiceErrors.LICENSECODE_EXPIRED:
                return string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_LICENSECODE_EXPIRED, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
            case (int)SubscriptionServiceErrors.UNKNOWN_LICENSECODE:
                return string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_LICENSECODE_UNKNOWN, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
            case (int)SubscriptionServiceErrors.SITELICENSECLIENT_ALREADY_REGISTERED_NO_MAX_LIMIT:
                return string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_SITECLIENT_ALREADY_REGISTERED, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
            case (int)SubscriptionServiceErrors.SITELICENSECLIENT_NOT_REGISTERED_MAX_LIMIT_REACHED:
            case (int)SubscriptionServiceErrors.SITELICENSECLIENT_ALREADY_REGISTERED_MAX_LIMIT_REACHED:
                return string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_MAX_SITECLIENTS_REACHED, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
            // The empty result makes ResetLicenseAsync use its generic reset message for this
            // code.
            case (int)SubscriptionServiceErrors.SITELICENSECLIENT_NOT_REGISTERED_RESET:
            {
                return string.Empty;
            }
            case (int)SubscriptionServiceErrors.SITELICENSECLIENT_NOT_REGISTERED_RENEWAL:
            case (int)SubscriptionServiceErrors.SITELICENSECLIENT_NOT_REGISTERED_UPDATE:
                return string.Format(Resource.MESSSAGE_SUBSCRIPTION_SERVICE_SITECLIENT_NOT_REGISTERED, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
            case (int)SubscriptionServiceErrors.NEWSUBSCRIPTION_INVALID_SOFTWARE_VERSION:
            case (int)SubscriptionServiceErrors.RENEWSUBSCRIPTION_INVALID_SOFTWARE_VERSION:
            {
                return string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_CRS_VERSION_TOO_OLD, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
            }
            default:
            {
                if (requestAction.Equals("new"))
                {
                    return string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_ACTIVATION_ERROR, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
                }
                else if (requestAction.Equals("renewal"))
                {
                    return string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_RENEWAL_ERROR, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
                }
                else if (requestAction.Equals("reset"))
                {
                    return string.Format(Resource.MESSAGE_SUBSCRIPTION_SERVICE_RESET_ERROR, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
    #endregion

    #region For Fennozo internal use ONLY
    /// <summary>
    /// Static and independent of the injected services: it reads a fixed Log folder under
    /// CommonApplicationData directly. It returns true when no archive file has a last-write date
    /// other than day, including when the archive folder is missing, empty or unreadable, or when
    /// the current log file was created on day. Example: one archive file written on an earlier day
    /// and a log file created on an earlier day give false.
    /// </summary>
    public static bool IsFirstStartupDay(DateTime day)
    {
        string logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fennozo Rescue Solutions", "Crash Recovery System", "Log");
        string logArchiveFolder = Path.Combine(logFolder, "Archive");
        bool atLeastOneArchiveFileUpdatedOnStartupDay;
        try
        {
            if(Directory.Exists(logArchiveFolder))
            {
                var dirInfo = new DirectoryInfo(logArchiveFolder);
                // Any() is true as soon as one archive file's last-write date differs from day; an
                // empty folder gives false.
                atLeastOneArchiveFileUpdatedOnStartupDay = dirInfo.GetFiles()?.Any(x => x.LastWriteTime.Date != day.Date) ?? false;
            }
            else
            {
                atLeastOneArchiveFileUpdatedOnStartupDay = false;
            }
        }
        catch
        {
            atLeastOneArchiveFileUpdatedOnStartupDay = false;
        }

        bool logFileIsCreatedToday;
        string logFilePath = Path.Combine(logFolder, "CRS.Windows.log");
        try
        {
            if (File.Exists(logFilePath))
            {
                var fileInfo = new FileInfo(logFilePath);
                // Only calendar dates are compared, so any creation time on the same local day
                // counts.
                logFileIsCreatedToday = fileInfo.CreationTime.Date == day.Date;
            }
            else
            {
                logFileIsCreatedToday = false;
            }
        }
        catch
        {
            logFileIsCreatedToday = false;
        }

        // Each check falls back to false on any exception, which pushes the archive side toward
        // true and the log file side toward false.
        return !atLeastOneArchiveFileUpdatedOnStartupDay || logFileIsCreatedToday;
    }


    /// <summary>
    /// Builds fresh activation information for the current subscription and forwards it to
    /// Activation.UpdatedHasPreConfigAsync, returning its answer unchanged; its two null checks
    /// reuse the UPDATECLIENTINFOEXTRANET codes.
    /// </summary>
    public async Task<bool> UpdatedHasPreConfigAsync()
    {
        ALogger.LogTrace("Executing ActivationHelperFunctions::UpdatedHasPreConfigAsync");
        if (Activation == null)
        {
            throw CRSException.Create((int)Errors.UPDATECLIENTINFOEXTRANET_ACTVATION_NULL_REFERENCE, new NullReferenceException(nameof(Activation)));
        }

        if (Activation.SubscriptionInfo == null)
        {
            throw CRSException.Create((int)Errors.UPDATECLIENTINFOEXTRANET_ACTVATION_SUBSCRIPTION_NULL_REFERENCE, new ArgumentNullException(nameof(Activation.SubscriptionInfo)));
        }

        ActivationInformation? ai = await GenerateActivationInformationAsync(Activation.SubscriptionInfo.LicenseCode, Activation.SubscriptionInfo.Product, Activation.SubscriptionInfo.EndDate, Activation.SubscriptionInfo.BuildType);

        return await Activation.UpdatedHasPreConfigAsync(ai);
    }

    /// <summary>
    /// Reloads subscription info on the shared Activation and returns its LicenseValidity; the load
    /// result code is not inspected, so the value reflects whatever SubscriptionInfo holds
    /// afterwards.
    /// </summary>
    public async Task<LicenseValidity> GetLicenseValidity()
    {
        await Activation.LoadSubscriptionInfo();
        LicenseValidity licenseValidity = Activation.SubscriptionInfo.LicenseValidity;

        return licenseValidity;
    }
    #endregion
}
