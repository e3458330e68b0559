/*
 * Runs the update download page: on load it checks for a software update and a data update, asks
 * the user through dialogs, and hands the chosen files to the download processing service.
 * Progress from the services comes back through an IProgress callback that sets StatusReport,
 * IsBusy and IsUpdating, and StatusReport in turn drives whether the cancel and check commands can
 * execute. One cancellation source is shared by the check, the download and the cleanup. Pressing
 * cancel, receiving a cancel message or losing the network cancels it, and a network that comes
 * back reruns the whole check. Leaving the page is done by sending PopToPreviousView messages or
 * by asking the mediator to go to the main menu. SetStartArguments should be called before
 * LoadingCommand runs, because the startup flag is read during the check.
 */
using System.Windows;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Messages;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.BusinessServices;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.StartArguments;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRS.Windows.HelperFunctions;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using com.fennozo.DrasaZo.Models;
using Microsoft.Extensions.Logging.Abstractions;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRSSubscription;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;
using com.fennozo.CRS.Windows.Services.Update.Software;
using com.fennozo.CRS.Windows.Services.Update.Software.Models;
using System.Text;
using com.fennozo.CRSGlobals.Constants.Enums;
using GalaSoft.MvvmLight.Command;
using System.Threading;
using com.fennozo.DrasaZo.Api.Exceptions;
using com.fennozo.CRS.Windows.Telemetry;

namespace com.fennozo.CRS.Windows.ViewModels
{
    using Resources = global::CRS.Fennozo.Resources;

    public partial class DownloadViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Error codes passed to CRSException.Create; each name joins the method and the cause it
        /// reports.
        /// </summary>
        enum Errors
        {
            LOADINGASYNC_NO_CONNECTION_AVAILABLE = 43001,
            INTERNALCHECKFORUPDATESASYNC_GENERAL_EXCEPTION = 43002,
            INTERNALCHECKFORUPDATESASYNC_PREFERENCE_IS_NULL = 43003
        }

        #region private fields

        /// <summary>
        /// Null until the first check runs, then created anew at the start of every check and again
        /// before cleanup. The check, the download and the cleanup all use it, and Cancel,
        /// CancelDownload and HandleNetworkChanged all cancel it.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource;

        private readonly ILogger _logger;
        private readonly ICheckDownloadDataBusinessService _checkDownloadDataBusinessService;
        private readonly IProcessDownloadDataBusinessService _processDownloadDataBusinessService;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly ICleanupDownloadDataHandler _cleanupDownloadDataHandler;
        private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        private readonly INetworkStatusHelperFunctions _networkStatusHelperFunctions;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly Services.Dialog.NotificationDialog.Interface.INotificationDialogService _notificationDialogService;
        private readonly IAvailableSoftwareUpdateService _availableSoftwareUpdateService;
        private readonly ICrsTelemetry _telemetry;

        /// <summary>
        /// Reset to the null object at the start of each check, so cleanup after an early cancel
        /// works on an empty result instead of files from an earlier run.
        /// </summary>
        private ICheckDatabaseUpdateResultModel _checkDataResult;
        /// <summary>
        /// Starts as the null object and is read only through checkedForUpdatesOnStartup.
        /// </summary>
        private IDownloadViewModelStartArguments _startArguments;
        /// <summary>
        /// Rebuilt on each check. Progress&lt;T&gt; captures the synchronization context current at
        /// construction, so the callback runs on the thread that started the check, normally the UI
        /// thread.
        /// </summary>
        private IProgress<DownloadStatusReport>? _statusReportProgress;
        /// <summary>
        /// Set by both cancel paths and cleared on Unloading. A user cancel leads to the removal
        /// question and to navigation back, and it turns the telemetry outcome into Cancelled
        /// instead of Error.
        /// </summary>
        private bool _isCanceledByUser;
        /// <summary>
        /// Set when the internet returns after a loss and cleared only on Unloading. While set,
        /// ProcessOnlineUpdateAsync accepts a data update without showing the dialog.
        /// </summary>
        private bool _isConnectionBack;
        /// <summary>
        /// Filled by each check; replaced with a "not available" result when the user declines the
        /// software update, so later code treats it as absent.
        /// </summary>
        private CheckSoftwareUpdateResult? _checkSoftwareUpdateResult = null;

        #endregion

        // -----------------------------------------------------------------

