/*
 * Backs the main menu screen: it holds the primary and secondary tile lists, their loading state
 * and the refresh-button state, and turns taps on tiles into navigation messages sent through the
 * mediator service. CreateMainMenuItemsAsync takes the tiles from MenuTilesService and removes
 * those whose feature flag is off in Preferences. It also drops vehicle-type tiles the region has
 * no data for, and the favourites and handover tiles when there is nothing to show.
 * MenuItemObservableCollections then splits the survivors by rank, and SetMenuCollections moves
 * the FAQ tile into an empty primary list. Preferences must be set before tiles are built or a
 * database check runs, since both read it without a null check.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants;
using com.fennozo.CRSGlobals.Constants.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CRSSubscription = com.fennozo.CRSSubscription;
using System.Windows;
using System.Collections.ObjectModel;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public partial class MainMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Handover form definitions; while this list is empty, CreateMainMenuItemsAsync removes
        /// the handover tile from the menu.
        /// </summary>
        private List<Models.HandoverProtocol.FormDefinition.FormRootNode> _handoverForms = new List<FormRootNode>();
        #region Error codes
        /// <summary>
        /// Codes passed to CRSException.Create, so a logged failure can be traced to the method and
        /// case that raised it.
        /// </summary>
        private enum Errors
        {
            ONLOADEDASYNC_PREFERENCES_NULL_REFERENCE = 40301,
            ONLOADEDASYNC_GENERAL_EXCEPTION = 40302,
            SETDCRESULTSITEM_OBJECT_ARGUMENT_NULL = 40303,
            SETDCRESULTSITEM_GENERAL_EXCEPTION = 40304,
            MUSTINSTALLFULLDATABASEASYNC_SUBSCRIPTIONINFO_NULL_ARG = 40305,
            MUSTINSTALLFULLDATABASEASYNC_GENERAL_EXCEPTION = 40306,
        }
        #endregion error DCTIDs

        #region Constructors
        /// <summary>
        /// Every dependency except handoverProtocolService is checked and throws
        /// ArgumentNullException when null; the commands are created here so the view can bind to
        /// them as soon as it is constructed.
        /// </summary>
        public MainMenuViewModel(
            ILogger<MainMenuViewModel> logger,
            ICRSPreferenceService preferenceService,
            ICRSVehicleFavouriteService vehicleFavouriteService,
            IActivationHelperFunctions activationFunctions,
            IDeviceHelperFunctions deviceHelperFunctions,
            IDataInfoHelperFunctions dataInfoHelperFunctions,
            ICRSMediatorService crsMediatorService,
            IFileSystemService fileSystemService,
            INotificationDialogService notificationDialogService,
            IHandoverProtocolService handoverProtocolService,
            IDataAccessServiceRouter dataAccessService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _vehicleFavouriteService = vehicleFavouriteService ?? throw new ArgumentNullException(nameof(vehicleFavouriteService));
            _activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            _dataInfoHelperFunctions = dataInfoHelperFunctions ?? throw new ArgumentNullException(nameof(dataInfoHelperFunctions));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));

#pragma warning disable CA2248 // Der Parameter "param" muss ein Wert größer oder gleich "0" sein. Return oder Throw sollten verwendet werden, um negative Werte zu vermeiden.
            // The command can run only while the raw isLoading field is false; the IsLoading
            // setter calls RaiseCanExecuteChanged so bound controls re-query this after each
            // change.
            LoadingCommand = new RelayCommand(async () => await OnLoadedAsync(), () => isLoading == false);
#pragma warning restore CA2248 // Der Parameter "param" muss ein Wert größer oder gleich "0" sein. Return oder Throw sollten verwendet werden, um negative Werte zu vermeiden.
            // The tapped tile arrives as the command parameter and is routed by OnItemTapped.
            SelectedMenuItemCommand = new RelayCommand<MainMenuItem>(OnItemTapped);

            _handoverProtocolService = handoverProtocolService;
        }
        #endregion

        #region Public Properties
        public RelayCommand LoadingCommand { get; set; }
        public bool IsLoading
        {
            get
            {
                // True only while loading and nothing is shown yet; for example, isLoading true
                // with three items in MainMenuList gives false, so a reload over an existing menu
                // shows no loading state.
                return this.isLoading && (this.MainMenuList is null || this.MainMenuList.Count == 0);
            }
            set
            {
                // Set raises PropertyChanged for IsLoading before the command and the refresh
                // button are told to re-evaluate, because both depend on the new value.
                Set(ref this.isLoading, value);

                LoadingCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(ShowRefreshButton));
            }
        }

        public RelayCommand<MainMenuItem> SelectedMenuItemCommand { get; set; }

        public ObservableCollection<MainMenuItem> MainMenuList
        {
            get => _mainMenuList;
            set
            {
                // ShowRefreshButton is re-raised only when Set reports a real change, i.e. a
                // different collection instance; adding items to the same collection does not
                // raise it.
                if (Set(ref _mainMenuList, value))
                {
                    RaisePropertyChanged(nameof(ShowRefreshButton));
                }
            }
        }
        public ObservableCollection<MainMenuItem> SecondaryMenuList
        {
            get => _secondaryMenuList;
            set
            {
                if (Set(ref _secondaryMenuList, value))
                {
                    // IsSecondaryMenuListPopulated is computed, so it must be re-raised whenever
                    // the collection instance is replaced.
                    RaisePropertyChanged(nameof(IsSecondaryMenuListPopulated));
                }
            }
        }

        /// <summary>
        /// A null list makes Count null, and null &gt; 0 is false, so null and empty both report
        /// false.
        /// </summary>
        public bool IsSecondaryMenuListPopulated => SecondaryMenuList?.Count > 0;

        /// <summary>
        /// Shown only when not loading, preferences exist with an Online database source, and the
        /// main list is null or empty; for example, Online with an empty list after loading gives
        /// true, while any Offline source gives false.
        /// </summary>
        public bool ShowRefreshButton =>
            this.IsLoading is false &&
            this.Preferences is CRSPreferences preferences &&
            preferences.DatabaseSource == DatabaseSource.Online &&
            (this.MainMenuList is null || this.MainMenuList.Count == 0);


        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                Set(ref _isBusy, value);
            }
        }
        public bool FirstLoadAfterActivation
        {
            get { return _firstLoadAfterActivation; }
            set
            {
                Set(ref _firstLoadAfterActivation, value);
            }
        }

        /// <summary>
        /// A null value fails the CRSPreferences type pattern in ShowRefreshButton, which then
        /// returns false.
        /// </summary>
        public CRSPreferences Preferences {
            get => _preference; set
            {
                if (Set(ref _preference, value))
                {
                    RaisePropertyChanged(nameof(ShowRefreshButton));
                }
            }
        }
        #endregion Public Properties

        #region Private Methods
        /// <summary>
        /// Changes the collections passed in and returns the same instances. For example, an empty
        /// primary list with [FAQ, Search] in the secondary list gives primary [FAQ] and secondary
        /// [Search]; only the first FAQ tile found is moved.
        /// </summary>
        private (ObservableCollection<MainMenuItem> PrimaryMainMenuItems, ObservableCollection<MainMenuItem> SecondaryMainMenuItems) SetMenuCollections(
            MenuItemObservableCollections menuItems)
        {
            // Uses MenuItemObservableCollections.Deconstruct, so these are the wrapper's own
            // collections, not copies.
            var (primaryCollection, secondaryCollection) = menuItems;

            if (!primaryCollection.Any())
            {
                var faqItem = secondaryCollection.FirstOrDefault(item => item.MenuID == MainMenuItemID.MAINMENU_ITEM_ID_FAQ);

                if (faqItem is not null)
                {
                    secondaryCollection.Remove(faqItem);
                    primaryCollection.Add(faqItem);
                }
            }

            return (primaryCollection, secondaryCollection);
        }

        /// <summary>
        /// Builds a predicate for List.RemoveAll; every tile carrying that MenuID is removed, not
        /// only the first.
        /// </summary>
        private static Predicate<MainMenuTileConfigViewModel> ById(MainMenuItemID id) =>
            tile => tile.MenuID == id;

        /// <summary>
        /// Dereferences Preferences right away, so it must be set before this runs. The favourites
        /// list is loaded and the region's vehicle types are fetched here, and removal order does
        /// not affect the result because each check removes by ID.
        /// </summary>
        private async Task<MenuItemObservableCollections> CreateMainMenuItemsAsync(CRSProduct crs_edition,string imagesFolder)
            {
                // Functions
                void doAction(MainMenuTileConfigViewModel result) { }

                var vehiclelist = _vehicleFavouriteService.Load();
                var region = Preferences.CRS_Region;

                // The list returned by GetTiles is the starting set; everything below only removes
                // tiles from it and never adds any.
                var tiles = MenuTilesService
                    .GetTiles(Preferences, crs_edition, doAction)
                    .ToList();

            var workspace = Preferences;

            if (!workspace.LPEnabled)
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_LICENSE_PLATE_SELECTION));

            if (!workspace.VINEnabled)
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_VIN_CODE_SELECTION));

            if (!workspace.DcResultsEnabled)
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_DC_RESULTS));

            var crsIdEnabled = workspace.CRSIDEnabled;

            if (!crsIdEnabled)
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_CRS_ID_SELECTION));

            if (!workspace.OEMIDEnabled)
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_OEM_ID_SELECTION));

            var availableVehicleTypes = await _dataAccessService
                .GetAvailableVehicleTypesForRegion(region);

            // The search tile is dropped only when the region has no vehicle types and search is
            // also disabled; if any vehicle type is available, the tile stays whatever
            // SearchEnabled says.
            if (availableVehicleTypes == null || availableVehicleTypes.Count <= 0)
            {
                if (!workspace.SearchEnabled)
                    tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_SEARCH));
            }
            // Null is swapped for an empty collection so the Contains checks below work; with no
            // types, every vehicle-type tile is removed.
            availableVehicleTypes ??= [];

            if (!vehiclelist.HasFavourites)
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_VEHICLE_FAVOURITES));

            // Each vehicle-type tile stays only if its VehicleType is in the region's list; for
            // example, a region offering only cars and trucks keeps just the cars/vans and trucks
            // tiles.
            if (!availableVehicleTypes.Contains(VehicleType.VEHICLE_TYPE_CAR))
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_CARS_VANS));

            if (!availableVehicleTypes.Contains(VehicleType.VEHICLE_TYPE_TRUCK))
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_TRUCKS));

            if (!availableVehicleTypes.Contains(VehicleType.VEHICLE_TYPE_BUS))
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_BUSES));

            if (!availableVehicleTypes.Contains(VehicleType.VEHICLE_TYPE_SPECIAL))
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_SPECIAL_VEHICLES));

            if (!availableVehicleTypes.Contains(VehicleType.VEHICLE_TYPE_MOTOR))
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_MOTORS));

            if (!availableVehicleTypes.Contains(VehicleType.VEHICLE_TYPE_CAMPER))
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_CAMPERS));

            if (!availableVehicleTypes.Contains(VehicleType.VEHICLE_TYPE_AGRICULTURAL_VEHICLE))
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_AGRICULTURAL_VEHICLES));

            if (!availableVehicleTypes.Contains(VehicleType.VEHICLE_TYPE_CONSTRUCTION_VEHICLE))
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_CONSTRUCTION_VEHICLES));

            if (!availableVehicleTypes.Contains(VehicleType.VEHICLE_TYPE_VESSEL))
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_VESSELS));

            if (!availableVehicleTypes.Contains(VehicleType.VEHICLE_TYPE_TRAILER))
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_TRAILERS));

            if (!availableVehicleTypes.Contains(VehicleType.VEHICLE_TYPE_ENERGY_STORAGE_SYSTEMS))
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_ENERGY_STORAGE_SYSTEMS));

            if (!workspace.QRCodeEnabled)
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_QR_CODE_SELECTION));

            if (!_handoverForms.Any())
                tiles.RemoveAll(ById(MainMenuItemID.MAINMENU_ITEM_ID_HANDOVER));


            // The wrapper keeps a reference to this list and splits the remaining tiles into
            // primary and secondary collections.
            return new MenuItemObservableCollections(tiles);
        }

        /// <summary>
        /// Splits tiles by rank while still enumerating the unsplit tiles, so callers can
        /// deconstruct it into two bindable lists or iterate all tiles in their original order.
        /// </summary>
        private class MenuItemObservableCollections : IEnumerable<MainMenuTileConfigViewModel>
        {
            private readonly IReadOnlyCollection<MainMenuTileConfigViewModel> tiles;

            public ObservableCollection<MainMenuItem> PrimaryMainMenuItems { get; } = [];

            public ObservableCollection<MainMenuItem> SecondaryMainMenuItems { get; } = [];

            public MenuItemObservableCollections(IReadOnlyCollection<MainMenuTileConfigViewModel> tiles)
            {
                this.tiles = tiles;
                // Each tile goes into exactly one list: Primary rank into the primary list, every
                // other rank into the secondary list; order within each list follows the input.
                foreach (var item in tiles)
                {
                    if (item.Rank is Models.Configurations.MainMenuTileRank.Primary)
                    {
                        PrimaryMainMenuItems.Add(item);
                    }
                    else
                    {
                        SecondaryMainMenuItems.Add(item);
                    }
                }
            }

            /// <summary>
            /// Enumerates the stored tile collection, not the split lists, so later moves between
            /// the two lists (as in SetMenuCollections) do not change what is enumerated.
            /// </summary>
            public IEnumerator<MainMenuTileConfigViewModel> GetEnumerator() => tiles.GetEnumerator();

            /// <summary>
            /// Hands out the live collections, so any changes a caller makes to them are visible
            /// through the properties.
            /// </summary>
            public void Deconstruct(out ObservableCollection<MainMenuItem> primaryMainMenuItems, out ObservableCollection<MainMenuItem> secondaryMainMenuItems)
            {
                primaryMainMenuItems = PrimaryMainMenuItems;
                secondaryMainMenuItems = SecondaryMainMenuItems;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>
        /// Appends the theme and image dictionaries to the application's merged dictionaries; in
        /// WPF lookup the dictionary added last wins for duplicate keys, so the chosen theme
        /// overrides earlier entries.
        /// </summary>
        private void SetTheme(bool isDarkMode)
        {
            ResourceDictionary theme = Application.LoadComponent(new Uri(isDarkMode ? @"\Styles\Styles.Dark.xaml" : @"\Styles\Styles.White.xaml", UriKind.Relative)) as ResourceDictionary;
            Application.Current.Resources.MergedDictionaries.Add(theme);

            ResourceDictionary image = Application.LoadComponent(new Uri(isDarkMode ? @"\Images\Images.Dark.xaml" : @"\Images\Images.xaml", UriKind.Relative)) as ResourceDictionary;
            Application.Current.Resources.MergedDictionaries.Add(image);

            // Sets a shared constant, so every later reader of the OEM logo path gets the variant
            // matching the theme.
            Constants.LOGOIMAGESOURCE_OEM = isDarkMode ? "/Images/logowhite.png" : "/Images/logo.png";
        }

        /// <summary>
        /// Takes an untyped argument; only a boxed bool is applied, and null or any other type
        /// leaves FirstLoadAfterActivation unchanged.
        /// </summary>
        public void SetActivationFinishedSuccessfully(object args)
        {
            if (args is bool arg)
            {
                FirstLoadAfterActivation = arg;
            }
        }

        /// <summary>
        /// Returns true when local data must be fully installed. A null argument throws
        /// CRSException 40305. An Online source returns false without checking files; otherwise the
        /// result is true unless the data file check marks the files valid.
        /// </summary>
        private async Task<bool> MustInstallFullDatabaseAsync(CRSSubscription.SubscriptionInfo subscriptionInfo)
        {

            if (subscriptionInfo is null)
            {
                throw CRSException.Create((int)Errors.MUSTINSTALLFULLDATABASEASYNC_SUBSCRIPTIONINFO_NULL_ARG);
            }

            if (Preferences.DatabaseSource == DatabaseSource.Online)
            {
                return false;
            }

            bool mustInstallFullDatabase = true;

            try
            {
                // CheckDataFilesAsync must complete before ValidDataFiles is read, because the
                // flag is read from the helper after the call rather than returned by it.
                await _dataInfoHelperFunctions.CheckDataFilesAsync(subscriptionInfo);
                if (_dataInfoHelperFunctions.ValidDataFiles)
                {
                    mustInstallFullDatabase = false;
                }
            }
            catch (CRSException)
            {
                // CRSExceptions are rethrown unchanged so their original codes survive; any other
                // exception is wrapped with code 40306 and kept as the inner exception.
                throw;
            }
            catch (Exception general_exception)
            {

                throw CRSException.Create((int)Errors.MUSTINSTALLFULLDATABASEASYNC_GENERAL_EXCEPTION, general_exception);
            }

            return mustInstallFullDatabase;
        }

        /// <summary>
        /// IsBusy guards against a second tap being handled while one is in progress; a null item
        /// or a busy state does nothing. IDs with no case still toggle IsBusy but send no message.
        /// </summary>
        private void OnItemTapped(MainMenuItem? mainMenuItem)
        {
            if (mainMenuItem is not null && IsBusy is not true)
            {
                IsBusy = true;
                switch (mainMenuItem.MenuID)
                {
                    case MainMenuItemID.MAINMENU_ITEM_ID_CARS_VANS:
                        _crsMediatorService.Notify("GoToManualCarSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_TRUCKS:
                        _crsMediatorService.Notify("GoToManualTruckSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_BUSES:
                        _crsMediatorService.Notify("GoToManualBusSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_SPECIAL_VEHICLES:
                        _crsMediatorService.Notify("GoToManualSpecialVehicleSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_MOTORS:
                        _crsMediatorService.Notify("GoToManualMotorSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_ENERGY_STORAGE_SYSTEMS:
                        _crsMediatorService.Notify("GoToManualEnergyStorageSystemsSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_CAMPERS:
                        _crsMediatorService.Notify("GoToManualCamperSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_AGRICULTURAL_VEHICLES:
                        _crsMediatorService.Notify("GoToManualAgriculturalVehiclesSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_CONSTRUCTION_VEHICLES:
                        _crsMediatorService.Notify("GoToManualConstructionVehiclesSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_VESSELS:
                        _crsMediatorService.Notify("GoToManualVesselsSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_TRAILERS:
                        _crsMediatorService.Notify("GoToManualTrailersSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_LICENSE_PLATE_SELECTION:
                        _crsMediatorService.Notify("GoToLicencePlateSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_VIN_CODE_SELECTION:
                        _crsMediatorService.Notify("GoToVINCodeSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_QR_CODE_SELECTION:
                        _crsMediatorService.Notify("GoToQRCodeSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_CRS_ID_SELECTION:
                        _crsMediatorService.Notify("GoToCRSIDSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_OEM_ID_SELECTION:
                        _crsMediatorService.Notify("GoToOEMIDSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_VEHICLE_FAVOURITES:
                        _crsMediatorService.Notify("GoToVehicleFavouritesSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_DC_RESULTS:
                        _crsMediatorService.Notify("GoToDCResultsSelection", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_FAQ:
                        // The document type is set before Notify, so it is already in place when
                        // the document viewer message is handled.
                        DocumentToOpen.FennozoDocTypeToOpen = FennozoDocType.FAQ;
                        _crsMediatorService.Notify("GoToDocumentViewer", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_SEARCH:
                        _crsMediatorService.Notify("GoToSearch", null);
                        break;
                    case MainMenuItemID.MAINMENU_ITEM_ID_HANDOVER:
                        _crsMediatorService.Notify("GoToHandoverOverview", null);
                        break;
                }
                // Cleared right after the switch, so the guard covers only the synchronous Notify
                // call.
                IsBusy = false;
            }
        }

        private bool IsPreferredLanguage(Language language)
        {
            // Compares the language's locale with the configured CRS_Language using string
            // equality; Preferences must be non-null.
            return language.LanguageLocale == Preferences.CRS_Language;
        }
        #endregion

        #region Private Fields
        private readonly ILogger<MainMenuViewModel> _logger;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly ICRSVehicleFavouriteService _vehicleFavouriteService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        private readonly IDataInfoHelperFunctions _dataInfoHelperFunctions;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly IFileSystemService _fileSystemService;
        private readonly INotificationDialogService _notificationDialogService;
        private readonly IHandoverProtocolService _handoverProtocolService;
        private readonly IDataAccessServiceRouter _dataAccessService;

        /// <summary>
        /// Raw loading flag; unlike the IsLoading getter, it ignores whether the menu already has
        /// items, and the command's CanExecute reads it directly.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Starts as null; IsLoading and ShowRefreshButton treat null the same as an empty list.
        /// </summary>
        private ObservableCollection<MainMenuItem> _mainMenuList;
        /// <summary>
        /// Starts empty rather than null, so IsSecondaryMenuListPopulated is false before any menu
        /// is built.
        /// </summary>
        private ObservableCollection<MainMenuItem> _secondaryMenuList = [];
        private bool _isBusy;
        private bool _firstLoadAfterActivation;
        /// <summary>
        /// May be null until preferences are assigned; members that read Preferences directly
        /// depend on it being set first.
        /// </summary>
        private CRSPreferences? _preference;
        #endregion Private Fields
    }
}
