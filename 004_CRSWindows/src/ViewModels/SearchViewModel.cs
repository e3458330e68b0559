/*
 * Lets the user find a vehicle by typing words and pick it for manual selection. On loading,
 * preferences are read, the subscription is checked, the full vehicle list for the region is
 * fetched and the CRSVehicle singleton is reset; the view then shows at most 100 entries. Each
 * change of SearchFilter, caught through the class's own PropertyChanged event, runs the filter
 * again over the full list. Selecting an entry writes make, model, type and region into
 * CRSVehicle.Instance and sends the mediator a navigation message chosen by vehicle type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using System.Collections.ObjectModel;

using com.fennozo.CRS.Windows.Services;

using com.fennozo.CRSSubscription;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;

using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Routers;


namespace com.fennozo.CRS.Windows.ViewModels
{
    public class SearchViewModel : ViewModelBase
    {
        #region Members
        private readonly ILogger _logger;

        private readonly ICRSPreferenceService _preferenceService;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly IDataAccessServiceRouter _dataAccessService;

        private CRSPreferences _preferences;

        /// <summary>
        /// Full list from the last successful load. Filtering reads from it without changing it.
        /// </summary>
        List<SearchVehicle> _completeVehicleList;
        /// <summary>
        /// Replaced by a new collection on each filter rather than edited in place, so the Set call
        /// raises the change for the binding.
        /// </summary>
        ObservableCollection<SearchVehicle> _filteredVehicleList;
        string _searchFilter;
        /// <summary>
        /// True when the shown list reached the 100-item cap.
        /// </summary>
        bool _isShowingSearchResultsLimitMessage;
        #endregion

        #region ViewProperties
        public ObservableCollection<SearchVehicle> FilteredVehicleList
        {
            get { return _filteredVehicleList; }
            set { Set(ref _filteredVehicleList, value); }
        }

        public string SearchFilter
        {
            get { return _searchFilter; }
            set
            {
                if (value != _searchFilter)
                {
                    _searchFilter = value;
                    RaisePropertyChanged("SearchFilter");
                }
            }
        }

        public bool IsShowingSearchResultsLimitMessage
        {
            get { return _isShowingSearchResultsLimitMessage; }
            set
            {
                if (value != _isShowingSearchResultsLimitMessage)
                {
                    _isShowingSearchResultsLimitMessage = value;
                    RaisePropertyChanged("IsShowingSearchResultsLimitMessage");
                }
            }
        }


        public RelayCommand LoadingCommand { get; }
        public RelayCommand ResetSearchFilterCommand { get; }
        public RelayCommand<SearchVehicle> SelectedItemCommand { get; }
        #endregion

        #region Constructor

        public SearchViewModel(ILogger<SearchViewModel> logger,
                               ICRSPreferenceService preferenceService,
                               ICRSMediatorService crsMediatorService,
                               IActivationHelperFunctions activationHelperFunctions,
                               IDataAccessServiceRouter dataAccessService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));


            // The try/catch keeps a failed load inside the async lambda and logs it, and the view
            // keeps whatever list it already had.
            LoadingCommand = new RelayCommand(async () =>
            {
                try
                {
                    await InitializeSearchPageAsync();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to initialize search page");
                }
            });
            ResetSearchFilterCommand = new RelayCommand(ClearSearchFilter);
            SelectedItemCommand = new RelayCommand<SearchVehicle>(OnSearchVehicleSelected);

            _completeVehicleList = new List<SearchVehicle>();
            // Starts with an empty list and the limit flag set until the first load.
            FilteredVehicleList = new ObservableCollection<SearchVehicle>(_completeVehicleList);
            IsShowingSearchResultsLimitMessage = true;

            // Subscribing to its own event ties filtering to every change of SearchFilter, whether
            // it comes from the binding or from ClearSearchFilter.
            PropertyChanged += SearchViewModel_PropertyChanged;
        }
        #endregion

        #region ItemSources

        private void SearchViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SearchFilter")
            {
                // Empty entries are dropped, so "ab  cd" gives two terms and a blank filter gives
                // none, which shows the first 100 vehicles unfiltered.
                UpdateFilteredVehicleList(SearchFilter.Split(" ", StringSplitOptions.RemoveEmptyEntries));
            }
        }

        private void UpdateFilteredVehicleList(string[] searchFilters)
        {
            // Each term adds another Where, so a vehicle must contain every term. Matching ignores
            // case against NormalizedItemDescription, with accents removed from the term, and the
            // chain runs only when Take enumerates it.
            IEnumerable<SearchVehicle> vehicles = _completeVehicleList.AsEnumerable();

            foreach (string searchFilter in searchFilters)
            {
                vehicles = vehicles.Where(item => item.NormalizedItemDescription.Contains(searchFilter.RemoveAccents(), StringComparison.InvariantCultureIgnoreCase));
            }

            // Example: 250 matches show the first 100 with the flag true, and 40 matches show all
            // 40 with the flag false. Exactly 100 matches also sets the flag.
            FilteredVehicleList = new ObservableCollection<SearchVehicle>(vehicles.Take(100));
            IsShowingSearchResultsLimitMessage = FilteredVehicleList.Count == 100;
        }


        #region LoadSQLDatabase
        private async Task InitializeSearchPageAsync()
        {
            // Must come first: LoadSearchVehicles passes the preferences to the activation object
            // and reads CRS_Region from them.
            _preferences = _preferenceService.Load();

            await LoadSearchVehicles();

            // Runs only after the list loads, so a vehicle chosen earlier is cleared on each
            // successful page load; a throwing load skips it.
            CRSVehicle.Instance.ResetCRSVehicle();

            // A filter kept from before the reload is applied to the new list; otherwise the first
            // 100 vehicles are shown.
            if (!string.IsNullOrWhiteSpace(this.SearchFilter))
            {
                UpdateFilteredVehicleList(SearchFilter.Split(" ", StringSplitOptions.RemoveEmptyEntries));
            }
            else
            {
                FilteredVehicleList = new ObservableCollection<SearchVehicle>(_completeVehicleList.Take(100));
            }
        }

        private async Task LoadSearchVehicles()
        {
            IActivation activationInformationStore = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.ONLINE, _preferences);

            int returnResult = await activationInformationStore.LoadSubscriptionInfo();

            // A non-zero subscription result throws CRSException, so the vehicle list is not
            // fetched.
            if (returnResult != 0)
            {
                throw CRSException.Create(returnResult);
            }

            activationInformationStore.SubscriptionInfo.InLiteEdition();

            IReadOnlyList<SearchVehicle> searchVehicles = await _dataAccessService.GetAllSearchVehiclesAsync(_preferences.CRS_Region);

            // Replaces the full list only. FilteredVehicleList is refreshed by the caller.
            _completeVehicleList = searchVehicles.ToList();
        }


        #endregion


        #region Search Method

        /// <summary>
        /// A null selection is ignored. Otherwise make and model are rebuilt from the item's names,
        /// and IsSearchRequest marks the vehicle as coming from search before navigation.
        /// </summary>
        private void OnSearchVehicleSelected(SearchVehicle searchItem)
        {
            if (searchItem == null)
            {
                return;
            }

            CRSVehicle.Instance.VehicleMake = new Make(searchItem.MakeName);
            CRSVehicle.Instance.VehicleModel = new Model(searchItem.ModelName);

            // The item's numeric type is cast straight to VehicleType, which decides the
            // navigation target below.
            CRSVehicle.Instance.VehicleType = (VehicleType)searchItem.VehicleType;
            CRSVehicle.Instance.VehicleRegion = _preferences.CRS_Region;
            CRSVehicle.Instance.IsSearchRequest = true;

            GoToManualSelection();
        }

        private void GoToManualSelection()
        {
            // Each vehicle type maps to one mediator message. A type with no case sends nothing,
            // and the page stays where it is.
            switch (CRSVehicle.Instance.VehicleType)
            {
                case VehicleType.VEHICLE_TYPE_CAR:
                    _crsMediatorService.Notify("GoToManualCarSelection", null);
                    break;

                case VehicleType.VEHICLE_TYPE_TRUCK:
                    _crsMediatorService.Notify("GoToManualTruckSelection", null);
                    break;

                case VehicleType.VEHICLE_TYPE_BUS:
                    _crsMediatorService.Notify("GoToManualBusSelection", null);
                    break;

                case VehicleType.VEHICLE_TYPE_SPECIAL:
                    _crsMediatorService.Notify("GoToManualSpecialVehicleSelection", null);
                    break;

                case VehicleType.VEHICLE_TYPE_CAMPER:
                    _crsMediatorService.Notify("GoToManualCamperSelection", null);
                    break;

                case VehicleType.VEHICLE_TYPE_MOTOR:
                    _crsMediatorService.Notify("GoToManualMotorSelection", null);
                    break;

                case VehicleType.VEHICLE_TYPE_ENERGY_STORAGE_SYSTEMS:
                    _crsMediatorService.Notify("GoToManualEnergyStorageSystemsSelection", null);
                    break;
                case VehicleType.VEHICLE_TYPE_AGRICULTURAL_VEHICLE:
                    _crsMediatorService.Notify("GoToManualAgriculturalVehiclesSelection", null);
                    break;

                case VehicleType.VEHICLE_TYPE_CONSTRUCTION_VEHICLE:
                    _crsMediatorService.Notify("GoToManualConstructionVehiclesSelection", null);
                    break;
                case VehicleType.VEHICLE_TYPE_VESSEL:
                    _crsMediatorService.Notify("GoToManualVesselsSelection", null);
                    break;
                case VehicleType.VEHICLE_TYPE_TRAILER:
                    _crsMediatorService.Notify("GoToManualTrailersSelection", null);
                    break;
            }
        }
        #endregion


        /// <summary>
        /// The empty string reaches the PropertyChanged handler, which yields no terms and restores
        /// the unfiltered first 100.
        /// </summary>
        private void ClearSearchFilter()
        {
            SearchFilter = string.Empty;
        }
        #endregion



        #region Enums for error code ranges
        enum Errors
        {
            SEARCHVIEWMODEL_GENERAL_EXCEPTION = 22001
        }
        #endregion
    }
}