        #region constructor(s)
        public DownloadViewModel(
            ILogger<DownloadViewModel> logger,
            ICheckDownloadDataBusinessService checkDownloadDataBusinessService,
            IProcessDownloadDataBusinessService processDownloadDataBusinessService,
            ICRSPreferenceService preferenceService,
            ICleanupDownloadDataHandler cleanupDownloadDataHandler,
            ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService,
            IDeviceHelperFunctions deviceHelperFunctions,
            INetworkStatusHelperFunctions networkStatusHelperFunctions,
            ICRSMediatorService crsMediatorService,
            Services.Dialog.NotificationDialog.Interface.INotificationDialogService notificationDialogService,
            IAvailableSoftwareUpdateService availableSoftwareUpdateService,
            IActivationHelperFunctions activationHelperFunctions,
            ICrsTelemetry telemetry)
        {
            // Every dependency is required; a null one stops construction with
            // ArgumentNullException.
            _telemetry = telemetry ?? throw new ArgumentNullException(nameof(telemetry));
            _logger = logger ?? throw new ArgumentNullException(nameof(DownloadViewModel));
            _checkDownloadDataBusinessService = checkDownloadDataBusinessService ?? throw new ArgumentNullException(nameof(checkDownloadDataBusinessService));
            _processDownloadDataBusinessService = processDownloadDataBusinessService ?? throw new ArgumentNullException(nameof(processDownloadDataBusinessService));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _cleanupDownloadDataHandler = cleanupDownloadDataHandler ?? throw new ArgumentNullException(nameof(cleanupDownloadDataHandler));
            _checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            _networkStatusHelperFunctions = networkStatusHelperFunctions ?? throw new ArgumentNullException(nameof(networkStatusHelperFunctions));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            _availableSoftwareUpdateService = availableSoftwareUpdateService ?? throw new ArgumentNullException(nameof(availableSoftwareUpdateService));

            // RelayCommand takes an Action, so each async lambda is async void. An exception
            // rethrown by InternalCheckForUpdatesAsync is raised on the UI synchronization
            // context, not returned to a caller.
            LoadingCommand = new RelayCommand(async () => await LoadingAsync(), false);
            UnloadingCommand = new RelayCommand(Unloading, false);
            // Both predicates read StatusReport.DownloadStatus, and the StatusReport setter
            // re-queries them on every change.
            CancelCommand = new RelayCommand(Cancel, CanExecuteCancel, false);
            CheckForUpdatesCommand = new RelayCommand(async () => await CheckForUpdatesAsync(), CanExecuteCheck, false);

            // The null object lets checkedForUpdatesOnStartup read the flag without a null check
            // before SetStartArguments is called.
            _startArguments = NullDownloadViewModelStartArguments.Instance;

            // A CancelDownloadMessage sent through the MvvmLight messenger cancels the running
            // work without the confirmation dialog that Cancel shows.
            base.MessengerInstance.Register<GenericMessage<CancelDownloadMessage>>(this, CancelDownload);
        }

        #endregion

        /// <summary>
        /// The handler is attached before the check, so a network loss during the first check
        /// already cancels it.
        /// </summary>
        private async Task LoadingAsync()
        {
            _networkStatusHelperFunctions.NWStatusChanged += HandleNetworkChanged;
            // Only UNAVAILABLE counts as lost here. A later AVAILABLE event reruns the check only
            // if this flag is true.
            IsConnectionLost = _networkStatusHelperFunctions.InternetAvailable == InternetAvailability.UNAVAILABLE;

            await InternalCheckForUpdatesAsync();

        }

        /// <summary>
        /// Detaches the network handler and clears both flags, so the next visit starts with no
        /// user cancel and no pending reconnect.
        /// </summary>
        private void Unloading()
        {
            _networkStatusHelperFunctions.NWStatusChanged -= HandleNetworkChanged;
            _isCanceledByUser = false;
            _isConnectionBack = false;
        }

        // -----------------------------------------------------------------

        #region public properties

        public GalaSoft.MvvmLight.Command.RelayCommand CancelCommand { get; }
        public GalaSoft.MvvmLight.Command.RelayCommand LoadingCommand { get; }
        public GalaSoft.MvvmLight.Command.RelayCommand UnloadingCommand { get; }
        public GalaSoft.MvvmLight.Command.RelayCommand CheckForUpdatesCommand { get; }

        private ObservableCollection<UpdateFile> _downloadList;
        /// <summary>
        /// Null until a download starts. Each download replaces it with a new collection and clears
        /// it once processing returns.
        /// </summary>
        public ObservableCollection<UpdateFile> DownloadList
        {
            get => _downloadList;
            set => base.Set<ObservableCollection<UpdateFile>>(ref _downloadList, value);
        }

