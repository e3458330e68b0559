/*
 * Shows a dispatch-center list of vehicle registration results and keeps it current, through
 * manual refreshes and a 60-second countdown run by a DispatcherTimer on the UI dispatcher.
 * OnLoadedAsync must run first because it loads the Preferences that RefreshForUpdatesAsync reads.
 * A refresh checks service reachability and the online-services setting, fetches items through
 * DCResults, and rebuilds the grouped list on the UI thread. When it ends, it starts the periodic
 * countdown unless that countdown is already running or was cancelled. _cts, _periodicCheck and
 * IsBusy are shared by manual, timer-driven and page-load refreshes. Tapping an item opens the
 * vehicle graphics for a single match or the VRS result list for several.
 */
using CRS.Fennozo.Resources.Windows;
using DynamicData;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Models.VRS;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.CRSSubscription;
using com.fennozo.DrasaZo.Models;
using com.fennozo.BriviDex.Models.VRSReply;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public class DispatchCenterResultsViewModel : ViewModelBase
    {
        private readonly ILogger _logger;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly INotificationDialogService _notificationDialogService;
        private readonly IDataAccessServiceRouter _dataAccessService;
        /// <summary>
        /// Null until OnLoadedAsync loads it; RefreshForUpdatesAsync and
        /// NavigateVehicleGraphicAsync dereference it, so both need a completed load first.
        /// </summary>
        private CRSPreferences Preferences;
        /// <summary>
        /// A new timer is created each time the countdown starts; StopPeriodicCheck and the tick
        /// handler stop it.
        /// </summary>
        private DispatcherTimer? _timer;
        /// <summary>
        /// Set once the countdown starts; after that, the online-services-disabled warning appears
        /// only for refreshes started with the button.
        /// </summary>
        private volatile bool _silentCheckRunning;
        /// <summary>
        /// True while the countdown runs. It stops a second countdown from being created, and
        /// clearing it makes the next tick stop the timer.
        /// </summary>
        private volatile bool _periodicCheck;
        /// <summary>
        /// Shared by every refresh. StopPeriodicCheck cancels it and sets it to null, which
        /// OnLoadedAsync reads as meaning the user stopped checking.
        /// </summary>
        private CancellationTokenSource? _cts;
        private readonly TimeSpan _initialCountdown = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Set by a manual refresh so that the next timer tick starts the countdown again from 60
        /// seconds.
        /// </summary>
        private volatile bool _mustResetCountDown;
        private ObservableCollection<DCSelectionItem> _dcRegistrationListItems;
        private ICollectionView? _dcRegistrationCollectionView;
        private bool _isRefreshingForUpdates;
        private string _refreshCountDown;
        private bool _isInitializing;

        public ObservableCollection<DCSelectionItem> DCRegistrationListItems
        {
            get => _dcRegistrationListItems;
            set => Set(ref _dcRegistrationListItems, value);
        }

        public ICollectionView? DCRegistrationCollectionView
        {
            get => _dcRegistrationCollectionView;
            set => Set(ref _dcRegistrationCollectionView, value);
        }

        /// <summary>
        /// Bound busy state; it also drives CanCancel and CanRefresh for the two commands.
        /// </summary>
        public bool IsRefreshingForUpdates
        {
            get => _isRefreshingForUpdates;
            set
            {
                if (value != _isRefreshingForUpdates)
                {
                    // Sent before Set so that _isRefreshingForUpdates still holds the old value;
                    // recipients get a change notification under the name "IsBusy".
                    MessengerInstance.Send(new PropertyChangedMessage<bool>(_isRefreshingForUpdates, value, "IsBusy"));
                    Set(ref _isRefreshingForUpdates, value);
                }
            }
        }

        public string RefreshCountDown
        {
            get => _refreshCountDown;
            set => Set(ref _refreshCountDown, value);
        }

        public bool IsInitializing
        {
            get => _isInitializing;
            set => Set(ref _isInitializing, value);
        }

        /// <summary>
        /// Guards the fetch so a timer-driven refresh on the thread pool and a manual one do not
        /// fetch at the same time.
        /// </summary>
        private bool IsBusy { get; set; }

        private bool CanRefresh() => !IsRefreshingForUpdates;

        public RelayCommand LoadingCommand { get; set; }
        public RelayCommand CheckForUpdatesCommand { get; }
        public RelayCommand CancelCommand { get; }
        public RelayCommand<DCSelectionItem> SelectedItemCommand { get; }

        public event EventHandler? RefreshFinished;
        public event EventHandler? RefreshStarted;

        /// <summary>
        /// Every dependency is required; any null argument throws ArgumentNullException before the
        /// commands are built.
        /// </summary>
        public DispatchCenterResultsViewModel(
            ILogger<DispatchCenterResultsViewModel> logger,
            ICRSPreferenceService preferenceService,
            IActivationHelperFunctions activationFunctions,
            IHttpClientFactory httpClientFactory,
            IDeviceHelperFunctions deviceHelperFunctions,
            ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService,
            INotificationDialogService notificationDialogService,
            ICRSMediatorService crsMediatorService,
            IDataAccessServiceRouter dataAccessService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            _activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            _checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));

            LoadingCommand = new RelayCommand(async() => await OnLoadedAsync());
            SelectedItemCommand = new RelayCommand<DCSelectionItem>(async (arg) =>
            {
                await OnItemTappedAsync(arg);
            });
            // CanRefresh and CanCancel are opposites, so at any moment only one of Refresh and
            // Cancel is enabled.
            CheckForUpdatesCommand = new RelayCommand(async () => await RefreshForUpdatesAsync(true), CanRefresh);
            CancelCommand = new RelayCommand(OnCancel, CanCancel);
            DCRegistrationListItems = new ObservableCollection<DCSelectionItem>();
        }

        /// <summary>
        /// Both events are raised with a null sender and null arguments.
        /// </summary>
        public void OnRefreshFinished() => RefreshFinished?.Invoke(null, null);

        public void OnRefreshStarted() => RefreshStarted?.Invoke(null, null);

        /// <summary>
        /// Null items are ignored, and so are items whose ItemObject is not a VehicleResult. Items
        /// outside the license only show a warning.
        /// </summary>
        private async Task OnItemTappedAsync(DCSelectionItem dcSelectionItem)
        {
            if (dcSelectionItem == null)
                return;

            if (!dcSelectionItem.IsIncludedInLicense)
            {
                var message = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
                ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, message);
                return;
            }

            if (dcSelectionItem.ItemObject != null)
            {
                // Get the Object
                var item = dcSelectionItem.ItemObject;
                // If the item is a VehicleResult
                if (item is VehicleResult vehicleResult)
                {
                    // Check Quantity of Results
                    if (vehicleResult.CRSQuantity == 1)
                    {
                        // Built for a single match only; registration number, fuel type and weight
                        // come from the tapped item.
                        var vehicleRegistrationInfo = new VehicleRegistrationInfo
                        {
                            FuelType = dcSelectionItem.FuelType,
                            RegNr = dcSelectionItem.RegNr,
                            WeightInKg = dcSelectionItem.WeightInKg
                        };
                        // Single() throws unless CRSResults has exactly one entry. An unparseable
                        // version string leaves VehicleGraphicUpdVersion unset, while for example
                        // "2.1.0" becomes Version 2.1.0.
                        if (Version.TryParse(vehicleResult.CRSResults.Single().CRSFileVersion, out var crsFileVersion))
                        {
                            vehicleRegistrationInfo.VehicleGraphicUpdVersion = crsFileVersion;
                        }
                        // Invoke with an async lambda returns the lambda's Task, so the outer
                        // await waits for the whole navigation.
                        await Application.Current.Dispatcher.Invoke(async () =>
                        {
                            await NavigateVehicleGraphicAsync(vehicleResult.CRSResults.Single(), vehicleRegistrationInfo);
                        });
                    }
                    else
                    {
                        // Display results
                        NavigateToVrsResult(dcSelectionItem, vehicleResult);
                    }
                }
            }
        }

        /// <summary>
        /// Any warning from the result is shown first; then the page change is requested and the
        /// result is sent to VrsResultInfo recipients together with the tapped registration number.
        /// </summary>
        private void NavigateToVrsResult(DCSelectionItem dcSelectionItem, VehicleResult vehicleResult)
        {
            var warningMessage = VRSFunctions.GetVehicleResultWarning(vehicleResult);
            if (!string.IsNullOrWhiteSpace(warningMessage))
            {
                showWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage);
            }

            // Change/ navigate to VRSResultsPage
            _crsMediatorService.Notify("GoToVrsResult", null);
            var vrsResultInfo = new VrsResultInfo
            {
                vehicleResult = vehicleResult,
                regNr = dcSelectionItem.RegNr
            };
            MessengerInstance.Send(new GenericMessage<VrsResultInfo>(vrsResultInfo));
        }

        #region Download Process

        private async Task OnLoadedAsync()
        {
            // Set initialization before anything else, so there would be no initial data flash in the UI
            if (!DCRegistrationListItems.Any())
            {
                IsInitializing = true;
            }

            // Load Preferences
            this.Preferences = _preferenceService.Load();

            // Check If first time entering
            if (!IsRefreshingForUpdates)
            {
                await RefreshForUpdatesAsync();
            }

            // _periodicCheck flag get updated right after successful manual refresh in the end
            // start silent update if not manual refresh triggered silent update or page is reloaded, and not cancelled meanwhile
            if (!_periodicCheck && _cts != null)
            {
                // _cts is null only after StopPeriodicCheck, so a stopped countdown stays stopped
                // across page reloads.
                await CheckForNewRegistrationsAsync();
            }

            UpdateTitle();
            UpdateFooter();

            // Try disable initialization in the end with all necessary showing done
            IsInitializing = false;
        }

        /// <summary>
        /// CanExecute for CancelCommand: cancelling is possible only while a refresh is marked as
        /// running.
        /// </summary>
        private bool CanCancel() => IsRefreshingForUpdates;

        /// <summary>
        /// Does nothing if checking was already stopped.
        /// </summary>
        private void OnCancel()
        {
            if (_cts != null)
            {
                StopPeriodicCheck();
                CanCancel();
                CanRefresh();
            }
        }

        /// <summary>
        /// Public and safe to call again: once _cts is null, later calls do nothing. Setting
        /// IsRefreshingForUpdates to false also sends the "IsBusy" message.
        /// </summary>
        public void StopPeriodicCheck()
        {
            if (_cts != null)
            {
                _logger.LogInformation("Canceling...");
                _timer?.Stop();
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
                // Clearing the flag also makes any tick still queued stop the timer, and it lets a
                // later refresh start a new countdown.
                _periodicCheck = false;
                IsRefreshingForUpdates = false;
            }
        }

        /// <summary>
        /// Starts the countdown only when none is running, so repeated calls do not stack timers.
        /// The method returns right after starting the timer and does not wait for ticks.
        /// </summary>
        private async Task CheckForNewRegistrationsAsync()
        {
            _cts ??= new CancellationTokenSource();

            if (!_periodicCheck)
            {
                _periodicCheck = true;
                _logger.LogInformation("CheckForNewRegistrations initial wait expired, start countdown");
                _silentCheckRunning = true;

                try
                {
                    var countDown = _initialCountdown;
                    // The one-second tick runs on the UI dispatcher. Because the closure keeps its
                    // own countDown, each timer has a separate countdown.
                    _timer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, (sender, args) =>
                    {
                        // A manual refresh asks for this reset. The new value is shown on this
                        // same tick, so the display jumps back to 00:01:00.
                        if (_mustResetCountDown)
                        {
                            countDown = _initialCountdown;
                            _mustResetCountDown = false;
                        }

                        // Shows the current value and then subtracts one second. From 60 seconds,
                        // the first tick shows "00:01:00" and leaves 59; the 60th tick shows
                        // "00:00:01" and leaves zero.
                        countDown = UpdateScreen(countDown);

                        if (!_periodicCheck)
                        {
                            _timer.Stop();
                            _logger.LogInformation("CheckForNewRegistrations stops");
                            return;
                        }

                        // When zero is reached, a refresh starts in the background and the
                        // countdown goes back to 60, so a refresh starts about every 60 ticks.
                        if (countDown == TimeSpan.Zero)
                        {
                            Execute();
                            countDown = ResetTimer(_initialCountdown);
                        }
                    }, Application.Current.Dispatcher);

                    if (!_timer.IsEnabled)
                        _timer.Start();
                }
                catch (TaskCanceledException ex)
                {
                    LogExceptionInformation(ex);
                }
                catch (OperationCanceledException ex)
                {
                    LogExceptionInformation(ex);
                }
            }
        }

        /// <summary>
        /// Uses the TimeSpan "c" format, so 60 seconds shows as "00:01:00". The footer is resent on
        /// every tick.
        /// </summary>
        private TimeSpan UpdateScreen(TimeSpan countDown)
        {
            RefreshCountDown = countDown.ToString("c");
            countDown = countDown.Add(TimeSpan.FromSeconds(-1));
            UpdateFooter();

            return countDown;
        }

        /// <summary>
        /// Fire-and-forget: the tick handler does not wait for the refresh, and IsBusy keeps
        /// overlapping fetches apart.
        /// </summary>
        private void Execute()
        {
            Task.Run(async () =>
            {
                _logger.LogInformation("Checking for new registrations");
                await RefreshForUpdatesAsync();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Stopping and restarting the timer starts a full one-second interval again from the
        /// reset.
        /// </summary>
        private TimeSpan ResetTimer(TimeSpan initialCountDown)
        {
            _timer.Stop();
            var countDown = initialCountDown;
            _timer.Start();
            return countDown;
        }

        /// <summary>
        /// Used for manual, page-load and timer refreshes. It marks the refresh as running, stops
        /// early when the service cannot be reached or online services are off, and otherwise
        /// fetches and shows items. At the end it starts the countdown if none is running and the
        /// token was not cancelled.
        /// </summary>
        private async Task RefreshForUpdatesAsync(bool isRefreshButtonPressed = false)
        {
            UpdateRefreshButtonState(true);

            // set manual trigger flag
            if (isRefreshButtonPressed)
            {
                _mustResetCountDown = true;
            }

            // Reuses the shared source if one exists, so StopPeriodicCheck during the fetch
            // cancels the wait below.
            var token = (_cts ??= new CancellationTokenSource()).Token;

            if (!await _checkFennozoServiceReachabilityBusinessService.ExecuteAsync("VRS service"))
            {
                showWarning(Resource.NO_CONNCECTION,
                            $"{Resource.NO_INTERNET_CONNECTION}{Environment.NewLine}{Resource.INTERNET_CONNECTION_IS_REQUIRED}{Environment.NewLine}{Resource.ESTABLISH_INTERNET_CONNECTION}");

                IsRefreshingForUpdates = false;
            }
            else if (!Preferences.OnlineServicesEnabled)
            {
                // Timer refreshes stay quiet once the countdown has started; the button still
                // shows the warning.
                if (!_silentCheckRunning || isRefreshButtonPressed)
                    showWarning(Resource.ONLINE_SERVICES_DISABLED, Resource.ENABLE_ONLINE_SERVICE_VEHICLE_REQUEST);
                UpdateRefreshButtonState(false);
            }
            else
            {
                try
                {
                    // If a fetch is already running, this call skips fetching but still updates
                    // the footer state.
                    if (!IsBusy)
                    {
                        IsBusy = true;
                        ObservableCollection<DCSelectionItem> items;

                        var dcResults = new DCResults(_preferenceService, _activationHelperFunctions, _httpClientFactory, _checkFennozoServiceReachabilityBusinessService, _deviceHelperFunctions, _dataAccessService);
                        // WaitAsync stops only the waiting, not GetDcResults itself. Cancellation
                        // surfaces as OperationCanceledException and is only logged.
                        items = await dcResults.GetDcResults().WaitAsync(token);

                        // An empty result leaves the current list and title unchanged.
                        if (items.Any())
                        {
                            OnRefreshStarted();
                            // item list changes  in the UI thread 
                            Application.Current.Dispatcher.Invoke(() => ShowResultsAsync(items));
                            OnRefreshFinished();
                        }

                        UpdateFooter();
                    }
                }
                catch (TaskCanceledException ex)
                {
                    LogExceptionInformation(ex);

                }
                catch (OperationCanceledException ex)
                {
                    LogExceptionInformation(ex);
                }
                catch (Exception exception)
                {
                    // Any other failure is wrapped with code 43201 and thrown again, after the
                    // finally block clears IsBusy.
                    throw CRSException.Create((int)Errors.DISPATCHCENTERRESULTSVIEWMODEL_REFRESHFORUPDATES_EXCEPTION, exception);
                }
                finally
                {
                    IsBusy = false;
                }
            }

            UpdateRefreshButtonState(false);
            // Runs after every outcome, including an unreachable service. A cancelled token means
            // the user stopped checking, so no new countdown is started.
            if (!_periodicCheck && !token.IsCancellationRequested)
            {
                _cts = new CancellationTokenSource();
                await CheckForNewRegistrationsAsync();
            }
        }

        /// <summary>
        /// Sets the busy state. CanExecute is read through the command predicates.
        /// </summary>
        private void UpdateRefreshButtonState(bool isRefreshingForUpdates)
        {
            IsRefreshingForUpdates = isRefreshingForUpdates;
            CanCancel();
            CanRefresh();
        }

        /// <summary>
        /// Replaces the whole list instead of merging into it.
        /// </summary>
        private void ShowResultsAsync(ObservableCollection<DCSelectionItem> groupedResults)
        {
            DCRegistrationListItems.Clear();
            // Keeps the last 100 items in reverse order; for items 1 to 150 the list shows 150
            // down to 51.
            DCRegistrationListItems.AddOrInsertRange(groupedResults.Reverse().Take(100), 0);

            // The title count is the shown count, so it never exceeds 100.
            com.fennozo.CRS.Windows.Models.DCResults.TotalQtyDcResults = DCRegistrationListItems.Count;
            UpdateTitle();

            // The default view of the same collection is the same object each time, so the groups
            // are cleared before "DCGroup" is added again to avoid duplicate grouping.
            DCRegistrationCollectionView = CollectionViewSource.GetDefaultView(DCRegistrationListItems);
            DCRegistrationCollectionView.GroupDescriptions.Clear();
            DCRegistrationCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("DCGroup"));
        }
        #endregion Download Process

        /// <summary>
        /// Sends the footer as four strings: left text, right text, left colour, right colour.
        /// </summary>
        private void UpdateFooter()
        {
            string headerLeftText = "";
            string headerRightText = "";
            List<string> messageToList = new List<string>();
            string colorLeftCode = "White";
            string colorRightCode = "Yellow";

            // While the countdown runs, the footer shows the next-refresh countdown; otherwise it
            // shows the last refresh time.
            if (_periodicCheck)
            {
                headerLeftText = Resource.SHARED_VEHICLE_RESULTS_NEXT_REFRESH ?? "";
                headerRightText = this.RefreshCountDown ?? "";
                messageToList = [headerLeftText, headerRightText, colorLeftCode, colorRightCode];
            }
            else
            {
                headerLeftText = Resource.SHARED_VEHICLE_RESULTS_LAST_REFRESH ?? "";
                // Formatted with the "f" pattern (long date, short time) in the resource culture;
                // empty when no refresh has completed yet.
                headerRightText = CRS.Windows.Models.DCResults.LastRefreshTime.HasValue ? CRS.Windows.Models.DCResults.LastRefreshTime.Value.ToString("f", Resource.Culture.DateTimeFormat) : string.Empty;
                messageToList = [headerLeftText, headerRightText, colorLeftCode, colorRightCode];
            }

            // Tagged with the page id so only recipients registered for this page receive it.
            var message = new GenericMessage<List<string>>(PageViewModelID.DC_RESULTS_SELECTION_VIEWMODEL, messageToList);
            MessengerInstance.Send(message);
        }

        /// <summary>
        /// Shows the dialog on the calling thread. ShowWarning below does the same through the UI
        /// dispatcher. Both skip blank messages.
        /// </summary>
        private void showWarning(string warningTitle, string warningMessage)
        {
            if (!string.IsNullOrWhiteSpace(warningMessage))
            {
                _notificationDialogService.ShowDialog(warningTitle, warningMessage, true, false, true, false);
            }
        }

        /// <summary>
        /// Formats the count of results into the menu title resource and sends it under the page
        /// id.
        /// </summary>
        private void UpdateTitle()
        {
            string title = string.Format(Resource.MENU_ITEM_SHARED_VEHICLE_RESULTS_LIST_COUNT, CRS.Windows.Models.DCResults.TotalQtyDcResults);
            var message = new GenericMessage<string>(PageViewModelID.DC_RESULTS_SELECTION_VIEWMODEL, title);
            MessengerInstance.Send(message);
        }

        /// <summary>
        /// Logs the message and one level of inner exception at Information level; null is ignored.
        /// </summary>
        private void LogExceptionInformation(Exception? ex)
        {
            if (ex != null)
            {
                _logger.LogInformation(ex.Message);
                if (ex.InnerException != null)
                {
                    _logger.LogInformation(ex.InnerException.Message);
                }
            }
        }

        /// <summary>
        /// Loads subscription info first, then reuses the current vehicle if it is the same, and
        /// otherwise looks it up, checks authorization and stores it in CRSVehicle.Instance before
        /// navigating.
        /// </summary>
        private async Task NavigateVehicleGraphicAsync(CRSResult crsResult, VehicleRegistrationInfo vehicleRegistrationInfo)
        {
            var activation = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.OFFLINE, Preferences);

            var errorResult = await activation.LoadSubscriptionInfo();
            // A nonzero result is an error code and is thrown as a CRSException with that code.
            if (errorResult != 0)
            {
                throw CRSException.Create(errorResult);
            }

            // The same record and registration number are already loaded, so the page opens
            // without a new lookup.
            if (Models.CRSVehicle.Instance != null && crsResult.RecId == Models.CRSVehicle.Instance.ModelRecId && Models.CRSVehicle.Instance.VehicleRegInfo != null && vehicleRegistrationInfo.RegNr == Models.CRSVehicle.Instance.VehicleRegInfo.RegNr)
            {
                _crsMediatorService.Notify("GoToVehicleGraphics", null);
                return;
            }

            // This lookup cannot be cancelled; a null result leads to the no-match warning.
            CRSGlobals.Models.Vehicle? vehicle = await GetCrsVehicleInfoAsync(crsResult.RecId, CancellationToken.None);
            if (vehicle != null)
            {
                if (!vehicle.IsAuthorizedForRescueSheet)
                {
                    string warningMessage = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;

                    ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage);
                    return;
                }

                // The shared vehicle state is filled in before navigation so that the graphics
                // page reads the new vehicle.
                Models.CRSVehicle.Instance.ModelRecId = crsResult.RecId;
                Models.CRSVehicle.Instance.VehicleRegInfo = vehicleRegistrationInfo;
                Models.CRSVehicle.Instance.IsAuthorizedForRescueSheet = vehicle.IsAuthorizedForRescueSheet;

                _crsMediatorService.Notify("GoToVehicleGraphics", null);
            }
            else
            {
                showWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, Resource.NO_MATCH_FOUND);
            }
        }

        /// <summary>
        /// Any data-access failure becomes a CRSException with code 43205. A null vehicle is passed
        /// on despite the non-null return type, and the caller checks for it.
        /// </summary>
        public async Task<CRSGlobals.Models.Vehicle> GetCrsVehicleInfoAsync(uint RecID, CancellationToken cancellationToken)
        {
            try
            {
                var vehicle = await _dataAccessService.GetVehicleByCrsId(RecID, null, cancellationToken);
                return vehicle!;
            }
            catch (Exception ex)
            {
                throw CRSException.Create((int)Errors.DISPATCHCENTERRESULTSVIEWMODEL_GETCRSVEHICLEINFO_EXCEPTION, ex);
            }
        }

        /// <summary>
        /// Marshals the dialog onto the UI dispatcher so it can be called from background work;
        /// blank messages are skipped.
        /// </summary>
        private void ShowWarning(string warningTitle, string warningMessage)
        {
            if (!string.IsNullOrWhiteSpace(warningMessage))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _notificationDialogService.ShowDialog(warningTitle, warningMessage, true, false, true, false);
                });
            }
        }

        /// <summary>
        /// Error codes given to CRSException.Create; the refresh and vehicle-lookup wrappers use
        /// 43201 and 43205.
        /// </summary>
        private enum Errors
        {
            DISPATCHCENTERRESULTSVIEWMODEL_REFRESHFORUPDATES_EXCEPTION = 43201,
            DISPATCHCENTERRESULTSVIEWMODEL_SHOWRESULTS_DCREGISTRATIONLISTITEMSREMOVE_EXCEPTION = 43202,
            DISPATCHCENTERRESULTSVIEWMODEL_ONITEMTAPPED_DATABASE_EXCEPTION = 43203,
            DISPATCHCENTERRESULTSVIEWMODEL_ONITEMTAPPED_DBVEHICLE_IS_NULL = 43204,
            DISPATCHCENTERRESULTSVIEWMODEL_GETCRSVEHICLEINFO_EXCEPTION = 43205,
        }
    }
}
