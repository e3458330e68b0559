/*
 * Defines the shared base for a chain of update-check handlers. The constructor takes the logger
 * and services, rejects any null one, and stores them. Subclasses implement HandleAsync and may
 * forward to the Successor set through SetSuccessor. ConfigResult, AvailableUpdateResult and
 * ConfigFilter are settable properties, so the code that holds a handler can read and write them.
 * The two protected helpers follow the same steps: load preferences, build an offline activation
 * object backed by XML, load subscription info, and throw a CRSException when the load returns a
 * nonzero code.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRSSubscription;
using com.fennozo.UpdateBusinessEntities;
using CRS.Fennozo.Resources.Windows;
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Services;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;

public abstract class CheckAvailableUpdateHandler : ICheckAvailableUpdateHandler
{
    public ILogger ALogger { get; set; }
    public IFileSystemService FileSystemService { get; set; }
    public ICRSPreferenceService CRSPreferenceService { get; private set; }
    public IActivationHelperFunctions ActivationHelperFunctions { get; private set; }
    public IDeviceHelperFunctions DeviceHelperFunctions { get; private set; }
    public IDeviceInfo DeviceInfoService { get; private set; }
   
    public IDataInfoHelperFunctions DataInfoHelperFunctions { get; private set; }
    /// <summary>
    /// Next handler in the chain. It stays null until SetSuccessor is called, so subclasses must
    /// check it for null before forwarding.
    /// </summary>
    public ICheckAvailableUpdateHandler Successor { get; set; }
    public IHttpClientFactory HttpClientFactory { get;  }

    public ILocalDataAccessService DataAccessService { get; }
    /// <summary>
    /// Marked default! so nullable analysis stays quiet. The property really is null until
    /// something assigns it, and reading it earlier gives null.
    /// </summary>
    public ConfigResultViewModel ConfigResult { get; set; } = default!;

    public AvailableUpdateViewModel AvailableUpdateResult { get; set; } = default!;
    public ConfigFilter ConfigFilter { get; set; } = default!;
    /// <summary>
    /// Codes count up from 35101, so the members are 35101, 35102 and 35103. Putting a new member
    /// before the last one would shift the codes of those after it.
    /// </summary>
    private enum Errors
    {
        GETSUBSCRIPTIONINFO_SUBSCRIPTIONINFO_IS_NULL = 35101,
        GETSUBSCRIPTIONINFO_LOADSUBSCRIPTIONINFO_ERROR,
        INFULLMODEASYNC_LOADSUBSCRIPTIONINFO_ERROR
    }

    /// <summary>
    /// Each dependency is checked here, so the members below can use these services without null
    /// checks. The logger is typed to this class but stored as a plain ILogger.
    /// </summary>
    public CheckAvailableUpdateHandler(
        ILogger<CheckAvailableUpdateHandler> logger,
        ICRSPreferenceService preferenceService,
        IActivationHelperFunctions activationFunctions,
        IDeviceHelperFunctions deviceHelperFunctions,
        IDeviceInfo deviceInfoService,
        IHttpClientFactory httpClientFactory,
        IDataInfoHelperFunctions dataInfoHelperFunctions,
        IFileSystemService fileSystemService,
        ILocalDataAccessService dataAccessService)
    {
        ALogger = logger ?? throw new ArgumentNullException(nameof(logger));
        CRSPreferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
        ActivationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
        DeviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
        DeviceInfoService = deviceInfoService ?? throw new ArgumentNullException(nameof(deviceInfoService));
        HttpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        DataInfoHelperFunctions = dataInfoHelperFunctions ?? throw new ArgumentNullException(nameof(dataInfoHelperFunctions));
        FileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
        DataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
    }

    /// <summary>
    /// Replaces any earlier successor, so the chain is built by calling this once per link, in
    /// order.
    /// </summary>
    public virtual void SetSuccessor(ICheckAvailableUpdateHandler checkAvailableDataHandler) => Successor = checkAvailableDataHandler;

    /// <summary>
    /// newestSoftwareVersion is optional, so subclasses must cope with null when no version is
    /// passed.
    /// </summary>
    public abstract Task<ICheckDatabaseUpdateResultModel> HandleAsync(CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport, string? newestSoftwareVersion = null);

    /// <summary>
    /// Returns true or false from the loaded subscription, or null when the subscription info is
    /// missing after a successful load. Callers must handle all three values.
    /// </summary>
    protected virtual async Task<bool?> InFullModeAsync()
    {
        ALogger.LogInformation("InFullModeAsync :: Check if CRS is running in full-mode");

        int res = 0;
        CRSPreferences? preferences = CRSPreferenceService.Load();
        IActivation? currentActivation = ActivationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.OFFLINE, preferences);
        ALogger.LogInformation("InFullModeAsync :: Start LoadSubscriptionInfo");
        
        // A nonzero result means the load failed. That code is put into the exception message
        // instead of being returned.
        res = await currentActivation.LoadSubscriptionInfo();
        if (res != 0)
        {
            throw CRSException.Create((int)(Errors.INFULLMODEASYNC_LOADSUBSCRIPTIONINFO_ERROR),
                new InvalidOperationException(string.Format(ExceptionStrings.INVALID_OPERATION_FAILED_TO_LOAD_SUBSCRIPTIONINFO, res)));
        }

        // A missing subscription is logged as not in full mode, yet the method still returns null
        // for it, not false.
        if (currentActivation.SubscriptionInfo?.InFullMode() ?? false)
        {
            ALogger.LogInformation("InFullModeAsync :: CRS running in full-mode");
        }
        else
        {
            ALogger.LogInformation("InFullModeAsync :: CRS not running in full-mode");
        }

        return currentActivation.SubscriptionInfo?.InFullMode();
    }
    
    /// <summary>
    /// Runs the same load as InFullModeAsync but hands back the whole SubscriptionInfo. It returns
    /// whatever the activation object holds, with no null check.
    /// </summary>
    protected virtual async Task<SubscriptionInfo> GetSubscriptionInfo()
    {
        ALogger.LogTrace($"Executing {nameof(CheckAvailableUpdateHandler)}::{nameof(GetSubscriptionInfo)}");
        ALogger.LogInformation($"Get subscription info");

        int res = 0;
        CRSPreferences? preferences = CRSPreferenceService.Load();
        SubscriptionInfo? subscriptionInfo = null;
        IActivation? currentActivation = ActivationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.OFFLINE, preferences);
        
        res = await currentActivation.LoadSubscriptionInfo();
        if (res != 0)
        {
            ALogger.LogError("Failed to retrieve subscription info");
            // Logs before throwing, so the failure shows in the log even if the caller swallows
            // the exception. Its code is 35102.
            throw CRSException.Create((int)(Errors.GETSUBSCRIPTIONINFO_LOADSUBSCRIPTIONINFO_ERROR),
                new InvalidOperationException(string.Format(ExceptionStrings.INVALID_OPERATION_FAILED_TO_LOAD_SUBSCRIPTIONINFO, res)));
        }
        subscriptionInfo = currentActivation.SubscriptionInfo;
        ALogger.LogInformation("Successfully retrieved subscription info");
        return subscriptionInfo;
    }

}
