using System.Collections.ObjectModel;
using System.ComponentModel;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Models.VRS;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Views;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.CRSSubscription;
using com.fennozo.BriviDex.Models.VRSReply;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using Sentry;

namespace com.fennozo.CRS.Windows.ViewModels
{
    /// <summary>
    /// The view model for the VRS result page.
    /// </summary>
    public class VrsResultViewModel : ViewModelBase
    {
        private readonly ILogger                       _logger;
        private readonly ICRSPreferenceService         _preferenceService;
        private readonly IActivationHelperFunctions    _activationHelperFunctions;
        private readonly IDeviceHelperFunctions        _deviceHelperFunctions;
        private readonly INotificationDialogService    _notificationDialogService;
        private readonly ICRSMediatorService           _crsMediatorService;
        private readonly IDataAccessServiceRouter      _dataAccessService;

        private VrsResultInfo                          _vehicleResultInfo;
        private CRSPreferences                         _preference;
        private string                                 _vrsResultDescription;
        private string                                 _vrsResultDetails;
        private string                                 _vrsResultStatus;       // Status in text
        private string                                 _vrsResultExtendedStatus;
        private ObservableCollection<VRSSelectionItem> _crsVehicleList;

        /// <summary>
        /// Gets or sets the current user CRS preferences.
        /// </summary>
        public CRSPreferences Preferences
        {
            get => _preference;
            // These setters raise PropertyChanged only on a real change. Strings compare by value;
            // Preferences and CrsVehicleList compare by reference.
            set
            {
                if (value != _preference)
                {
                    _preference = value;
                    RaisePropertyChanged(nameof(Preferences));
                }
            }
        }

        /// <summary>
        /// Gets or sets a description about the searched registration.
        /// </summary>
        public string VrsResultDescription
        {
            get => _vrsResultDescription;
            set
            {
                if (value != _vrsResultDescription)
                {
                    _vrsResultDescription = value;
                    RaisePropertyChanged(nameof(VrsResultDescription));
                }
            }
        }

        /// <summary>
        /// Gets or sets a detailed information vehicle information about the searched registration.
        /// </summary>
        public string VrsResultDetails
        {
            get => _vrsResultDetails;
            set
            {
                if (value != _vrsResultDetails)
                {
                    _vrsResultDetails = value;
                    RaisePropertyChanged(nameof(VrsResultDetails));
                }
            }
        }

        /// <summary>
        /// Gets or sets the vehicle status code.
        /// </summary>
        public string VrsResultStatus
        {
            get => _vrsResultStatus;
            set
            {
                if (value != _vrsResultStatus)
                {
                    _vrsResultStatus = value;
                    RaisePropertyChanged(nameof(VrsResultStatus));
                }
            }
        }

        /// <summary>
        /// Gets or sets the vehicle status code itemized by chars.
        /// </summary>
        public string VrsResultExtendedStatus
        {
            get => _vrsResultExtendedStatus;
            set
            {
                if (value != _vrsResultExtendedStatus)
                {
                    _vrsResultExtendedStatus = value;
                    RaisePropertyChanged(nameof(VrsResultExtendedStatus));
                }
            }
        }

        /// <summary>
        /// Gets or sets the list of vehicles fetched from the VRS service, represented by an observable collection.
        /// </summary>
        public ObservableCollection<VRSSelectionItem> CrsVehicleList
        {
            get => _crsVehicleList;
            set
            {
                // A new collection instance rebinds the view. loadVehicleResult swaps in a fresh
                // list after clearing the old one.
                if (value != _crsVehicleList)
                {
                    _crsVehicleList = value;
                    RaisePropertyChanged(nameof(CrsVehicleList));
                }
            }
        }

        /// <summary>
        /// Gets the command to execute when a <see cref="VRSSelectionItem"/> item in the <see cref="ListView"/> control is tapped (clicked).
        /// </summary>
        public RelayCommand<VRSSelectionItem> ItemTappedCommand { get; private set; }

