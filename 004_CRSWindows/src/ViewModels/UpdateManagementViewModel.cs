/*
 * Backs the WPF update management screen: on load it checks the licence and data files, fills the
 * list of database versions, loads the vehicle update list for the chosen version and, in
 * scheduled update mode, shows installed versus newest software and database versions plus the
 * last check time. Rx subscriptions on the background scheduler's IsRunning stream refresh that
 * status when a background run stops; LoadingAsync creates them in a fresh CompositeDisposable and
 * UnLoading disposes it, so the two are meant to be called in pairs. Picking an updated model
 * opens a picker dialog, loads the vehicle into the shared CRSVehicle and asks the mediator to
 * show its graphics, while the check-for-updates command navigates to the download screen when
 * manual mode or admin rights allow it. Before either navigation the current database version is
 * stored, and the next load compares it to decide whether to reset the selected version. Errors
 * are reported as CRSException codes from the nested Errors enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Extension.BackgroundManagement;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Models.Updates;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.BusinessServices;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRS.Windows.Services.Update.Software;
using com.fennozo.CRS.Windows.Services.Schedulers;
using com.fennozo.CRS.Windows.Services.UpdateManagement;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.CRSSubscription;
using MvvmLight = GalaSoft.MvvmLight;

namespace com.fennozo.CRS.Windows.ViewModels;

/// <summary>
/// Holds the state bound by the update management view; each property setter goes through
/// ViewModelBase.Set, which raises PropertyChanged only when the value actually changes.
/// </summary>
public class UpdateManagementViewModel : MvvmLight.ViewModelBase
{
    private readonly ILogger _logger;
    private readonly IProcessDatabaseVersionHistoryListBusinessService _processDatabaseVersionHistoryListBusinessService;
    private readonly ICRSPreferenceService _preferenceService;
    private readonly IProcessVehicleUpdateListBusinessService _processVehicleUpdateListBusinessService;

    // Services
    private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
    private readonly IDataInfoHelperFunctions _checkDataInfoHelperFunctions;
    private readonly ICRSExtranetInfoService _extranetInfoService;
    private readonly ICRSSchedulerInfoService _schedulerInfoService;
    private readonly IActivationHelperFunctions _activationHelperFunctions;
    private readonly IBackgroundDataSchedulerBusinessService _backgroundDataService;
    private readonly IDeviceHelperFunctions _deviceHelperFunctions;
    private readonly ICRSMediatorService _crsMediatorService;
    private readonly IDeviceInfo _deviceInfoService;
    private readonly INotificationDialogService _notificationDialogService;
    private readonly ICheckDownloadDataBusinessService _checkDownloadDataBusinessService;
    private readonly IDataAccessServiceRouter _dataAccessService;
    private readonly IAvailableSoftwareUpdateService _availableSoftwareUpdateService;

    /// <summary>
    /// Database version read from the data access service in LoadingAsync and shown as
    /// DatabaseVersion; SetDatabaseVersionPropertiesAsync may overwrite it on its fallback path.
    /// </summary>
    private string _currentDatabaseVersion = string.Empty;
    /// <summary>
    /// Copy of _currentDatabaseVersion taken just before leaving this view for the download or
    /// vehicle graphics screen; LoadingAsync compares the two on return. Both start empty.
    /// </summary>
    private string _previousDatabaseVersion = string.Empty;
    /// <summary>
    /// Newest software release known to this view, filled by SetSoftwareVersionPropertiesAsync and
    /// passed to the download-data check, so the software step has to run first.
    /// </summary>
    private string _newestAvailableSoftwareVersion = string.Empty;

    /// <summary>
    /// Rec-id of the vehicle chosen for preview; reset to null at the start of ShowPreviewAsync and
    /// after a datasheet has been loaded.
    /// </summary>
    private uint? _previewRecId;
    private IEnumerable<string>? _databaseVersions;
    private IEnumerable<string>? _showPreviewRegions;
    private string? _selectedDatabaseVersion;
    private string? _selectedPreviewRegion;
    private IUpdateListResult? _updateListResult;
    private UpdateModelInfo? _selectedPreviewUpdateModelInfo;
    private string? _overviewOfUpdateStatus;
    private string? _updateTimestamp;
    private string? _databaseVersion;
    private string? _newestAvailableDatabaseVersion;
    private string? _softwareVersion;
    private string? _newestAvailableSoftwareVersionLabel;
    private bool isBackgroundUpdateRunning;
    private string? _currentOnlineSchedulerUpdateStatus;
    private string? _schedulerOnlineErrorMessage;
    private string? _requiredSoftwareVersionMessage;
    private bool _hasOnlineUpdateError;
    private bool _isUpdateModeScheduler;
    private bool _isRequiredSoftwareVersionVisible;
    /// <summary>
    /// Brushes chosen by the version setters: one color when a newer release is available, another
    /// when the installed one is current.
    /// </summary>
    private SolidColorBrush _softwareVersionColor;
    private SolidColorBrush _databaseVersionColor;
    /// <summary>
    /// Holds the Rx subscriptions of one load cycle; LoadingAsync replaces it with a new instance
    /// and UnLoading disposes it, which ends every subscription inside.
    /// </summary>
    private System.Reactive.Disposables.CompositeDisposable _disposables = new();

    /// <summary>
    /// Every dependency is required: a null argument throws ArgumentNullException naming that
    /// parameter, before any command is created.
    /// </summary>
    public UpdateManagementViewModel(
        ILogger<UpdateManagementViewModel> logger,
        IProcessDatabaseVersionHistoryListBusinessService processDatabaseVersionHistoryListBusinessService,
        IProcessVehicleUpdateListBusinessService processVehicleUpdateListBusinessService,
        ICRSPreferenceService preferenceService,
        IDeviceHelperFunctions deviceHelperFunctions,
        ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService,
        IDataInfoHelperFunctions checkDataInfoHelperFunctions,
        ICRSExtranetInfoService extranetInfoService,
        ICRSSchedulerInfoService schedulerInfoService,
        IActivationHelperFunctions activationFunctions,
        INotificationDialogService notificationDialogService,
        ICRSMediatorService crsMediatorService,
        IDeviceInfo deviceInfoService,
        ICheckDownloadDataBusinessService checkDownloadDataBusinessService,
        IBackgroundDataSchedulerBusinessService backgroundDataService,
        IDataAccessServiceRouter dataAccessService,
        IAvailableSoftwareUpdateService availableSoftwareUpdateService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _processDatabaseVersionHistoryListBusinessService = processDatabaseVersionHistoryListBusinessService ??
                                                            throw new ArgumentNullException(
                                                                nameof(processDatabaseVersionHistoryListBusinessService));
        _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
        _processVehicleUpdateListBusinessService = processVehicleUpdateListBusinessService ??
                                                   throw new ArgumentNullException(
                                                       nameof(processVehicleUpdateListBusinessService));
        _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
        _checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ??
                                                           throw new ArgumentNullException(
                                                               nameof(checkFennozoServiceReachabilityBusinessService));
        _checkDataInfoHelperFunctions = checkDataInfoHelperFunctions ??
                                        throw new ArgumentNullException(nameof(checkDataInfoHelperFunctions));
        _extranetInfoService = extranetInfoService ?? throw new ArgumentNullException(nameof(extranetInfoService));
        _schedulerInfoService = schedulerInfoService ?? throw new ArgumentNullException(nameof(schedulerInfoService));
        _activationHelperFunctions =
            activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
        _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
        _deviceInfoService = deviceInfoService ?? throw new ArgumentNullException(nameof(deviceInfoService));
        _checkDownloadDataBusinessService = checkDownloadDataBusinessService ??
                                            throw new ArgumentNullException(nameof(checkDownloadDataBusinessService));
        _backgroundDataService = backgroundDataService ?? throw new ArgumentNullException(nameof(backgroundDataService));
        _notificationDialogService =
            notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
        _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
        _availableSoftwareUpdateService = availableSoftwareUpdateService ??
                                          throw new ArgumentNullException(nameof(availableSoftwareUpdateService));
        // RelayCommand takes an Action, so each async lambda becomes an async void delegate:
        // Execute returns at the first await and the rest continues on the captured context,
        // without returning exceptions to the command caller.
        LoadingCommand = new RelayCommand(async () => await LoadingAsync());
        UnLoadingCommand = new RelayCommand(UnLoading);
        DatabaseVersionChangedCommand = new RelayCommand(async () => await DatabaseVersionChangedAsync());
        ShowPreviewCommand = new RelayCommand(async () => await ShowPreviewAsync());
        CheckForUpdatesCommand = new RelayCommand(async () => await CheckForUpdatesAsync());
    }

    public RelayCommand LoadingCommand { get; }
    public RelayCommand UnLoadingCommand { get; }
    public RelayCommand CloseDatabaseVersionPopupCommand { get; }
    public RelayCommand DatabaseVersionChangedCommand { get; }
    public RelayCommand ShowPreviewCommand { get; }
    public RelayCommand CheckForUpdatesCommand { get; }

    public IEnumerable<string>? DatabaseVersions
    {
        get => _databaseVersions;
        set => Set(ref _databaseVersions, value);
    }

    public IEnumerable<string>? ShowPreviewRegions
    {
        get => _showPreviewRegions;
        set => Set(ref _showPreviewRegions, value);
    }

    public string? SelectedDatabaseVersion
    {
        get => _selectedDatabaseVersion;
        set
        {
            Set(ref _selectedDatabaseVersion, value);
            // Every assignment, including those made in LoadingAsync and LoadUpdateListAsync and
            // even when the value is unchanged, starts a reload through
            // DatabaseVersionChangedAsync; the Task returned through Dispatcher.Invoke is not
            // awaited, so the setter returns once the reload reaches its first await.
            Application.Current.Dispatcher.Invoke(async () => await DatabaseVersionChangedAsync());
        }
    }

    public string SelectedPreviewRegion
    {
        get => _selectedPreviewRegion;
        set => Set(ref _selectedPreviewRegion, value);
    }

    public IUpdateListResult? UpdateListResult
    {
        get => _updateListResult;
        set => Set(ref _updateListResult, value);
    }

    public UpdateModelInfo? SelectedPreviewUpdateModelInfo
    {
        get => _selectedPreviewUpdateModelInfo;
        set
        {
            Set(ref _selectedPreviewUpdateModelInfo, value);
            // Setting null only stores the value; any non-null model starts the preview flow at
            // once through ShowPreviewAsync, using the same un-awaited Dispatcher.Invoke pattern
            // as SelectedDatabaseVersion.
            if (value != null)
            {
                Application.Current.Dispatcher.Invoke(async () => await ShowPreviewAsync());
            }
        }
    }

    public string OverviewOfUpdateStatus
    {
        get => _overviewOfUpdateStatus;
        set => Set(ref _overviewOfUpdateStatus, value);
    }

    public string UpdateTimestamp
    {
        get => _updateTimestamp;
        set => Set(ref _updateTimestamp, value);
    }

    public string DatabaseVersion
    {
        get => _databaseVersion;
        set => Set(ref _databaseVersion, value);
    }

    public string NewestAvailableDatabaseVersion
    {
        get => _newestAvailableDatabaseVersion;
        set => Set(ref _newestAvailableDatabaseVersion, value);
    }

    public string SoftwareVersion
    {
        get => _softwareVersion;
        set => Set(ref _softwareVersion, value);
    }

    public string NewestAvailableSoftwareVersionLabel
    {
        get => _newestAvailableSoftwareVersionLabel;
        set => Set(ref _newestAvailableSoftwareVersionLabel, value);
    }

    /// <summary>
    /// The private setter is written only by the IsRunning subscription in
    /// KeepSchedulerStatusInfoUpToDate.
    /// </summary>
    public bool IsBackgroundUpdateRunning
    {
        get => isBackgroundUpdateRunning;
        private set => Set(ref isBackgroundUpdateRunning, value);
    }

    public string CurrentOnlineSchedulerUpdateStatus
    {
        get => _currentOnlineSchedulerUpdateStatus;
        set => Set(ref _currentOnlineSchedulerUpdateStatus, value);
    }

    public string SchedulerOnlineErrorMessage
    {
        get => _schedulerOnlineErrorMessage;
        set => Set(ref _schedulerOnlineErrorMessage, value);
    }

    public string RequiredSoftwareVersionMessage
    {
        get => _requiredSoftwareVersionMessage;
        set => Set(ref _requiredSoftwareVersionMessage, value);
    }

    /// <summary>
    /// Set by SetOnlineStatusInfo, which clears it on each refresh and raises it only when the
    /// scheduler info carries a non-blank error message.
    /// </summary>
    public bool HasOnlineUpdateError
    {
        get => _hasOnlineUpdateError;
        set => Set(ref _hasOnlineUpdateError, value);
    }

    /// <summary>
    /// Set in LoadingAsync from the saved preferences; only in scheduled mode are the version and
    /// timestamp status values filled.
    /// </summary>
    public bool IsUpdateModeScheduler
    {
        get => _isUpdateModeScheduler;
        set => Set(ref _isUpdateModeScheduler, value);
    }

    public bool IsRequiredSoftwareVersionVisible
    {
        get => _isRequiredSoftwareVersionVisible;
        set => Set(ref _isRequiredSoftwareVersionVisible, value);
    }

    public SolidColorBrush SoftwareVersionColor
    {
        get => _softwareVersionColor;
        set => Set(ref _softwareVersionColor, value);
    }

    public SolidColorBrush DatabaseVersionColor
    {
        get => _databaseVersionColor;
        set => Set(ref _databaseVersionColor, value);
    }

    /// <summary>
    /// Runs each time the view loads. A licence validity of UNKNOWN sends the user to licence
    /// management and returns before any list, status or subscription is set up; invalid data files
    /// show an error box, yet the method still continues to the scheduler part. Exceptions from the
    /// data, version or scheduler calls propagate out of this method.
    /// </summary>
    public async Task LoadingAsync()
    {
        _logger.LogInformation($"Executing {nameof(LoadingAsync)}");

        // Observer which will be notified if information within process is available
        var progressStatus = new Progress<string>(ps =>
        {
            _logger.LogInformation(ps);
        });

        // Check license information
        var preferences = _preferenceService.Load();

        // Check if license-information is available. If not redirect to licence management 
        await _activationHelperFunctions.LoadActivationAsync(preferences);
        var licenseValidity = await _activationHelperFunctions.GetLicenseValidity();
        if (licenseValidity == LicenseValidity.UNKNOWN)
        {
            _crsMediatorService.Notify("GoToLicenceManagement");
            return;
        }

        // Check data files
        await _checkDataInfoHelperFunctions.CheckDataFilesAsync(
            _activationHelperFunctions.Activation.SubscriptionInfo, progressStatus);
        // ValidDataFiles is read only after the awaited check has completed, which reports its
        // progress through the logging observer above.
        if (!_checkDataInfoHelperFunctions.ValidDataFiles)
        {
            var caption = Resource.CRS_CAMELCASE;
            var message = $"{Resource.MESSAGE_INVALID_DATA_DIRECTORY}{Environment.NewLine}{Resource.FULL_RELEASE_MUST_BE_INSTALLED}";
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        else
        {
            // loads a list of database version
            var result = await _processDatabaseVersionHistoryListBusinessService.ExecuteAsync();
            // Read after the history list so the comparison below uses the freshly read current
            // version.
            _currentDatabaseVersion = await GetCurrentDatabaseVersion();

            _logger.LogInformation($"{nameof(LoadingAsync)} :: List of database versions found: {result.HasListOfDatabaseVersions}");
            if (result.HasListOfDatabaseVersions)
            {
                DatabaseVersions = result.DatabaseVersions;

                // Initial selction
                if (string.IsNullOrWhiteSpace(SelectedDatabaseVersion))
                {
                    SelectedDatabaseVersion = DatabaseVersions.FirstOrDefault();
                }
                else if (!_previousDatabaseVersion.Equals(_currentDatabaseVersion))
                {
                    //When returning to the database update view, the currently selected or newest database should be displayed
                    SelectedDatabaseVersion = _currentDatabaseVersion;
                }

                _logger.LogInformation($"{nameof(LoadingAsync)} :: Selected database version: {SelectedDatabaseVersion}");
                // Example: with the resource text "Overview of updates" and version 5.2 this
                // yields "OVERVIEW OF UPDATES (5.2):", upper-cased with the current culture on the
                // next line.
                OverviewOfUpdateStatus = $"{Resource.OVERVIEW_OF_UPDATES:G} ({SelectedDatabaseVersion:G}):";
                OverviewOfUpdateStatus = OverviewOfUpdateStatus.ToUpper();
                // When SelectedDatabaseVersion was assigned above, its setter has already started
                // a reload; this awaited call loads the list for the final selection in any case.
                await LoadUpdateListAsync();
            }
        }

        // Set UpdateMode flage and load timestamps if in scheduled mode (automatic update mode)
        IsUpdateModeScheduler = preferences.DataUpdateMode ==
                                DataUpdateMode.Scheduled;
        // The scheduler block runs even after a data-file error, but not after the licence
        // redirect.
        if (IsUpdateModeScheduler)
        {
            await SetSchedulerStatusInfoAsync();
        }

        _logger.LogInformation($"{nameof(LoadingAsync)} :: Finished loading update management information");

        // Start observer
        _disposables = new System.Reactive.Disposables.CompositeDisposable();
        // The mode passed in is the one loaded at the top, so a mode saved while the view is open
        // affects the subscriptions only at the next load.
        KeepSchedulerStatusInfoUpToDate(_backgroundDataService, preferences.DataUpdateMode, _disposables);
    }

    /// <summary>
    /// Paired with LoadingAsync; afterwards IsRunning notifications no longer reach this view model
    /// until the next load.
    /// </summary>
    private void UnLoading()
    {
        // Discontinue observer
        _disposables?.Dispose();
    }

    // Keeps scheduler status info up to date as long as this view model is active and registered
    private void KeepSchedulerStatusInfoUpToDate(IBackgroundDataSchedulerBusinessService backgroundDataService, DataUpdateMode updateMode, System.Reactive.Disposables.CompositeDisposable disposables)
    {
        // Subscribe on update status (running or not)
        backgroundDataService.IsRunning
            .Subscribe(isBackgroundUpdateRunning =>
            {
                // This first subscription mirrors every IsRunning value in any update mode; the
                // two below exist only in scheduled mode.
                IsBackgroundUpdateRunning = isBackgroundUpdateRunning;
            })
            .DisposeWith(disposables);

        // Only subscribe if mode is scheduled
        if (updateMode == DataUpdateMode.Scheduled)
        {
            // Update status started -> display status 'checking' as status message
            backgroundDataService.IsRunning
                .Where(isRunning => isRunning)
                .Do(_ =>
                {
                    // A true value replaces the timestamp and status with placeholder texts while
                    // the background run is in progress.
                    UpdateTimestamp = Resource.CHECKING_FOR_DB_UPDATES;
                    CurrentOnlineSchedulerUpdateStatus = Resource.LOADING;
                })
                .Subscribe()
                .DisposeWith(disposables);

            // Update status completed (finished or stopped) -> update timestamps and display statusmessages
            backgroundDataService.IsRunning
                .Where(isRunning => !isRunning)
                .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                .Do(async _ =>
                {
                    // Do with an async lambda creates an async void delegate that the stream does
                    // not await, so this try/catch is what keeps refresh errors from escaping;
                    // they are only logged.
                    try
                    {
                        await SetSchedulerStatusInfoAsync(false);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, ex.Message);
                    }
                })
                .Subscribe()
                .DisposeWith(disposables);
        }
    }

    /// <summary>
    /// Reached from the SelectedDatabaseVersion setter and DatabaseVersionChangedCommand; it only
    /// logs and delegates.
    /// </summary>
    private async Task DatabaseVersionChangedAsync()
    {
        _logger.LogInformation($"Executing {nameof(DatabaseVersionChangedAsync)} :: Database version changed");
        await LoadUpdateListAsync();
    }


    /// <summary>
    /// Loads the update list for SelectedDatabaseVersion and rewrites the heading; exceptions from
    /// either business service are not caught here.
    /// </summary>
    private async Task LoadUpdateListAsync()
    {
        if (string.IsNullOrWhiteSpace(SelectedDatabaseVersion))
        {
            // Without a selection the history list is fetched again and its first entry taken;
            // that assignment goes through the setter, which starts another reload besides the one
            // continuing below.
            SelectedDatabaseVersion = (await _processDatabaseVersionHistoryListBusinessService.ExecuteAsync()).DatabaseVersions.FirstOrDefault();
        }

        _logger.LogInformation($"{nameof(LoadUpdateListAsync)} :: Loading update list for selected database version: {SelectedDatabaseVersion}");
        // The selected version can still be null here if the history list was empty; it is passed
        // through unchanged.
        UpdateListResult = await _processVehicleUpdateListBusinessService.ExecuteAsync(SelectedDatabaseVersion);
        OverviewOfUpdateStatus =
            $"{Resource.OVERVIEW_OF_UPDATES:G} ({SelectedDatabaseVersion:G}):";
        OverviewOfUpdateStatus = OverviewOfUpdateStatus.ToUpper();
        _logger.LogInformation($"{nameof(LoadUpdateListAsync)} :: Display updatelist which contains {UpdateListResult.NrOfUpdates} items");

        _logger.LogInformation($"{nameof(LoadUpdateListAsync)} :: Finished loading update list");
    }

    /// <summary>
    /// Loads a vehicle for the preview rec-id and navigates to the graphics view. When no region is
    /// selected, as after ShowPreviewAsync which clears it, the region block is skipped and
    /// _previewRecId keeps the value the caller already set.
    /// </summary>
    private async Task ShowDatasheetAsync(uint? recId = null)
    {
        _logger.LogInformation($"{nameof(ShowDatasheetAsync)} :: Show datasheet for selected preview region: {SelectedPreviewRegion}");
        // Loading datasheet
        if (!string.IsNullOrWhiteSpace(SelectedPreviewRegion) && SelectedPreviewUpdateModelInfo != null)
        {
            // A rec-id passed in wins over the region lookup. Example: region selected and recId
            // null, so the model's region lookup supplies the id; if that lookup returns null,
            // code 40004 is thrown before anything else.
            _previewRecId = recId.HasValue ? recId : SelectedPreviewUpdateModelInfo.GetRegionRecId(SelectedPreviewRegion);

            if (_previewRecId == null)
            {
                _logger.LogError($"{nameof(ShowDatasheetAsync)} :: No recid defined!");
                throw CRSException.Create((int)Errors.SHOWDATASHEETASYNC_NO_RECID);
            }
        }

        var preferences = _preferenceService.Load();

        // gets language-abbreviation
        var language = Language.LanguageList.Single(l => l.LanguageLocale == preferences.CRS_Language)
            .LanguageAbbreviation.ToLower();

        // Checking if the preview was triggered from the graphic view, 
        // the selected vehicle model year popup, or a model year change was made.
        if (CRSVehicle.Instance != null && CRSVehicle.Instance.VehicleModelYear != null &&
            _previewRecId == CRSVehicle.Instance.ModelRecId)
        {
            // If so, display model rec-id
            _logger.LogInformation($"{nameof(ShowDatasheetAsync)} :: Send notification to diplay graphic");
            // Same rec-id as the vehicle already loaded with a model year: navigate without
            // reloading and without clearing the preview state.
            _crsMediatorService.Notify("GoToVehicleGraphics");
        }
        else
        {
            // If not retrieve new information and set application information
            try
            {
                //selects all data for current rec-id
                _logger.LogInformation($"{nameof(ShowDatasheetAsync)} :: Retrieve information about vehicle with rec-id: {_previewRecId.Value}");
                // _previewRecId must hold a value on this path; .Value on null throws
                // InvalidOperationException, which the general catch below wraps as code 40005.
                var vehicleModel = await _dataAccessService.GetVehicleByCrsId(_previewRecId.Value);
                if (vehicleModel == null)
                {
                    // Thrown inside the try but caught by the CRSException handler and rethrown
                    // unchanged, so it keeps code 40006.
                    throw CRSException.Create((int)Errors.SHOWDATASHEETASYNC_INVALID_RECID);
                }

                _logger.LogInformation($"{nameof(ShowDatasheetAsync)} :: Vehicle information found");
                // The shared vehicle is updated before Notify, so it already holds the new rec-id
                // and authorization flag when navigation happens.
                CRSVehicle.Instance.ModelRecId = vehicleModel.ModelRecId;
                CRSVehicle.Instance.IsAuthorizedForRescueSheet = vehicleModel.IsAuthorizedForRescueSheet;
                CRSVehicle.Instance.UpToDate = true;

                // Remembers the version in use when leaving, so LoadingAsync can tell on return
                // whether it changed; the preview state is then cleared for the next selection.
                _previousDatabaseVersion = _currentDatabaseVersion;
                _previewRecId = default;
                SelectedPreviewRegion = string.Empty;
                _logger.LogInformation($"{nameof(ShowDatasheetAsync)} :: Send notification to diplay graphic");
                _crsMediatorService.Notify("GoToVehicleGraphics");
            }
            catch (CRSException ex)
            {
                // CRSExceptions are logged and rethrown as they are; anything else is logged and
                // wrapped with code 40005 together with the original exception.
                _logger.LogError(ex, ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw CRSException.Create((int)Errors.SHOWDATASHEETASYNC_FAILED_TO_LOAD_VEHICLE, ex);
            }
        }
    }

    /// <summary>
    /// Starts from a cleared region and rec-id. Requires SelectedPreviewUpdateModelInfo to be
    /// non-null, which the property setter guarantees when it is the caller.
    /// </summary>
    private async Task ShowPreviewAsync()
    {
        SelectedPreviewRegion = string.Empty;
        _previewRecId = default;

        _logger.LogInformation($"{nameof(ShowPreviewAsync)} :: Show preview of update-model");
        // Models outside the current license only get a warning dialog; no picker is shown and
        // nothing is loaded.
        if (!SelectedPreviewUpdateModelInfo.IncludedInLicense)
        {
            string caption = Resource.MESSAGE_VRS_REQUEST_WARNING;
            string message = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
            ShowWarning(caption, message);
        }
        else
        {
            var vehiclePickerDialog =
                new UpdatedVehiclePickerDialog(SelectedPreviewUpdateModelInfo, _notificationDialogService, _logger);
            // The picker returns the chosen rec-id, or null, in which case nothing further
            // happens.
            _previewRecId = vehiclePickerDialog.PickRecId();
            if (_previewRecId != null)
            {
                await ShowDatasheetAsync(_previewRecId);
            }
        }
    }

    /// <summary>
    /// Unlike the other guarded methods here, the catch wraps every exception, including a
    /// CRSException from the data service, into code 40008.
    /// </summary>
    private async Task<string> GetCurrentDatabaseVersion()
    {
        try
        {
            _logger.LogInformation($"{nameof(GetCurrentDatabaseVersion)} :: Retrieving current databaseversion");

            var result = await _dataAccessService.GetCurrentDatabaseVersion();
            _logger.LogInformation($"{nameof(GetCurrentDatabaseVersion)} :: Current databaseversion: {result}");
            return result;
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.GETCURRENTDATABASEVERSION_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Navigates to the download screen when allowed, otherwise shows a warning box. CRSExceptions
    /// pass through unchanged; anything else becomes code 40012.
    /// </summary>
    private async Task CheckForUpdatesAsync()
    {
        try
        {
            _logger.LogInformation($"{nameof(CheckForUpdatesAsync)} :: is called");
            if (AllowCheckForUpdates())
            {
                _logger.LogInformation("TryAutoRenewOnlineAsync :: is being called");
                // Auto-renewal is awaited before leaving, so a failure here stops the navigation
                // and surfaces through the catch blocks.
                await _activationHelperFunctions.TryAutoRenewOnlineAsync();

                // Stored before navigating, so the next LoadingAsync can detect a database version
                // changed by the download.
                _previousDatabaseVersion = _currentDatabaseVersion;

                _crsMediatorService.Notify("GoToDownload");
                return;
            }

            var caption = Resource.CRS_CAMELCASE;
            // The resource text serves as the format string; DATA_UPDATE_MODE and MANUALLY supply
            // arguments 0 and 1 for its placeholders.
            var message = string.Format($"{Resource.MESSAGE_DATAUPDATEMODE_MANUALLY_ONLY}",
                Resource.DATA_UPDATE_MODE, Resource.MANUALLY);
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        catch (CRSException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.CHECKFORUPDATES_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Allowed when the saved update mode is manual or the user is an administrator: scheduled mode
    /// as a non-admin gives false, scheduled mode as admin gives true. The admin check runs on
    /// every call, before the mode is read.
    /// </summary>
    private bool AllowCheckForUpdates()
    {
        try
        {
            _logger.LogInformation($"{nameof(AllowCheckForUpdates)} :: is called");
            var isAdmin = _deviceHelperFunctions.IsUserAdministrator();
            var allow = IsDataUpdateModeSetToManually() || isAdmin;
            _logger.LogInformation($"{nameof(AllowCheckForUpdates)} :: returned {allow}");
            return allow;
        }
        catch (CRSException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.ALLOWCHECKFORUPDATES_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Reloads preferences on each call, so the answer follows the currently saved mode rather than
    /// the one read in LoadingAsync.
    /// </summary>
    private bool IsDataUpdateModeSetToManually()
    {
        try
        {
            var preference = _preferenceService.Load();
            return preference.DataUpdateMode == DataUpdateMode.Manually;
        }
        catch (CRSException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.ISDATAUPDATEMODESETTOMANUALLY_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Refreshes the scheduler status values shown in scheduled mode. Software properties must come
    /// first because they set _newestAvailableSoftwareVersion, which the database check sends
    /// along. The parameter only decides what a failed download-data check does: true rethrows,
    /// false falls back to the local version.
    /// </summary>
    private async Task SetSchedulerStatusInfoAsync(bool throwOnCheckDownloadDataFailed = true)
    {
        var backgroundSchedulerInfo = _schedulerInfoService.Load();

        await SetSoftwareVersionPropertiesAsync();
        await SetDatabaseVersionPropertiesAsync(throwOnCheckDownloadDataFailed);

        // Update timestamp
        if (backgroundSchedulerInfo.LastUpdateCheck.HasValue)
        {
            // LastUpdateCheck is formatted with the "f" pattern (long date, short time) of the
            // resource culture; without a value the not-available text is shown.
            var nextUpdateCheckDate = backgroundSchedulerInfo.LastUpdateCheck.Value;
            UpdateTimestamp = (nextUpdateCheckDate
                .ToString("f", Resource.Culture.DateTimeFormat));
        }
        else
        {
            UpdateTimestamp = Resource.NOT_AVAILABLE;
        }

        // Runs last and reads from the same scheduler info snapshot loaded at the start of the
        // method.
        SetOnlineStatusInfo(backgroundSchedulerInfo);
    }

    /// <summary>
    /// Translates the last online check result into display text and raises the error flag only for
    /// a non-blank error message; SchedulerOnlineErrorMessage keeps its last text otherwise, so the
    /// flag, not the message, tells whether an error is current.
    /// </summary>
    private void SetOnlineStatusInfo(BackgroundSchedulerInfo backgroundSchedulerInfo)
    {
        // Mapping enum value of online update check result to status message, which is about to be displayed
        CurrentOnlineSchedulerUpdateStatus = backgroundSchedulerInfo.LastOnlineUpdateCheckResult.ToTranslatedString();

        HasOnlineUpdateError = false;
        if (!string.IsNullOrWhiteSpace(backgroundSchedulerInfo.OnlineErrorMessage))
        {
            HasOnlineUpdateError = true;
            SchedulerOnlineErrorMessage = backgroundSchedulerInfo.OnlineErrorMessage;
        }
    }
    /// <summary>
    /// Installed version comes from the device info; the available-update service decides whether a
    /// newer release exists. Example: installed 3.1 with release 3.2 available gives a visible
    /// icon, a label showing 3.2 and _newestAvailableSoftwareVersion 3.2; with nothing newer, all
    /// show 3.1.
    /// </summary>
    private async Task SetSoftwareVersionPropertiesAsync()
    {
        var deviceProperties = _deviceInfoService.GetDeviceInfo();

        // Checks, if a newer software version is available for download
        var updateAvailableCheckResult = await _availableSoftwareUpdateService.GetAvailableSoftwareUpdate(new CancellationTokenSource());
        var autoUpdateStatus = string.Empty;

        // Current software version
        SoftwareVersion = deviceProperties.SoftwareVersion + autoUpdateStatus;

        // Check, if a newer version is available to display the corresponding icon
        IsRequiredSoftwareVersionVisible = updateAvailableCheckResult.SoftwareUpdateAvailable;

        // If newer version is available, display the newest software version (which can be downloaded)
        if (IsRequiredSoftwareVersionVisible)
        {
            // BrushConverter parses the hex color string; the object it returns is cast to
            // SolidColorBrush and marked non-null.
            SoftwareVersionColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#E30613")!;
            NewestAvailableSoftwareVersionLabel = Resource.LATEST_SOFTWARE_VERSION + " " +
                                                  updateAvailableCheckResult.SoftwareRelease;
            _newestAvailableSoftwareVersion = updateAvailableCheckResult.SoftwareRelease;
        }
        // If no newer software version is available, display the current one as the newest
        else
        {
            SoftwareVersionColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#52B64E")!;
            NewestAvailableSoftwareVersionLabel = Resource.LATEST_SOFTWARE_VERSION + " " +
                                                  deviceProperties.SoftwareVersion +
                                                  autoUpdateStatus;
            _newestAvailableSoftwareVersion = deviceProperties.SoftwareVersion;
        }
    }

    /// <summary>
    /// A successful download-data check supplies both the availability flag and the latest release;
    /// DatabaseVersion itself always shows _currentDatabaseVersion.
    /// </summary>
    private async Task SetDatabaseVersionPropertiesAsync(bool throwOnCheckDownloadDataFailed = true)
    {
        var latestDatabaseRelease = string.Empty;
        var isDatabaseUpdateAvailable = false;

        // Check Download Data
        try
        {
            var checkDownloadDataResult = await _checkDownloadDataBusinessService.ExecuteAsync(
                new CancellationTokenSource(), GetStatusReportProgress(), _newestAvailableSoftwareVersion);
            isDatabaseUpdateAvailable = checkDownloadDataResult.DatabaseUpdateAvailable;
            latestDatabaseRelease = checkDownloadDataResult.DatabaseRelease;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, ex.Message);
            // With throwOnCheckDownloadDataFailed true, the LoadingAsync path, the warning is
            // logged and the exception rethrown; with false, the observer path, the local version
            // is read instead.
            if (!throwOnCheckDownloadDataFailed)
            {
                // Retrieve current database version
                latestDatabaseRelease = await GetCurrentDatabaseVersion();
                // Example: cached 5.1 and a fresh read of 5.2 flags an update and moves the cache
                // to 5.2, so both the current and latest labels show 5.2 with the update color; an
                // unchanged read gives false. A failure in this read propagates as code 40008.
                isDatabaseUpdateAvailable = latestDatabaseRelease != _currentDatabaseVersion;
                _currentDatabaseVersion = latestDatabaseRelease;
            }
            else
            {
                throw;
            }
        }

        // Display current database version
        DatabaseVersion = _currentDatabaseVersion;

        // If newer database version is available -> display latest version
        // Else -> display current db version as the latest database version
        if (isDatabaseUpdateAvailable)
        {
            DatabaseVersionColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#E30613")!;
            NewestAvailableDatabaseVersion = $"{Resource.LATEST_DATABASE_VERSION} {latestDatabaseRelease}";
        }
        else
        {
            DatabaseVersionColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#52B64E")!;
            // With no newer release, the cached current version is shown as the latest one.
            NewestAvailableDatabaseVersion = $"{Resource.LATEST_DATABASE_VERSION} {_currentDatabaseVersion}";
        }
    }

    /// <summary>
    /// Progress handler for the download-data check: only reports carrying error info are logged;
    /// other status reports are ignored.
    /// </summary>
    private IProgress<DownloadStatusReport> GetStatusReportProgress()
    {
        return new Progress<DownloadStatusReport>(p =>
        {
            if (p.IsErrorInfoAvailable)
            {
                _logger.LogError(p.ErrorInfo.ToString());
            }
        });
    }

    private void ShowWarning(string warningTitle, string warningMessage)
    {
        // Blank messages are dropped; otherwise the dialog call runs on the UI dispatcher, and
        // Invoke blocks the caller until that call returns.
        if (!string.IsNullOrWhiteSpace(warningMessage))
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _notificationDialogService.ShowDialog(
                    warningTitle, warningMessage, true, false, true, false);
            });
        }
    }

    /// <summary>
    /// Represents the error codes for the errors that can occur in the <see cref="UpdateManagementViewModel"/>.
    /// <para>Error codes from <c>40001</c> to <c>40999</c> are assigned to the <see cref="UpdateManagementViewModel"/>.</para>
    /// </summary>
    private enum Errors
    {
        /// <summary>
        /// Each value is cast to int and passed to CRSException.Create.
        /// </summary>
        LOADINGASYNC_GENERAL_EXCEPTION = 40001,
        LOADUPDATEASYNC_GENERAL_EXCEPTION = 40002,
        SHOWDATASHEETASYNC_FAILED_TO_LOAD_PREFERENCE = 40003,
        SHOWDATASHEETASYNC_NO_RECID = 40004,
        SHOWDATASHEETASYNC_FAILED_TO_LOAD_VEHICLE = 40005,
        SHOWDATASHEETASYNC_INVALID_RECID = 40006,
        SHOWDATASHEETASYNC_NO_INFO_FOUND = 40007,
        GETCURRENTDATABASEVERSION_GENERAL_EXCEPTION = 40008,
        CHECKFORUPDATES_PREFERENCE_IS_NULL = 40009,
        ALLOWCHECKFORUPDATES_GENERAL_EXCEPTION = 40010,
        ISDATAUPDATEMODESETTOMANUALLY_GENERAL_EXCEPTION = 40011,
        CHECKFORUPDATES_GENERAL_EXCEPTION = 40012,
    }
}
