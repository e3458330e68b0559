/*
 * Drives the screen where a user types a numeric CRS ID and gets back the matching vehicle. Each
 * edit of RecID re-validates the input, which also parses it into _rec_id, toggles submission and
 * clears stale results. SubmitCommand checks the subscription, looks the vehicle up through the
 * data access router via the lookup recorder, and lists it as a single entry. Tapping that entry,
 * or quick select in the preferences, copies the vehicle into the CRSVehicle singleton and asks
 * the mediator to open the graphics page. Submission and listing read Preferences, which
 * LoadingCommand loads.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public class CRSIDSelectionViewModel : ViewModelBase
    {        
        private readonly ILogger _logger;
        private readonly ICRSPreferenceService _preferenceService;

        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly INotificationDialogService _notificationDialogService;
        private readonly IDataAccessServiceRouter _dataAccessService;
        private readonly VehicleLookupRecorder _lookups;

        /// <summary>
        /// Numeric form of RecID, written by CanSubmit as a side effect of uint.TryParse and read
        /// by OnSubmit for the lookup; a failed parse leaves it at 0.
        /// </summary>
        private uint _rec_id = 0;
        /// <summary>
        /// True for the span of a submission; CanSubmit reports false while it is set.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Holds the activation settings passed to the subscription check and the QuickSelect
        /// switch read after a vehicle is listed.
        /// </summary>
        private CRSPreferences _preference;
        private bool _isSubmitButtonEnabled;
        private ObservableCollection<ManualSelectionItem> _crsVehicleList;

        #region Properties

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (value != _isBusy)
                {
                    _isBusy = value;
                    RaisePropertyChanged(nameof(IsBusy));
                }
            }
        }

        public CRSPreferences Preferences
        {
            get
            {
                return _preference;
            }

            set
            {
                if (value != _preference)
                {
                    _preference = value;
                    RaisePropertyChanged(nameof(Preferences));
                }
            }
        }

        public bool IsSubmitButtonEnabled
        {
            get
            {
                return _isSubmitButtonEnabled;
            }

            set
            {
                Set(ref _isSubmitButtonEnabled, value);
            }
        }

        public ObservableCollection<ManualSelectionItem> CrsVehicleList
        {
            get
            {
                return _crsVehicleList;
            }

            set
            {
                if (value != _crsVehicleList)
                {
                    _crsVehicleList = value;
                    RaisePropertyChanged(nameof(CrsVehicleList));
                }
            }
        }

        private string _recID;
        public string RecID
        {
            get
            {
                return _recID;
            }
            set
            {
                if (value != _recID)
                {
                    _recID = value;

                    // Recomputed on every edit, so "42" enables submission while "0", "-5" or
                    // "abc" disable it.
                    IsSubmitButtonEnabled = CanSubmit();
                    // Both commands' predicates depend on whether RecID is empty, so their enabled
                    // state is refreshed here.
                    ClearCommand.RaiseCanExecuteChanged();
                    ResetResultsCommand.RaiseCanExecuteChanged();
                    // Runs the reset, whose predicate only allows it when RecID is empty, so
                    // emptying the field also empties the results.
                    ResetResultsCommand.Execute(null);

                    RaisePropertyChanged(nameof(RecID));
                }
            }
        }

        public RelayCommand LoadingCommand { get; set; }
        public RelayCommand SubmitCommand { get; set; }
        public RelayCommand ClearCommand { get; }
        public RelayCommand ResetResultsCommand { get; }
        public RelayCommand<ManualSelectionItem> SelectedItemCommand { get; }

        #endregion

        #region Constructor

        public CRSIDSelectionViewModel(
            ILogger<CRSIDSelectionViewModel> logger,
            ICRSPreferenceService preferenceService,
            IActivationHelperFunctions activationFunctions,
            ICRSMediatorService crsMediatorService,
            INotificationDialogService notificationDialogService,
            IDataAccessServiceRouter dataAccessService,
            VehicleLookupRecorder lookups)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
            _lookups = lookups ?? throw new ArgumentNullException(nameof(lookups));

            LoadingCommand = new RelayCommand(OnLoaded);
            // RelayCommand takes a plain Action, so the async OnSubmit is wrapped in an async
            // lambda and the command returns before the lookup finishes.
            SubmitCommand = new RelayCommand(async () => await OnSubmit());
            // Setting RecID to empty also runs the setter's side effects: re-validation and
            // refreshing both command predicates.
            ClearCommand = new RelayCommand(() =>
            {
                CrsVehicleList.Clear();
                RecID = string.Empty;
            }, () => !string.IsNullOrEmpty(RecID));

            ResetResultsCommand = new RelayCommand(() =>
            {
                CrsVehicleList.Clear();
            }, () => string.IsNullOrEmpty(RecID));

            SelectedItemCommand = new RelayCommand<ManualSelectionItem>(OnItemTapped);

            // Created last; ClearCommand and ResetResultsCommand clear this list and expect it to
            // exist.
            CrsVehicleList = new ObservableCollection<ManualSelectionItem>();
        }

        #endregion

        #region Private Methods

        private void OnLoaded()
        {
            Preferences = _preferenceService.Load();

            // Evaluated with whatever RecID already holds, so a value entered earlier is
            // re-checked once preferences are in place.
            IsSubmitButtonEnabled = CanSubmit();
        }

        //Validate if the entered CRS ID is an unsigned integer
        private bool CanSubmit()
        {
            bool _canSubmit = false;

            // Whitespace-only input skips parsing, and zero is rejected although it parses, so
            // only 1 to 4294967295 passes; "4294967296" fails the parse.
            if (!string.IsNullOrWhiteSpace(_recID))
                _canSubmit = uint.TryParse(_recID, out _rec_id) && _rec_id > 0;

            // Submission stays disabled while a previous lookup is busy.
            return _canSubmit && !IsBusy;
        }

        // When a manual selection item corresponding to a vehicle is tapped
        // load that vehicle's information on the graphics page 
        private void OnItemTapped(ManualSelectionItem? tappedItem)
        {
            if (tappedItem == null)
                return;

            // Items outside the license only raise a warning and do not navigate.
            if (!tappedItem.IsIncludedInLicense)
            {
                string warningMessage = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
                ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage);
                return;
            }

            // Only Vehicle payloads navigate; the record id and authorization flag go into the
            // shared CRSVehicle singleton before the mediator message is sent.
            if (tappedItem.ItemObject is Vehicle vehicle)
            {
                CRSVehicle.Instance.ModelRecId = vehicle.ModelRecId;
                CRSVehicle.Instance.IsAuthorizedForRescueSheet = vehicle.IsAuthorizedForRescueSheet;
                _crsMediatorService.Notify("GoToVehicleGraphics", null);
            }
        }

        private async Task OnSubmit()
        {
            IsBusy = true;

            // Loads subscription info; any non-zero code is turned into a CRSException carrying
            // that code.
            int _queryResult = await _activationHelperFunctions
                .InitialiseActivationObject(
                    ActivationInformationStoreType.XML,
                    Source.OFFLINE,
                    Preferences)
                .LoadSubscriptionInfo();

            if (_queryResult != 0)
            {
                throw CRSException.Create(_queryResult);
            }

            // Earlier results are dropped before the new lookup, so each submission shows only its
            // own result.
            CrsVehicleList.Clear();

            Vehicle? _vehicle = null;

            // _rec_id comes from the last CanSubmit parse; zero means invalid and raises error
            // 12001.
            if (_rec_id > 0)
            {
                // The data access call is handed to the recorder as a delegate, tagged with the
                // CrsId lookup method.
                _vehicle = await _lookups.TrackVehicleAsync(
                    VehicleLookupMethod.CrsId,
                    () => _dataAccessService.GetVehicleByCrsId(_rec_id));
            }
            else
            {
                throw CRSException.Create((int)Errors.CRSIDSELECTIONVIEWMODEL_SUBMITCRSID_INVALID_REC_ID);
            }

            // A null vehicle means no match, reported as a warning that suggests another search
            // method.
            if (_vehicle == null)
            {
                string warningMessage = Resource.NO_MATCH_FOUND + " " + Resource.MSG_TRY_ANOTHER_SEARCH_METHOD;
                ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage);
            }
            else
            {
                await LoadCrsVehicleList(_vehicle);
            }

            IsBusy = false;
        }

        private async Task LoadCrsVehicleList(Vehicle vehicle)
        {
            if (vehicle != null)
            {
                // Subscription info is loaded again here, with the same non-zero-to-exception rule
                // as OnSubmit.
                int _queryResult = await _activationHelperFunctions.InitialiseActivationObject(
                                    ActivationInformationStoreType.XML,
                                    Source.OFFLINE,
                                    Preferences).LoadSubscriptionInfo();

                if (_queryResult != 0)
                {
                    throw CRSException.Create(_queryResult);
                }

                // Mutates the vehicle itself, so the caption is in place before the item's
                // description is built from it.
                if (string.IsNullOrEmpty(vehicle.VehicleModelInfo.ModelInfoName))
                {
                    vehicle.VehicleModelInfo.ModelInfoName = Resource.EMPTY_MODEL_INFO_CAPTION;
                }
                        
                // The list is bound to the view and this code runs after awaits, so the add is
                // marshalled onto the UI dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    CrsVehicleList.Add(new ManualSelectionItem()
                    {
                        ItemObject = vehicle,
                        ItemDescription = vehicle.ToString(),
                        IsIncludedInLicense = vehicle.IsAuthorizedForRescueSheet
                    });
                });

                // Quick select skips the tap and acts as OnItemTapped would: navigate when
                // authorized, warn otherwise.
                if (_preference.QuickSelect)
                {
                    if (vehicle.IsAuthorizedForRescueSheet)
                    {
                        CRSVehicle.Instance.ModelRecId = vehicle.ModelRecId;
                        CRSVehicle.Instance.IsAuthorizedForRescueSheet = vehicle.IsAuthorizedForRescueSheet;
                        _crsMediatorService.Notify("GoToVehicleGraphics", null);
                    }
                    else
                    {
                        string warningMessage = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
                        ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage);
                    }
                }
            }
        }

        private void ShowWarning(string warningTitle, string warningMessage)
        {
            // Blank messages are dropped; the dialog itself is shown on the UI thread.
            if (!string.IsNullOrWhiteSpace(warningMessage))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    _notificationDialogService!.ShowDialog(warningTitle, warningMessage);
                });
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Codes passed to CRSException.Create; the second member takes 12002 implicitly.
        /// </summary>
        private enum Errors
        {
            CRSIDSELECTIONVIEWMODEL_SUBMITCRSID_INVALID_REC_ID = 12001,
            CRSIDSELECTIONVIEWMODEL_CANSUBMIT_REC_ID_NOT_INT
        }

        #endregion
    }
}
