/*
 * Lets the user look up vehicles by a typed OEM ID and pick one to open its graphics. Each edit of
 * OemID re-validates the text, rewrites nine plain digits into the dashed NN-NNN-NNNN form, and
 * recomputes whether submit is enabled. Submitting runs the lookup through VehicleLookupRecorder,
 * loads subscription info and fills CrsVehicleList on the UI thread. With QuickSelect on and
 * exactly one hit, it goes straight to vehicle graphics. Choosing a vehicle stores its id and
 * authorisation in the shared CRSVehicle.Instance before the mediator is asked to navigate.
 * LoadingCommand must run before a submit that finds vehicles, because the QuickSelect check reads
 * the preferences it loads.
 */
#pragma warning disable IDE0130
#pragma warning disable CA1304 // Specify CultureInfo

using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace com.fennozo.CRS.Windows.ViewModels;

public class OEMIDSelectionViewModel : ViewModelBase
{
    private readonly ILogger _logger;
    private readonly ICRSPreferenceService _preferenceService;
    private readonly IActivationHelperFunctions _activationHelperFunctions;
    private readonly ICRSMediatorService _crsMediatorService;
    private readonly INotificationDialogService _notificationDialogService;
    private readonly IDataAccessServiceRouter _dataAccessService;
    private readonly VehicleLookupRecorder _lookups;

    /// <summary>
    /// Error codes local to this view model; the single value goes to CRSException.Create when a
    /// submit reaches the lookup with a blank ID.
    /// </summary>
    private enum Errors : int
    {
        OEMIDSELECTIONVIEWMODEL_SUBMITOEMID_INVALID_OEM_ID = 16001
    }