        /// <summary>
        /// Gets the command to execute when the page is loaded.
        /// </summary>
        public RelayCommand LoadingCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VrsResultViewModel"/> class.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="preferenceService"></param>
        /// <param name="activationFunctions"></param>
        /// <param name="deviceHelperFunctions"></param>
        /// <param name="notificationDialogService"></param>
        /// <param name="crsMediatorService"></param>
        /// <param name="dataAccessService"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public VrsResultViewModel(ILogger<VrsResultViewModel>  logger,
                                  ICRSPreferenceService        preferenceService,
                                  IActivationHelperFunctions   activationFunctions,
                                  IDeviceHelperFunctions       deviceHelperFunctions,
                                  INotificationDialogService   notificationDialogService,
                                  ICRSMediatorService          crsMediatorService,
                                  IDataAccessServiceRouter     dataAccessService)
        {
            ItemTappedCommand = new RelayCommand<VRSSelectionItem>(async (VRSSelectionItem arg) => { await OnItemTapped(arg); });
            LoadingCommand    = new RelayCommand(onLoad);

            _logger                    = logger                    ?? throw new ArgumentNullException(nameof(logger));
            _preferenceService         = preferenceService         ?? throw new ArgumentNullException(nameof(preferenceService));
            _activationHelperFunctions = activationFunctions       ?? throw new ArgumentNullException(nameof(activationFunctions));
            _deviceHelperFunctions     = deviceHelperFunctions     ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            _crsMediatorService        = crsMediatorService        ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _dataAccessService         = dataAccessService         ?? throw new ArgumentNullException(nameof(dataAccessService));
            CrsVehicleList             = new ObservableCollection<VRSSelectionItem>();

            // Every GenericMessage<VrsResultInfo> reloads the page, whether or not LoadingCommand
            // has run. The handler is async, so the sender does not wait for the list.
            MessengerInstance.Register<GenericMessage<VrsResultInfo>>(this, async x => { await loadVehicleResult(x); });
            VrsResultDetails = string.Empty;
        }

        /// <summary>
        /// A method to execute when the page loads. Loads the user CRS preferences. A null value of the <see cref="Preferences"/> property will make the application crash.
        /// </summary>
        private void onLoad()
        {
            // Loaded only once. The message handler may already have loaded preferences through
            // listCrsResults.
            if (Preferences == null) { Preferences = _preferenceService.Load(); }
        }

        /// <summary>
        /// Initializes the page with the vehicle info acquired from the VRS service and refreshes the CRS vehicle result list accordingly.
        /// </summary>
        /// <param name="vehicleResultInfo">A vehicle registration info class containing all necessary data about a vehicle and its CRS results associated with the registration number searched by user.</param>
        /// <returns></returns>
        private async Task loadVehicleResult(GenericMessage<VrsResultInfo> vehicleResultInfo)
        {
            // Emptied first so stale results disappear while the new list is built.
            CrsVehicleList.Clear();
            _vehicleResultInfo  = vehicleResultInfo.Content;

            VrsResultDescription = _vehicleResultInfo.vehicleResult.RegistrationDescription;
            VrsResultDetails     = global::CRS.Fennozo.Resources.Windows.Resource.VEHICLE_REGISTRATION_LABEL + " " + _vehicleResultInfo.regNr;

            // Built before the status fields are set, so those update only after any license
            // lookups finish.
            CrsVehicleList             = await listCrsResults();
            VrsResultStatus            = _vehicleResultInfo.vehicleResult.CRSStatus.StatusCodeDescExt;
            VrsResultExtendedStatus    = VRSFunctions.GetExtendedStatusFromResultInfoTable(_vehicleResultInfo.vehicleResult.ResultInfoTable);

            var data = new List<string>
            {
                VrsResultDetails,
                "Yellow" // Dummy value because this would otherwise collide with another GenericMessage listener in another section of the app
            };

            // Passes the registration label on to other listeners, with the view model id as the
            // message sender.
            MessengerInstance.Send(new GenericMessage<List<string>>(PageViewModelID.VRS_RESULT_VIEWMODEL, data));
        }

        /// <summary>
        /// Lists the CRS vehicle search results received from VRS as an instance of <see cref="VRSSelectionItem"/>.
        /// </summary>
        /// <returns>An <see cref="ObservableCollection{T}"/> of <see cref="VRSSelectionItem"/>.</returns>
        /// <exception cref="CRSException"></exception>
        private async Task<ObservableCollection<VRSSelectionItem>> listCrsResults()
        {
            // The vehicle message can arrive before LoadingCommand, so preferences are loaded here
            // as well.
            if (Preferences == null) { Preferences = _preferenceService.Load(); }
            var crsVehicleList = new ObservableCollection<VRSSelectionItem>();

            bool isLiteEdition      = false;
            // Subscription state is read offline from the XML store. Any nonzero return code
            // aborts the listing with a CRSException.
            var  CurrentActivation  = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.OFFLINE, Preferences);
            int  CurrentActStatusRC = await CurrentActivation.LoadSubscriptionInfo();
            if (CurrentActStatusRC != 0)
            {
                throw CRSException.Create(CurrentActStatusRC);
            }