        private bool _isBusy;
        /// <summary>
        /// On an actual change, broadcasts a PropertyChangedMessage&lt;bool&gt; with the old and
        /// new value before storing. A receiver that reads IsBusy back during that message still
        /// sees the old value.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (value != _isBusy)
                {
                    base.MessengerInstance.Send(new PropertyChangedMessage<bool>(_isBusy, value, nameof(IsBusy)));
                    base.Set<bool>(ref _isBusy, value);
                }
            }
        }

        private bool _isUpdating;
        public bool IsUpdating
        {
            get => _isUpdating;
            set => base.Set<bool>(ref _isUpdating, value);

        }
        private bool _isConnectionLost;
        public bool IsConnectionLost
        {
            get => _isConnectionLost;
            set => base.Set<bool>(ref _isConnectionLost, value);
        }

        private DownloadStatusReport _statusReport;
        /// <summary>
        /// Compares by reference, so a new report with equal content still raises PropertyChanged.
        /// Both commands are re-queried because their can-execute depends on DownloadStatus.
        /// </summary>
        public DownloadStatusReport StatusReport
        {
            get => _statusReport;
            set
            {
                if (!ReferenceEquals(_statusReport, value))
                {
                    _statusReport = value;
                    RaisePropertyChanged(nameof(StatusReport));
                    CancelCommand.RaiseCanExecuteChanged();
                    CheckForUpdatesCommand.RaiseCanExecuteChanged();
                }
            }
        }

        #endregion

        // -----------------------------------------------------------------

        #region public methods

        public void SetStartArguments(object? startArguments)
        {
            // Null falls back to the null object. An object that does not implement
            // IDownloadViewModelStartArguments makes the as-cast yield null, so _startArguments
            // becomes null.
            if (startArguments != null)
            {
                _startArguments = startArguments as IDownloadViewModelStartArguments;
            }
            else
            {
                _startArguments = NullDownloadViewModelStartArguments.Instance;
            }
        }
        #endregion

        // -----------------------------------------------------------------

        #region private methods

        private void CancelDownload(object msg)
        {
            // Marks the cancel as the user's, so the TaskCanceledException catch offers removal of
            // downloaded data and then navigates back.
            _isCanceledByUser = true;
            _cancellationTokenSource?.Cancel();
        }

        private void Cancel()
        {
            // The && short-circuits, so the confirmation dialog appears only while a download is
            // in progress, and only a Yes answer cancels.
            if (StatusReport.DownloadStatus == CRSDownloadStatus.DOWNLOAD_IN_PROGRESS &&
                _notificationDialogService.ShowDialog(
                    Resources.Windows.Resource.CRS_CAMELCASE,
                    Resources.Windows.Resource.MESSAGE_CANCEL_DOWNLOAD,
                    true,
                    true,
                    false,
                    false) == MessageBoxResult.Yes)
            {
                _isCanceledByUser = true;
                _cancellationTokenSource?.Cancel();
            }
        }

        private async Task CheckForUpdatesAsync()
        {
            await InternalCheckForUpdatesAsync();
        }

        /// <summary>
        /// Check sequence: build a fresh token and progress reporter, load preferences, run the
        /// data check and then the software check, and hand off to ProcessOnlineUpdateAsync only if
        /// the service was reachable. Cancellation sets a canceled status and may clean up; every
        /// other failure sets a canceled status and is rethrown.
        /// </summary>
        private async Task InternalCheckForUpdatesAsync()
        {
            _logger.LogInformation("InternalCheckForUpdatesAsync :: start InternalCheckForUpdateAsync");

            // A cancelled source stays cancelled, so a rerun after the network returns needs a new
            // one.
            _cancellationTokenSource = new CancellationTokenSource();

            _statusReportProgress = new Progress<DownloadStatusReport>(p =>
            {
                StatusReport = p;

                if (StatusReport.IsErrorInfoAvailable)
                {
                    _logger.LogError(StatusReport.ErrorInfo.ToString());
                }

                // Maps the reported status to busy. For example INSTALLED keeps IsBusy true, while
                // READY, EMPTY, CANCELED and unknown values clear it.
                IsBusy = p.DownloadStatus switch
                {
                    CRSDownloadStatus.DOWNLOAD_EMPTY => false,
                    CRSDownloadStatus.DOWNLOAD_IN_PROGRESS => true,
                    CRSDownloadStatus.DOWNLOAD_READY => false,
                    CRSDownloadStatus.DOWNLOAD_PROCESSING => true,
                    CRSDownloadStatus.DOWNLOAD_INSTALLED => true,
                    CRSDownloadStatus.DOWNLOAD_CANCELED => false,
                    _ => false,
                };

                // Updating only covers the two active phases, IN_PROGRESS and PROCESSING.
                IsUpdating = p.DownloadStatus == CRSDownloadStatus.DOWNLOAD_IN_PROGRESS
                    || p.DownloadStatus == CRSDownloadStatus.DOWNLOAD_PROCESSING;
            });

            // Cleared before anything can throw, so the catch blocks never see the result of a
            // previous run.
            _checkDataResult = NullCheckDatabaseUpdateResultModel.Instance;

            try
            {
                // get preferences, we need to know mobiledata usage setting
                CRSPreferences? preferences = _preferenceService.Load();

                // Preferences are required for the mobile data, update mode, source and region
                // decisions. A null result stops the check before any network call.
                if (preferences is null)
                {
                    throw CRSException.Create((int)Errors.INTERNALCHECKFORUPDATESASYNC_PREFERENCE_IS_NULL);
                }

                #region CheckForDataUpdates

                _logger.LogInformation("InternalCheckForUpdatesAsync :: Check for available online updates");

                // The data check gets the progress reporter, so its reports update StatusReport;
                // the software check below gets only the token.
                _checkDataResult = await _checkDownloadDataBusinessService
                    .ExecuteAsync(_cancellationTokenSource, _statusReportProgress);

                // Runs even when the data check finds the service unreachable, but its result is
                // only read inside ProcessOnlineUpdateAsync.
                _checkSoftwareUpdateResult = await _availableSoftwareUpdateService.GetAvailableSoftwareUpdate(_cancellationTokenSource);

                // fennozo service is reachable
                if (_checkDataResult.IsServiceReachable == true)
                {
                    _logger.LogInformation("InternalCheckForUpdatesAsync :: Result of check for online updates");

                    await ProcessOnlineUpdateAsync(preferences);

                }
                else
                {
                    // When the service is unreachable there is no dialog and no navigation; the
                    // page keeps the last status the check reported.
                    _logger.LogWarning("InternalCheckForUpdatesAsync :: Update service of fennozo not reachable!");
                }

                #endregion
            }
            catch (TaskCanceledException e)
            {
                // Reached when the shared token is cancelled by the user or by a network loss. The
                // status text adds the no-connection line only when IsConnectionLost is set.
                _logger.LogError(e.Message);

                if (IsConnectionLost)
                {
                    StatusReport = new DownloadStatusReport
                    {
                        DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                        Report = $"{Resources.Windows.Resource.NO_INTERNET_CONNECTION}{Environment.NewLine}{Resources.Windows.Resource.DOWNLOAD_STATUS_CANCELLED}"
                    };
                }
                else
                {
                    StatusReport = new DownloadStatusReport
                    {
                        Report = Resources.Windows.Resource.DOWNLOAD_STATUS_CANCELLED,
                        DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED
                    };
                }

                // A network-loss cancel stays on the page, so HandleNetworkChanged can rerun the
                // check when the connection returns. A user cancel asks about removing the
                // downloaded data and then leaves.
                if (_isCanceledByUser)
                {
                    var result = _notificationDialogService.ShowDialog(Resources.Windows.Resource.CRS_CAMELCASE, Resources.Windows.Resource.DOWNLOAD_REMOVAL_ALL, true, true, false, false);

                    if (result == MessageBoxResult.Yes)
                    {
                        // The previous source is cancelled, and cleanup given that token would be
                        // cancelled at once.
                        _cancellationTokenSource = new CancellationTokenSource();
                        await _cleanupDownloadDataHandler.HandleAsync(_checkDataResult.UpdateFiles, _checkDataResult.DatabaseRelease, _cancellationTokenSource, _statusReportProgress);
                        DownloadList.Clear();
                    }

                    base.MessengerInstance.Send(new GenericMessage<PopToPreviousView>(new PopToPreviousView(this)));
                }
            }
            catch (CRSException crsException) when (crsException.InnerException is DownloadException)
            {
                // A download failure also sends the user back before the exception is rethrown.
                StatusReport = new DownloadStatusReport
                {
                    Report = Resources.Windows.Resource.DOWNLOAD_STATUS_CANCELLED,
                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED
                };
                base.MessengerInstance.Send(new GenericMessage<PopToPreviousView>(new PopToPreviousView(this)));
                throw;
            }
            catch (CRSException crsException)
            {
                StatusReport = new DownloadStatusReport
                {
                    Report = Resources.Windows.Resource.DOWNLOAD_STATUS_CANCELLED,
                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED
                };
                // Other CRSExceptions keep their code and leave the page open.
                throw;
            }
            catch (Exception e)
            {
                StatusReport = new DownloadStatusReport
                {
                    Report = Resources.Windows.Resource.DOWNLOAD_STATUS_CANCELLED,
                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED
                };
                // Any other exception is wrapped under the general code, with the original kept as
                // the inner exception.
                throw CRSException.Create((int)Errors.INTERNALCHECKFORUPDATESASYNC_GENERAL_EXCEPTION, e);
            }

        }

        /// <summary>
        /// Decides what to offer. A software update is asked about first, unless the mode is
        /// Manually and the source is not Online. A data update is then offered only for the Online
        /// source. Otherwise the user gets "no updates" and is sent back. Example: source Online, a
        /// software update accepted by an administrator, and a data update available: the software
        /// download runs, then the data dialog follows.
        /// </summary>
        private async Task ProcessOnlineUpdateAsync(CRSPreferences preferences)
        {
            MessageBoxResult dialogResult;

            _logger.LogInformation($"{nameof(ProcessOnlineUpdateAsync)} :: Fennozo UpdateService is reachable and mobile data usage is set to  {preferences.MobileDataEnabled}");

            // Set before any dialog, so the check command is enabled and cancel is disabled while
            // the user decides.
            StatusReport = new DownloadStatusReport { DownloadStatus = CRSDownloadStatus.DOWNLOAD_READY };

            if(_checkSoftwareUpdateResult.SoftwareUpdateAvailable)
            {
                // For example, mode Manually with a non-Online source skips the software prompt
                // entirely.
                if (preferences.DataUpdateMode != DataUpdateMode.Manually
                    || preferences.DatabaseSource == Models.DatabaseSource.Online)
                {
                    _logger.LogInformation("ProcessOnlineUpdateAsync :: There is a new Software Update available. Ask user to install it");

                    if (ShowSoftwareUpdateMessage() == MessageBoxResult.Yes)
                    {
                        _logger.LogInformation("ProcessOnlineUpdateAsync :: User accepted to install to install new software update.");

                        await HandleSoftwareUpdateAsync(preferences.MobileDataEnabled);

                        // An administrator with no data update stops here.
                        // HandleSoftwareUpdateAsync has already navigated back or shown its
                        // message, so this skips the "no updates" dialog. Non-administrators
                        // always continue to the data step.
                        if (_deviceHelperFunctions.IsUserAdministrator() && _checkDataResult.FullReleaseUpdateAvailable != true && _checkDataResult.DatabaseUpdateAvailable != true)
                        {
                            return;
                        }
                    }
                    else
                    {
                        _logger.LogInformation("ProcessOnlineUpdateAsync :: User refused to install new software update.");
                        _notificationDialogService.ShowDialog(Resources.Windows.Resource.CRS_CAMELCASE, Resources.Windows.Resource.MESSAGE_SOFTWARE_AND_DATABASE_UPDATE_WARNING, true, false, false, false);
                        // Cleared so that later reads in this run treat the software update as
                        // absent.
                        _checkSoftwareUpdateResult = new CheckSoftwareUpdateResult() { SoftwareUpdateAvailable = false };
                    }

                }

            }

            // A data update for a non-Online source falls through to the "no updates" dialog
            // below.
            if(_checkDataResult.FullReleaseUpdateAvailable == true || _checkDataResult.DatabaseUpdateAvailable == true)
            {
                if(preferences.DatabaseSource == Models.DatabaseSource.Online)
                {
                    // After a reconnect the user already agreed before the loss, so the dialog is
                    // skipped and the answer is taken as Yes.
                    if (!_isConnectionBack == true)
                    {
                        if (_checkDataResult.FullReleaseUpdateAvailable == true)
                        {
                            dialogResult = ShowFullReleaseMessage(preferences.MobileDataEnabled);
                        }
                        else if (_checkDataResult.DatabaseUpdateAvailable == true)
                        {
                            dialogResult = ShowDataUpdateMessage();
                        }
                        else
                        {
                            dialogResult = MessageBoxResult.None;
                        }
                    }
                    else
                    {
                        dialogResult = MessageBoxResult.Yes;
                    }



                    // Any answer other than Yes, including None, sends the user back without
                    // downloading.
                    if (dialogResult == MessageBoxResult.Yes)
                    {

                        await HandleOnlineDataUpdateAsync(preferences.MobileDataEnabled, preferences.CRS_Region);

                    }
                    else
                    {
                        base.MessengerInstance.Send(new GenericMessage<PopToPreviousView>(new PopToPreviousView(this)));
                    }

                    return;
                }
            }



            // Posted through the reporter, so StatusReport is set by the progress callback and not
            // directly.
            _statusReportProgress.Report(new DownloadStatusReport { Report = Resources.Windows.Resource.NO_UPDATES_AVAILABLE });

            _notificationDialogService.ShowDialog(
                           Resources.Windows.Resource.CRS_CAMELCASE,
                           Resources.Windows.Resource.NO_UPDATES_AVAILABLE,
                           true, false, false, false);

            base.MessengerInstance.Send(new GenericMessage<PopToPreviousView>(new PopToPreviousView(this)));

        }

        /// <summary>
        /// Non-administrators only see the new release number. Administrators download the single
        /// software file through the same processing service used for data, then navigate back.
        /// </summary>
        private async Task HandleSoftwareUpdateAsync(bool mobileDataEnabled)
        {
            _logger.LogInformation($"HandleSoftwareUpdateAsync :: Start install Software Update process");

            if (_deviceHelperFunctions.IsUserAdministrator() == false)
            {
                _logger.LogInformation($"HandleSoftwareUpdateAsync :: Current user is not Administrator");

                _notificationDialogService.ShowDialog(Resources.Windows.Resource.AVAILABLE_UPDATES, String.Format(Resources.Windows.Resource.MESSAGE_NEW_SOFTWARE_UPDATE, _checkSoftwareUpdateResult.SoftwareRelease), true, false, false, false);
            }
            else
            {
                _logger.LogInformation($"HandleSoftwareUpdateAsync :: Current user is Administrator");

                // Allowed on high bandwidth, or on any connection when mobile data is enabled.
                // Example: low bandwidth with mobile data off shows the not-allowed dialog and
                // navigates back.
                if (_networkStatusHelperFunctions.BandWidth == ConnectivityLevel.HIGH_BANDWIDTH || mobileDataEnabled == true)
                {
                    _logger.LogInformation($"HandleSoftwareUpdateAsync :: Start downloading software update");

                    // The software file is cast to UpdateFile; an object of another type would
                    // throw InvalidCastException here.
                    DownloadList = new ObservableCollection<UpdateFile>
                    {
                        (UpdateFile)_checkSoftwareUpdateResult.SoftwareUpdateFile
                    };


                    await _processDownloadDataBusinessService
                        .ExecuteAsync(DownloadList.AsEnumerable(), _checkDataResult.DatabaseRelease, _cancellationTokenSource, _statusReportProgress);

                    DownloadList.Clear();

                    base.MessengerInstance.Send(new GenericMessage<PopToPreviousView>(new PopToPreviousView(this)));

                }
                else
                {
                    _logger.LogInformation($"HandleSoftwareUpdateAsync :: Unable to start the software update process");

                    _notificationDialogService.ShowDialog(Resources.Windows.Resource.AVAILABLE_UPDATES, $"{Resources.Windows.Resource.DOWNLOAD_NOT_ALLOWED_MOBILE_CONNECTION:G}{Environment.NewLine}{Resources.Windows.Resource.CHECK_CRS_PREFERENCES}", true, false, false, false);

                    base.MessengerInstance.Send(new GenericMessage<PopToPreviousView>(new PopToPreviousView(this)));
                }
            }
        }

        /// <summary>
        /// Downloads every file from the data check if bandwidth or the mobile data setting allows
        /// it. Telemetry is bracketed around the download. On success it refreshes the subscription
        /// and client info and then navigates.
        /// </summary>
        private async Task HandleOnlineDataUpdateAsync(bool mobileDataEnabled, DBRegion region)
        {
            _logger.LogInformation($"HandleOnlineDataUpdateAsync :: Start online data update process");

            if (_networkStatusHelperFunctions.BandWidth == ConnectivityLevel.HIGH_BANDWIDTH || mobileDataEnabled == true)
            {
                _logger.LogInformation($"HandleOnlineDataUpdateAsync :: Start downloading data update {_checkDataResult.DatabaseRelease}");

                DownloadList = new ObservableCollection<UpdateFile>(_checkDataResult.UpdateFiles);

                // Start and stop are paired. The finally block records the stop even when
                // ExecuteAsync throws, for example on cancellation, with the outcome taken from
                // the state at that moment.
                _telemetry.DataReleaseDownloadStarted(region);
                try
                {
                    await _processDownloadDataBusinessService
                        .ExecuteAsync(DownloadList.AsEnumerable(), _checkDataResult.DatabaseRelease, _cancellationTokenSource, _statusReportProgress);
                }
                finally
                {
                    _telemetry.DataReleaseDownloadStopped(StoppedDownloadOutcome());
                }

                DownloadList.Clear();

                // Evaluated again after Clear with the same inputs. Only Success continues;
                // failures and cancels leave navigation to the catch blocks of
                // InternalCheckForUpdatesAsync.
                if (StoppedDownloadOutcome() == DataReleaseDownloadOutcome.Success)
                {
                    _logger.LogInformation($"HandleOnlineDataUpdateAsync :: Data update installed");

                    // Subscription info is loaded before the client info update, then the page
                    // navigates away.
                    await UpdateExtranet();
                    NavigateOnSucces();
                }
            }
            else
            {
                _logger.LogInformation($"HandleOnlineDataUpdateAsync :: Unable to start the data update process");

                _notificationDialogService.ShowDialog(Resources.Windows.Resource.AVAILABLE_UPDATES, $"{Resources.Windows.Resource.DOWNLOAD_NOT_ALLOWED_MOBILE_CONNECTION:G}{Environment.NewLine}{Resources.Windows.Resource.CHECK_CRS_PREFERENCES}", true, false, false, false);

                base.MessengerInstance.Send(new GenericMessage<PopToPreviousView>(new PopToPreviousView(this)));
            }
        }

        /// <summary>
        /// Non-administrators get an informational dialog, and its answer is returned as is. For
        /// administrators the answer is Yes without asking when the check ran at startup; otherwise
        /// a dialog shows the download size and connection advice.
        /// </summary>
        private MessageBoxResult ShowFullReleaseMessage(bool mobileDataEnabled)
        {
            if (_deviceHelperFunctions.IsUserAdministrator() == false)
            {

                return _notificationDialogService.ShowDialog(Resources.Windows.Resource.AVAILABLE_UPDATES, Resources.Windows.Resource.MESSAGE_NEW_FULL_DATABASE, false, true, false, false);

            }

            _statusReportProgress.Report(new DownloadStatusReport { Report = Resources.Windows.Resource.FULL_DATA_RELEASE_AVAILABLE });

            if (checkedForUpdatesOnStartup() == true)
            {
                return MessageBoxResult.Yes;
            }

            var builder = new StringBuilder();

            // TotalDownloadSize is converted to double and formatted by Utils.ConvertSize for the
            // message.
            builder.Append(string.Format(Resources.Windows.Resource.DOWNLOAD_COMPLETE_DB_REMOVE_CURRENT_DB, Utils.ConvertSize(Convert.ToDouble(_checkDataResult.TotalDownloadSize))));
            // With mobile data enabled the text only recommends Wi-Fi; with it disabled the text
            // says Wi-Fi is required.
            builder.Append($"{Environment.NewLine:G}{((mobileDataEnabled) ? Resources.Windows.Resource.WIFI_CONNECTION_RECOMMENDED : Resources.Windows.Resource.WIFI_CONNECTION_REQUIRED):G}");

            builder.Append($"{Environment.NewLine:G}{Resources.Windows.Resource.PROCESS_CAN_TAKE_A_WHILE:G}");


            // This dialog is shown with an empty title, unlike the other dialogs in this view
            // model.
            return _notificationDialogService.ShowDialog(string.Empty, builder.ToString(), true, true, false, false);
        }
        /// <summary>
        /// Unlike the full release path there is no administrator check: a startup check accepts
        /// automatically, and otherwise the user is asked with the release number.
        /// </summary>
        private MessageBoxResult ShowDataUpdateMessage()
        {
            var dialogResult = new MessageBoxResult();

            _statusReportProgress.Report(new DownloadStatusReport { Report = Resources.Windows.Resource.DATABASE_UPDATE_AVAILABLE });

            if (checkedForUpdatesOnStartup() == true)
            {
                dialogResult = MessageBoxResult.Yes;
            }
            else
            {
                 dialogResult = _notificationDialogService.ShowDialog(
                                Resources.Windows.Resource.CRS_CAMELCASE,
                                String.Format(Resources.Windows.Resource.DB_UPDATE_VERSION_AVAILABLE, _checkDataResult.DatabaseRelease)
                                + Environment.NewLine
                                + Resources.Windows.Resource.DOWNLOAD_UPDATES_NOW,
                                true, true, false, false);
            }

            return dialogResult;
        }

        /// <summary>
        /// Reports availability first, then asks with the software release number; the caller
        /// compares the result with Yes.
        /// </summary>
        private MessageBoxResult ShowSoftwareUpdateMessage()
        {
           _statusReportProgress.Report(new DownloadStatusReport { Report = Resources.Windows.Resource.SW_UPDATE_AVAILABLE });
           string message = string.Format(Resources.Windows.Resource.SW_UPDATE_VERSION_AVAILABLE, _checkSoftwareUpdateResult.SoftwareRelease)
                              + Environment.NewLine
                              + Resources.Windows.Resource.DOWNLOAD_UPDATES_NOW;

            return _notificationDialogService.ShowDialog(Resources.Windows.Resource.CRS_CAMELCASE, message, true, true, false, false);
        }

        /// <summary>
        /// Success needs the last status to be DOWNLOAD_READY and no cancellation requested.
        /// Otherwise a user cancel gives Cancelled, and everything else, including a network-loss
        /// cancel, gives Error. Example: READY with a cancelled token and the user flag unset gives
        /// Error.
        /// </summary>
        private DataReleaseDownloadOutcome StoppedDownloadOutcome()
        {
            if (StatusReport?.DownloadStatus == CRSDownloadStatus.DOWNLOAD_READY
                && !_cancellationTokenSource.IsCancellationRequested)
            {
                return DataReleaseDownloadOutcome.Success;
            }

            return _isCanceledByUser ? DataReleaseDownloadOutcome.Cancelled : DataReleaseDownloadOutcome.Error;
        }

        /// <summary>
        /// UNAVAILABLE or UNKNOWN cancels the running work. AVAILABLE reruns the check only after a
        /// recorded loss, so repeated AVAILABLE events do not start extra checks.
        /// </summary>
        private void HandleNetworkChanged(object sender, EventArgs e)
        {
            if (_networkStatusHelperFunctions.InternetAvailable == InternetAvailability.UNAVAILABLE || _networkStatusHelperFunctions.InternetAvailable == InternetAvailability.UNKNOWN)
            {
                IsConnectionLost = true;
                // A repeated loss event cancels a source that is already cancelled, which has no
                // further effect.
                _cancellationTokenSource.Cancel();


            }
            else if (_networkStatusHelperFunctions.InternetAvailable == InternetAvailability.AVAILABLE && IsConnectionLost)
            {
                // Set before the rerun so ProcessOnlineUpdateAsync skips the data dialog.
                _isConnectionBack = true;
                IsConnectionLost = false;
                // Dispatcher.Invoke returns when the lambda reaches its first incomplete await, so
                // the handler does not wait for the whole check to finish.
                Application.Current.Dispatcher.Invoke(async () => { await InternalCheckForUpdatesAsync(); });
            }
        }

        /// <summary>
        /// Asks the mediator for the previous page. Coming from update management pops back there;
        /// any other origin goes to the main menu.
        /// </summary>
        private void NavigateOnSucces()
        {
            if ((PageViewModelID)_crsMediatorService.Send("GetPreviousPage") == PageViewModelID.UPDATEMANAGEMENT_VIEWMODEL)
            {
                base.MessengerInstance.Send(new GenericMessage<PopToPreviousView>(new PopToPreviousView(this)));
            }
            else
            {
                _crsMediatorService.Notify("GoToMainMenu");
            }
        }

        private async Task UpdateExtranet()
        {
            await _activationHelperFunctions.Activation.LoadSubscriptionInfo();
            await _activationHelperFunctions.UpdateClientInfoExtranet();
        }

        /// <summary>
        /// True makes the data dialogs accept automatically; for a full release this applies only
        /// to administrators.
        /// </summary>
        private bool checkedForUpdatesOnStartup()
        {
            return _startArguments.CheckedForUpdatesOnStartup;
        }

        /// <summary>
        /// Cancel is allowed only while DOWNLOAD_IN_PROGRESS, and never before the first report
        /// when StatusReport is null.
        /// </summary>
        private bool CanExecuteCancel()
        {
            if (StatusReport == null)
                return false;

            return StatusReport.DownloadStatus switch
            {
                CRSDownloadStatus.DOWNLOAD_EMPTY => false,
                CRSDownloadStatus.DOWNLOAD_IN_PROGRESS => true,
                CRSDownloadStatus.DOWNLOAD_READY => false,
                CRSDownloadStatus.DOWNLOAD_PROCESSING => false,
                CRSDownloadStatus.DOWNLOAD_INSTALLED => false,
                CRSDownloadStatus.DOWNLOAD_CANCELED => false,
                _ => false,
            };
        }

        /// <summary>
        /// A check is allowed in the idle states EMPTY, READY and CANCELED and for unknown values.
        /// It is blocked while downloading, processing or installed, and before the first report.
        /// </summary>
        private bool CanExecuteCheck()
        {
            if (StatusReport == null)
                return false;

            return StatusReport.DownloadStatus switch
            {
                CRSDownloadStatus.DOWNLOAD_EMPTY => true,
                CRSDownloadStatus.DOWNLOAD_IN_PROGRESS => false,
                CRSDownloadStatus.DOWNLOAD_READY => true,
                CRSDownloadStatus.DOWNLOAD_PROCESSING => false,
                CRSDownloadStatus.DOWNLOAD_INSTALLED => false,
                CRSDownloadStatus.DOWNLOAD_CANCELED => true,
                _ => true,
            };
        }

        #endregion
    }
}