    private bool _isBusy;
    /// <summary>
    /// True while a submit runs. canSubmit folds it in, but the button state is only recomputed on
    /// load and on an ID edit.
    /// </summary>
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            if (value != _isBusy)
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }
    }

    /// <summary>
    /// Filled by OnLoadedAsync. LoadCrsVehicleList passes it to the activation object and reads its
    /// QuickSelect flag, so it is null until LoadingCommand has run.
    /// </summary>
    private CRSPreferences? _preference;
    public CRSPreferences? Preferences
    {
        get => _preference;
        set
        {
            if (value != _preference)
            {
                _preference = value;
                RaisePropertyChanged("Preferences");
            }
        }
    }

    private bool _isSubmitButtonEnabled;
    public bool IsSubmitButtonEnabled
    {
        get => _isSubmitButtonEnabled;
        set => Set(ref _isSubmitButtonEnabled, value);
    }

    private ObservableCollection<ManualSelectionItem>? _crsVehicleList;
    public ObservableCollection<ManualSelectionItem>? CrsVehicleList
    {
        get => _crsVehicleList;
        set
        {
            if (value != _crsVehicleList)
            {
                _crsVehicleList = value;
                RaisePropertyChanged("CrsVehicleList");
            }
        }
    }

    /// <summary>
    /// Backing text for OemID; ValidateOemID reads it and may replace it through the property.
    /// </summary>
    private string _oemID = "";
    public string OemID
    {
        get => _oemID;
        // The equality check also ends the re-entrant call made when validation reformats the
        // text. Typing 123456789 stores it and canSubmit calls ValidateOemID, which sets OemID to
        // 12-345-6789. That inner call stores and validates the dashed form. The outer call then
        // continues and reports true.
        set
        {
            if (value != _oemID)
            {
                _oemID = value;
                IsSubmitButtonEnabled = canSubmit();
                ClearCommand.RaiseCanExecuteChanged();
                ResetResultsCommand.RaiseCanExecuteChanged();
                // Results listed for an earlier ID are dropped through ResetResultsCommand, whose
                // can-execute predicate holds only while the ID is empty.
                ResetResultsCommand.Execute(null);
                RaisePropertyChanged("OemID");
            }
        }
    }

    public RelayCommand LoadingCommand { get; set; }
    public RelayCommand SubmitCommand { get; set; }
    public RelayCommand ClearCommand { get; }
    public RelayCommand ResetResultsCommand { get; }
    public RelayCommand<ManualSelectionItem> SelectedItemCommand { get; }

    public OEMIDSelectionViewModel(
            ILogger<OEMIDSelectionViewModel> logger,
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

        // OnLoadedAsync is synchronous, so preferences are loaded and the button state is set
        // before the command returns.
        LoadingCommand = new RelayCommand(() =>
        {
            OnLoadedAsync();
        });

        // The command has no can-execute predicate, so a blocked submit relies on
        // IsSubmitButtonEnabled in the view; OnSubmit also validates again itself.
        SubmitCommand = new RelayCommand(async () =>
        {
            await OnSubmit();
        });

        // Enabled only while there is text. It empties the results and then the ID, and that
        // assignment runs the OemID setter's revalidation.
        ClearCommand = new RelayCommand(() =>
        {
            CrsVehicleList.Clear();
            OemID = string.Empty;
        }, () => !string.IsNullOrEmpty(OemID));

        ResetResultsCommand = new RelayCommand(() =>
        {
            CrsVehicleList.Clear();
        }, () => string.IsNullOrEmpty(OemID));

        SelectedItemCommand = new RelayCommand<ManualSelectionItem>((arg) =>
        {
            onItemTapped(arg);
        });

        CrsVehicleList = new ObservableCollection<ManualSelectionItem>();
    }

    private void OnLoadedAsync()
    {
        Preferences = _preferenceService.Load();

        IsSubmitButtonEnabled = canSubmit();
    }

    /// <summary>
    /// Blank or whitespace text is never submittable. Otherwise the result follows ValidateOemID,
    /// which may reformat the text as a side effect, and it is false while busy.
    /// </summary>
    private bool canSubmit()
    {
        var result = false;
        if (!string.IsNullOrWhiteSpace(_oemID))
        {
            result = ValidateOemID();
        }
        return result && !IsBusy;
    }

    /// <summary>
    /// Items outside the licence only show a warning. A licensed vehicle is written into
    /// CRSVehicle.Instance before the notification, so the instance already holds it when
    /// navigation is requested.
    /// </summary>
    private void onItemTapped(ManualSelectionItem tappedItem)
    {
        if (tappedItem == null)
        {
            return;
        }

        if (!tappedItem.IsIncludedInLicense)
        {
            var message = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
            ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, message);
            return;
        }

        if (tappedItem.ItemObject is Vehicle crsVehicle)
        {
            CRSVehicle.Instance.ModelRecId = crsVehicle.ModelRecId;
            CRSVehicle.Instance.IsAuthorizedForRescueSheet = crsVehicle.IsAuthorizedForRescueSheet;
            _crsMediatorService.Notify("GoToVehicleGraphics");
        }
    }

    private async Task OnSubmit()
    {
        // Each normal exit below sets IsBusy back to false.
        IsBusy = true;
        var vehicles = default(IReadOnlyList<Vehicle>);

        // A wrong format shows a warning and leaves the current list untouched.
        if (!ValidateOemID())
        {
            var warningMessage = Resource.INCORRECT_FORMAT;
            ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage);
            IsBusy = false;
            return;
        }

        // Old results are removed before the lookup, so a search without matches leaves an empty
        // list.
        CrsVehicleList.Clear();

        if (!string.IsNullOrWhiteSpace(_oemID))
        {
            // _oemID is already in dashed form here, since a valid nine-digit entry is rewritten
            // during validation.
            vehicles = await _lookups.TrackVehiclesAsync(VehicleLookupMethod.OemId,
                () => _dataAccessService.GetVehiclesByOemId(_oemID));
        }
        else
        {
            throw CRSException.Create((int)Errors.OEMIDSELECTIONVIEWMODEL_SUBMITOEMID_INVALID_OEM_ID);
        }

        // A null or empty result shows a no-match warning joined with a hint to try another search
        // method.
        if (vehicles != null && vehicles.Count > 0)
        {
            await LoadCrsVehicleList(vehicles);
        }
        else
        {
            var warningMessage = Resource.NO_MATCH_FOUND + " " + Resource.MSG_TRY_ANOTHER_SEARCH_METHOD;
            ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage);
        }
        IsBusy = false;
    }

    private async Task LoadCrsVehicleList(IReadOnlyList<Vehicle> vehicles)
    {
        // Subscription info comes from the offline XML store with the current preferences. Any
        // nonzero status is thrown as a CRSException carrying that code, before any item is
        // listed.
        var result = await _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.OFFLINE, Preferences).LoadSubscriptionInfo();
        if (result != 0)
        {
            throw CRSException.Create(result);
        }
        foreach (var crsVehicle in vehicles)
        {
            if (crsVehicle == null)
            {
                // A null entry ends the loop, so vehicles after it are not listed.
                break;
            }

            // The placeholder caption is written into the Vehicle object itself, not only into the
            // list item.
            if (string.IsNullOrEmpty(crsVehicle.VehicleModelInfo.ModelInfoName))
            {
                crsVehicle.VehicleModelInfo.ModelInfoName = Resource.EMPTY_MODEL_INFO_CAPTION;
            }

            // Items are added through the dispatcher because the collection is bound to the UI.
            Application.Current.Dispatcher.Invoke(() =>
            {
                CrsVehicleList.Add(new ManualSelectionItem
                {
                    ItemObject = crsVehicle,
                    ItemDescription = crsVehicle.ToString(),
                    IsIncludedInLicense = crsVehicle.IsAuthorizedForRescueSheet
                });
            });
            // With QuickSelect and a single vehicle the list is skipped. An unauthorised vehicle
            // only warns; an authorised one is stored in CRSVehicle.Instance and navigation
            // starts. Either way the one item stays in the list.
            if (vehicles != null && vehicles.Count == 1 && _preference.QuickSelect)
            {
                if (!crsVehicle.IsAuthorizedForRescueSheet)
                {
                    var message = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
                    ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, message);
                    return;
                }

                CRSVehicle.Instance.ModelRecId = crsVehicle.ModelRecId;
                CRSVehicle.Instance.IsAuthorizedForRescueSheet = crsVehicle.IsAuthorizedForRescueSheet;

                _crsMediatorService.Notify("GoToVehicleGraphics");
            }
        }
    }

    /// <summary>
    /// Accepts exactly two shapes: nine digits, rewritten through the OemID setter, or the
    /// eleven-character NN-NNN-NNNN form. Any other length, ten included, yields false. Lengths are
    /// read from the untrimmed text, while the patterns test the trimmed copy.
    /// </summary>
    private bool ValidateOemID()
    {
        var result = false;
        var validOEM = string.Empty;
        if (!string.IsNullOrEmpty(_oemID) && _oemID.Length >= 9)
        {
            validOEM = _oemID.Trim();
            if (_oemID.Length == 9)
            {
                var newOEM = new Regex(@"^[0-9]{9}$");
                if (newOEM.Matches(validOEM).Count >= 1)
                {
                    // For 123456789, the first insert gives 12-3456789 and the second gives
                    // 12-345-6789, since index 6 already counts the first dash.
                    validOEM = validOEM.Insert(2, "-");
                    validOEM = validOEM.Insert(6, "-");
                    // Assigning the property instead of the field reruns the setter, so the view
                    // shows the dashed form and the button state is recomputed for it.
                    OemID = validOEM;
                    result = true;
                }
            }
            else if (_oemID.Length == 11)
            {
                var newOEM = new Regex(@"^[0-9]{2}-[0-9]{3}-[0-9]{4}$");
                if (newOEM.Matches(validOEM).Count >= 1)
                {
                    result = true;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Blank messages are dropped, and the dialog is shown through the dispatcher so callers need
    /// not be on the UI thread.
    /// </summary>
    private void ShowWarning(string warningTitle, string warningMessage)
    {
        if (!string.IsNullOrWhiteSpace(warningMessage))
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _notificationDialogService.ShowDialog(warningTitle, warningMessage, true, false);
            });
        }
    }
}
