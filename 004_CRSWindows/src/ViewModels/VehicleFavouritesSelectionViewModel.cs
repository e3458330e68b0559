/*
 * Drives the favourites screen: on load it reads the saved favourites, resolves each one to a
 * vehicle through the data access router, and wraps them as VehicleFavouriteViewModel items. The
 * items are held both in a BindingList and in an ObservableCollection. The BindingList's
 * ListChanged handler is attached on load and detached on unload; it re-raises the derived
 * checkbox and delete-button properties whenever an item's mark changes. Deleting removes the
 * marked items from the stored list and from both collections, saving and broadcasting the new
 * count each time. Tapping an item fills the shared CRSVehicle instance and navigates, unless the
 * vehicle lies outside the licence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRSGlobals.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public class VehicleFavouritesSelectionViewModel : ViewModelBase
    {
        private enum Errors
        {
            ONLOADINGVEHICLEFAVOURITESSELECTION_FAVOURITES_LOAD_ERROR = 40401,
        }

        private readonly ILogger _logger;
        private readonly ICRSVehicleFavouriteService _vehicleFavouriteService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly INotificationDialogService _notificationDialogService;
        private readonly IDataAccessServiceRouter _dataAccessService;
        private readonly VehicleLookupRecorder _lookups;

        private VehicleListResult _vehicleList;
        private BindingList<VehicleFavouriteViewModel> _vehicleViewList;
        private ObservableCollection<VehicleFavouriteViewModel> _vehicleViewModels;
        private VehicleFavouriteViewModel _selectedFavourite;
        private bool _hasFavourites;
        /// <summary>
        /// Only the setter writes this field; the CheckboxAllIsSelected getter works its value out
        /// from the items instead.
        /// </summary>
        private bool? _checkboxAllIsSelected = false;

        public VehicleFavouritesSelectionViewModel(ILogger<VehicleFavouritesSelectionViewModel> logger, ICRSVehicleFavouriteService vehicleFavouriteService, IActivationHelperFunctions activationFunctions, ICRSMediatorService crsMediatorService, INotificationDialogService notificationDialogService
            , IDataAccessServiceRouter dataAccessService, VehicleLookupRecorder lookups)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _vehicleFavouriteService = vehicleFavouriteService ?? throw new ArgumentNullException(nameof(vehicleFavouriteService));
            _activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
            _lookups = lookups ?? throw new ArgumentNullException(nameof(lookups));

            // The load runs inside an async lambda, so the command returns before the favourites
            // have been mapped.
            LoadingCommand = new RelayCommand(async () => await OnLoadingVehicleFavouritesSelectionAsync());
            UnloadedCommand = new RelayCommand(OnDisappearingVehicleFavouritesSelection);
            DeleteFavouritesCommand = new RelayCommand(DeleteSelectedVehicles);
            SelectedVehicleCommand = new RelayCommand<VehicleFavouriteViewModel>(OnVehicleFavouriteTapped);
            _vehicleList = new VehicleListResult(); 
                     
            _logger.LogInformation("VehicleFavouritesListViewModel constructor called.");

            // VehicleViewList is still null here, so this starts as an empty collection until the
            // load replaces it.
            VehicleViewModels = new ObservableCollection<VehicleFavouriteViewModel>(VehicleViewList ?? Enumerable.Empty<VehicleFavouriteViewModel>());
        }

        public BindingList<VehicleFavouriteViewModel> VehicleViewList
        {
            get => _vehicleViewList;
            private set => Set(ref _vehicleViewList, value);
        }

        public ObservableCollection<VehicleFavouriteViewModel> VehicleViewModels
        {
            get => _vehicleViewModels;
            private set => Set(ref _vehicleViewModels, value);
        }

        public VehicleFavouriteViewModel SelectedFavourite
        {
            get => _selectedFavourite;
            set => Set(ref _selectedFavourite, value);
        }

        public bool HasFavourites
        {
            get => _hasFavourites;
            set => Set(ref _hasFavourites, value);
        }

        public bool? CheckboxAllIsSelected
        {
            // Tri-state: all items marked gives true, some marked gives null (indeterminate), and
            // none marked or an empty list gives false. For example, with 3 items and 1 marked the
            // result is null.
            get => VehicleViewList?.Any() == true
                   ? (VehicleViewList.All(v => v.IsMarkedToDelete) ? true :
                      VehicleViewList.Any(v => v.IsMarkedToDelete) ? null : false)
                   : false;
            set
            {
                Set(ref _checkboxAllIsSelected, value);
                // Only true marks every item; both false and null clear them all, so a null set
                // from the UI ends as false once the getter is read again.
                OnSelectOrDeselectAll(value == true);
                RaisePropertyChanged(nameof(IsDeleteButtonVisible));
                RaisePropertyChanged(nameof(CheckboxAllIsSelected));
                RaisePropertyChanged(nameof(IsCheckboxAllVisible));
            }
        }

        public bool IsDeleteButtonVisible => VehicleViewList?.Any(v => v.IsMarkedToDelete) == true;
        public bool IsCheckboxAllVisible => VehicleViewList?.Any() == true;

        public RelayCommand LoadingCommand { get; }
        public RelayCommand UnloadedCommand { get; }
        public RelayCommand DeleteFavouritesCommand { get; }
        public RelayCommand<VehicleFavouriteViewModel> SelectedVehicleCommand { get; }
        public RelayCommand<VehicleFavouriteViewModel> DeleteFavouriteCommand { get; }
        public RelayCommand DeleteListCommand { get; }

        private async Task OnLoadingVehicleFavouritesSelectionAsync()
        {
            // Load is synchronous, and HasFavourites reflects the stored list, so it can count
            // entries that the mapping below later drops.
            _vehicleList = _vehicleFavouriteService.Load();
            HasFavourites = _vehicleList.HasFavourites;
            // On a reload this clears the marks on the previous list before that list is replaced.
            CheckboxAllIsSelected = false;

            // Each favourite is resolved with its own awaited lookup, one after another.
            List<VehicleFavouriteViewModel> vehicleViewModels = await MapToVehicleFavouriteViewModelAsync(_vehicleList.Favourites);

            VehicleViewList = new BindingList<VehicleFavouriteViewModel>(vehicleViewModels);
            VehicleViewList.ListChanged += VehicleViewList_ListChanged;
            // Both collections hold the same item instances but are separate lists, so removals
            // must be made in each, as DeleteFavourite does.
            VehicleViewModels = new ObservableCollection<VehicleFavouriteViewModel>(VehicleViewList);

            RaisePropertyChanged(nameof(CheckboxAllIsSelected));
            RaisePropertyChanged(nameof(IsCheckboxAllVisible));

            // If no favourite resolved to a vehicle, the user is sent to the main menu.
            if (!VehicleViewList.Any())
                _crsMediatorService.Notify("GoToMainMenu", null);
        }

        private async Task<List<VehicleFavouriteViewModel>> MapToVehicleFavouriteViewModelAsync(ObservableCollection<VehicleFavouriteModel> favourites)
        {
            var vehicleFavouriteViewModel = new List<VehicleFavouriteViewModel>();
            foreach (var favourite in favourites)
            {
                // A favourite whose RecId yields no vehicle is skipped, so the result can be
                // shorter than the stored list.
                CRSGlobals.Models.Vehicle vehicle = await _dataAccessService.GetVehicleByCrsId(favourite.RecId);
                if (vehicle != null)
                {
                    if (favourite.IsExtraModelInfoNameIncluded)
                    {
                        // The placeholder is written only when extra model info was requested, the
                        // vehicle has an extra-info object and that object's name is blank; it
                        // changes the vehicle object itself.
                        if (string.IsNullOrWhiteSpace(vehicle.VehicleExtraModelInfo?.ExtraModelInfoName) && vehicle.VehicleExtraModelInfo != null)
                        {
                            vehicle.VehicleExtraModelInfo.ExtraModelInfoName = global::CRS.Fennozo.Resources.Windows.Resource.EMPTY_EXTRA_MODEL_INFO_CAPTION;
                        }
                    }
                    // The licence flag comes from the vehicle's rescue-sheet authorisation and is
                    // fixed for this item.
                    vehicleFavouriteViewModel.Add(new VehicleFavouriteViewModel(favourite, vehicle, vehicle.IsAuthorizedForRescueSheet));                    
                }
            }
            return vehicleFavouriteViewModel;
        }

        private void OnDisappearingVehicleFavouritesSelection()
        {
            if (VehicleViewList != null)
            {
                VehicleViewList.ListChanged -= VehicleViewList_ListChanged;
            }
        }

        /// <summary>
        /// BindingList raises ListChanged for adds and removes and, because the items implement
        /// INotifyPropertyChanged, for each change to IsMarkedToDelete.
        /// </summary>
        private void VehicleViewList_ListChanged(object sender, ListChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(IsDeleteButtonVisible));
            RaisePropertyChanged(nameof(CheckboxAllIsSelected));
            RaisePropertyChanged(nameof(IsCheckboxAllVisible));
        }

        private void DeleteSelectedVehicles()
        {
            // The ToList snapshot is needed because DeleteFavourite removes items from
            // VehicleViewList while the loop runs.
            VehicleViewList.Where(v => v.IsMarkedToDelete).Where(v => v.IsMarkedToDelete)
                .ToList()
                .ForEach(DeleteFavourite);

            // Once every favourite has been deleted, the mediator navigates back.
            if (!VehicleViewList.Any())
                _crsMediatorService.Notify("GoBack", null);
        }

        private void DeleteFavourite(VehicleFavouriteViewModel toDeleteVehicle)
        {
            // Save runs once for each deleted item, so deleting 3 marked items writes the list 3
            // times.
            _vehicleList.Remove(toDeleteVehicle.VehicleFavouriteModel);
            VehicleViewList.Remove(toDeleteVehicle);
            VehicleViewModels.Remove(toDeleteVehicle);
            _vehicleFavouriteService.Save(_vehicleList);

            HasFavourites = _vehicleList.HasFavourites;
            // The message is tagged with this page's ID and carries the remaining count formatted
            // into the menu caption, e.g. a count of 2.
            MessengerInstance.Send(new GenericMessage<string>(PageViewModelID.VEHICLE_FAVORITES_SELECTION_VIEWMODEL, 
                string.Format(Resource.MENU_ITEM_VEHICLE_FAVOURITES_COUNT, _vehicleList.NrOfFavourites)));

            RaisePropertyChanged(nameof(IsDeleteButtonVisible));
            RaisePropertyChanged(nameof(IsCheckboxAllVisible));
            RaisePropertyChanged(nameof(CheckboxAllIsSelected));

        }

        private void OnSelectOrDeselectAll(bool selectAll)
        {
            // Each assignment that flips a mark raises an item change, so the derived properties
            // are re-raised once per changed item.
            VehicleViewList?.ToList().ForEach(vehicle => vehicle.IsMarkedToDelete = selectAll);
        }

        private void OnVehicleFavouriteTapped(VehicleFavouriteViewModel vehicleFavourite)
        {
            if (vehicleFavourite == null)
            {
                return;
            }

            // A vehicle outside the current licence only shows a warning; no state is touched and
            // no navigation happens.
            if (!vehicleFavourite.IncludedInLicense)
            {
                string warningMessage = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
                ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage);
                return;
            }

            // Resetting first stops fields such as registration info from a previously opened
            // vehicle from carrying over when this favourite has none.
            CRSVehicle.Instance.ResetCRSVehicle();
            CRSVehicle.Instance.ModelRecId = vehicleFavourite.RecId;
            CRSVehicle.Instance.IsAuthorizedForRescueSheet = vehicleFavourite.Vehicle.IsAuthorizedForRescueSheet;

            if (vehicleFavourite.VehicleRegistrationInfo != null)
            {
                CRSVehicle.Instance.VehicleRegInfo = vehicleFavourite.VehicleRegistrationInfo;
            }

            // The open is recorded before the mediator navigates to the graphics page.
            _lookups.FavouriteOpened();
            _crsMediatorService.Notify("GoToVehicleGraphics", null);
        }

        private void ShowWarning(string warningTitle, string warningMessage)
        {
            // A blank message shows no dialog.
            if (!string.IsNullOrWhiteSpace(warningMessage))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>  // to avoid 'InvalidOperationException' message 'The calling thread cannot access this object because a different thread owns it.'
                {
                    _notificationDialogService.ShowDialog(warningTitle, warningMessage);
                });
            }
        }
    }
}