            isLiteEdition = CurrentActivation.SubscriptionInfo.InLiteEdition();

            // Without a result object, a positive CRSQuantity and a result list, no items are
            // built and the placeholder below is used instead.
            if ((_vehicleResultInfo.vehicleResult != null) && (_vehicleResultInfo.vehicleResult.CRSQuantity > 0) && (_vehicleResultInfo.vehicleResult.CRSResults != null))
            {
                foreach (var crsMatch in _vehicleResultInfo.vehicleResult.CRSResults)
                {
                    bool   isIncludedInLicense = true;
                    // A missing weight becomes 0. Weight and fuel type come from the vehicle, so
                    // every item carries the same values.
                    uint   weightInKg          = (uint)(_vehicleResultInfo.vehicleResult?.VehicleProperties?.WeightInKg ?? 0);
                    if (isLiteEdition)
                    {
                        // In Lite edition each match is looked up, and a missing vehicle counts as
                        // not included. Outside Lite every match stays included.
                        isIncludedInLicense = (await _dataAccessService.GetVehicleByCrsId(crsMatch.RecId))?.IsAuthorizedForRescueSheet == true;
                    }

                    var crsSelectionItem = new VRSSelectionItem(VrsFuelTypeExtension.FromResultInfo(_vehicleResultInfo.vehicleResult.ResultInfoTable))
                    {
                        ItemObject        = crsMatch,
                        ItemDescription   = crsMatch.Description,
                        ItemDetails       = $"ID: {crsMatch.RecId} | {crsMatch.CRSFileName} | v{crsMatch.CRSFileVersion}",
                        RegNr             = _vehicleResultInfo.regNr,
                        IsIncludedInLicense = isIncludedInLicense,
                        WeightInKg = weightInKg
                    };
                    crsVehicleList.Add(crsSelectionItem);
                }
            }

            // The placeholder has no ItemObject, so tapping it never navigates.
            if (crsVehicleList.Count == 0)
            {
                crsVehicleList.Add(new VRSSelectionItem
                {
                    ItemDescription = global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_NO_CRS_MATCH_DUMMY_RESULT,
                    ItemDetails     = global::CRS.Fennozo.Resources.Windows.Resource.EMPTY_CRS_RESULT_LIST
                });
            }

            return crsVehicleList;
        }

        /// <summary>
        /// The action that occurs when a VRS result list item is clicked. Navigates to the vehicle drawings after storing the vehicle info in the current vehicle instance.
        /// </summary>
        /// <param name="tappedItem">The item the user clicked on, as a <see cref="VRSSelectionItem"/>.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        /// <exception cref="CRSException"></exception>
        private async Task OnItemTapped(VRSSelectionItem tappedItem)
        {
            if (tappedItem == null) { return; }

            // Checked before activation, so excluded items warn without reading the subscription.
            if (tappedItem.IsIncludedInLicense == false)
            {
                var string3 = global::CRS.Fennozo.Resources.Windows.Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
                ShowWarning(global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_WARNING, string3);
                return;
            }

            // There is a need to check for activation status because certain functions are not available in Lite Edition.
            var currentActivation  = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.OFFLINE, Preferences);
            // A nonzero code throws, so nothing navigates when the subscription cannot be read.
            int currentActStatusRC = await currentActivation.LoadSubscriptionInfo();
            if (currentActStatusRC != 0)
            {
                throw CRSException.Create(currentActStatusRC);
            }

            // Placeholder items end here.
            if (tappedItem.ItemObject == null)
            {
                return;
            }

            // These are exact type checks, so a subclass of CRSResult matches neither branch and
            // the tap does nothing.
            if (tappedItem.ItemObject.GetType() == typeof(string))
            {
                var string2 = tappedItem.ItemObject as string;
                // A string payload is shown as a warning with no title.
                ShowWarning("", string2);
            }
            else if (tappedItem.ItemObject.GetType() == typeof(CRSResult))
            {
                CRSResult               crsMatch;
                VehicleRegistrationInfo vehicleInfo;
                // Any failure while building the registration info surfaces as error 20002, with
                // the original exception attached.
                try
                {
                    crsMatch             = tappedItem.ItemObject as CRSResult;
                    vehicleInfo          = new VehicleRegistrationInfo(tappedItem.VrsFuelType)
                    {
                        RegNr          = tappedItem.RegNr,
                        WeightInKg     = tappedItem.WeightInKg
                    };

                    // Set only when the text parses, for example "3.1". Otherwise the version
                    // stays as the constructor left it.
                    if (Version.TryParse(crsMatch.CRSFileVersion, out var version))
                    {
                        vehicleInfo.VehicleGraphicUpdVersion = version;
                    }
                }
                catch (Exception ex)
                {
                    throw CRSException.Create((int)Errors.VRSRESULTVIEWMODEL_ONITEMTAPPED_DATABASEINITIALIZE_EXCEPTION, ex);
                }

                // Finish redirect
                if ((CRSVehicle.Instance != null) && (crsMatch.RecId == CRSVehicle.Instance.ModelRecId) && (CRSVehicle.Instance.VehicleRegInfo != null) && (vehicleInfo.RegNr == CRSVehicle.Instance.VehicleRegInfo.RegNr))
                {
                    // The same model and registration as the current vehicle means the stored
                    // state already fits, so graphics open without a database lookup.
                    _crsMediatorService.Notify("GoToVehicleGraphics", null);
                }
                else
                {
                    var currentModel = await _dataAccessService.GetVehicleByCrsId(crsMatch.RecId);
                    // Order matters here. For a missing model this comparison is false, so the
                    // null case falls through to error 20001 below.
                    if (currentModel?.IsAuthorizedForRescueSheet == false) 
                    {
                        var string3 = global::CRS.Fennozo.Resources.Windows.Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
                        ShowWarning(global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_WARNING, string3);
                        return;
                    }

                    if (currentModel == null)
                    {
                        throw CRSException.Create((int)Errors.VRSRESULTVIEWMODEL_ONITEMTAPPED_DBVEHICLE_IS_NULL);
                    }

                    // Updates the shared vehicle state first, then navigates.
                    CRSVehicle.Instance.IsAuthorizedForRescueSheet = currentModel.IsAuthorizedForRescueSheet;
                    CRSVehicle.Instance.ModelRecId = currentModel.ModelRecId;
                    CRSVehicle.Instance.VehicleRegInfo = vehicleInfo;
                    _crsMediatorService.Notify("GoToVehicleGraphics", null);
                }
            }
        }


        /// <summary>
        /// Returns the language abbreviation for the activation language, or the specified input language.
        /// </summary>
        /// <param name="la">[Optional] Specifies the language to return the abbreviation for. If no data is specified, the language will default to the language selected in the activation process.</param>
        /// <returns>The language abbreviation in lower case, e.g. en, da, de, fr, ja, ku, nl, no, pl, pt, ru, sv, tr.</returns>
        public string GetCompatibleLanguageAbbreviation(string la = null) 
        {
            var returnValue = string.Empty;
            if (string.IsNullOrWhiteSpace(la))
            {
                // Single throws when no entry, or more than one, matches the preferred language,
                // and Preferences must already be loaded. A given la is returned as passed,
                // without lower-casing.
                returnValue = Language.LanguageList
                      .Single(s => s.LanguageLocale == Preferences.CRS_Language)
                      .LanguageAbbreviation.ToLower();
            }
            else
            {
                returnValue = la;
            }
            return returnValue;
        }

        /// <summary>
        /// A method that displays a warning message.
        /// </summary>
        /// <param name="warningTitle">Title of the warning.</param>
        /// <param name="warningMessage">Message of the warning.</param>
        private void ShowWarning(string warningTitle, string warningMessage)
        {
            // A blank message shows no dialog.
            if (!string.IsNullOrWhiteSpace(warningMessage))
            {
                _notificationDialogService.ShowDialog(warningTitle,
                                                 warningMessage,
                                                 true,
                                                 false,
                                                 true,
                                                 false);
            }
        }

        /// <summary>
        /// These values are the codes handed to CRSException.Create, so renumbering them changes
        /// the reported errors.
        /// </summary>
        private enum Errors
        {
            VRSRESULTVIEWMODEL_ONITEMTAPPED_DBVEHICLE_IS_NULL                 = 20001,
            VRSRESULTVIEWMODEL_ONITEMTAPPED_DATABASEINITIALIZE_EXCEPTION      = 20002,
            VRSRESULTVIEWMODEL_GETCRSVEHICLEINFO_DATABASEINITIALIZE_EXCEPTION = 20003,
        }
    }
}
