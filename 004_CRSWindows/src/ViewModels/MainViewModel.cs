/*
 * Acts as the shell of the WPF main window. It owns one instance of every page view model, keyed
 * by PageViewModelID, and swaps CurrentPageViewModel when a navigation request arrives as a named
 * mediator notification or a messenger message. Every navigation passes through changeView, which
 * reloads preferences and subscription info and updates NavigationStack, whose top entry is the
 * page on screen. It then runs ProcessNavigation on the dispatcher to leave the old page, show the
 * new one, hand it its arguments, and recompute header text, header buttons and footer. Back
 * navigation pops that stack and re-enters changeView with the page underneath, or with the main
 * menu when nothing is left. The class also keeps the connectivity icon and the tooltip's service
 * list in step with network change events and the reachability service, and forwards the header
 * Refresh and Save buttons to the current page.
 */
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using com.fennozo.CRS.Windows.Models.Messages;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRS.Windows.Services.Reachability.Models;
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRS.Windows.ViewModels.ActivationViewModels;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using CRS.Fennozo.Resources.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ToolTip = System.Windows.Controls.ToolTip;


namespace com.fennozo.CRS.Windows.ViewModels
{
	public class MainViewModel : ViewModelBase
	{
		#region Fields
		private readonly ILogger<MainViewModel> _logger;
		private readonly IActivationHelperFunctions _activationHelperFunctions;
		private readonly IDeviceHelperFunctions _deviceHelperFunctions;
		private readonly IDeviceInfo _deviceInfoService;
		/// <summary>
		/// Used here only to read the current database version for the footer.
		/// </summary>
		private readonly IDataAccessServiceRouter _dataAccessServiceAccessor;
		private readonly INetworkStatusHelperFunctions _networkStatusHelperFunctions;
		private readonly ICRSPreferenceService _preferenceService;
		/// <summary>
		/// Supplies the initial service list (LastFetchedServices), raises ServicesChanged after a
		/// reachability refresh, and performs that refresh for loadingDataAsync and
		/// setConnectionStatus.
		/// </summary>
		private readonly IFennozoWebServicesAvailabilityBusinessService _fennozoServiceReachabilityBusinessService;
		private readonly ICheckFennozoServicesReachabilityBusinessService _checkFennozoServicesReachabilityBusinessService;
		private readonly IBuildListOfFennozoServicesBusinessService _buildListOfFennozoServiesBusinessService;
		private readonly ICRSVehicleFavouriteService _vehicleFavouriteService;
		private readonly ICRSMediatorService _crsMediatorService;
		private readonly INotificationDialogService _notificationService;
		private readonly IInterProcessCommunicationService _interProcessCommunicationService;
		private readonly IAzureAppConfigurationSyncService _azureAppConfigurationSyncService;
		/// <summary>
		/// Told about every page that becomes visible, both for the startup page in the constructor
		/// and in changeViewModel.
		/// </summary>
		private readonly ScreenTracker _screens;
		/// <summary>
		/// Reloaded on every changeView and in loadingDataAsync; ChangeCurrentFooter reads the
		/// region from whatever was loaded last.
		/// </summary>
		private CRSPreferences _preferences;
		/// <summary>
		/// Recreated on every changeView; ChangeCurrentFooter reads its SubscriptionInfo, so the
		/// footer cannot be built before at least one changeView has run.
		/// </summary>
		private IActivation _currentActivation;
		#endregion Fields

		#region Properties

		#region Public Properties
		public string Title
		{
			get
			{
				return Resource.CRS_CAMELCASE;
			}
		}

		/// <summary>
		/// Static, so it is shared by all instances; the constructor resets it to false, and
		/// ChangeCurrentFooter does nothing while it stays false.
		/// </summary>
		public static bool AppInitialized;

		private ViewModelBase _currentPageViewModel;
		/// <summary>
		/// Only ever holds one of the instances stored in ViewModels: the startup page set by the
		/// constructor or the page chosen by changeViewModel.
		/// </summary>
		public ViewModelBase CurrentPageViewModel
		{
			get => _currentPageViewModel;

			set => Set(ref _currentPageViewModel, value);
		}

		private IDictionary<PageViewModelID, ViewModelBase> _viewModels;
		/// <summary>
		/// Created on first access and filled once by the constructor. The same instance is shown
		/// on every visit to a page, so a page keeps whatever state it had when it was last left.
		/// </summary>
		public IDictionary<PageViewModelID, ViewModelBase> ViewModels
		{
			get
			{
				if (_viewModels is null)
				{
					_viewModels = new Dictionary<PageViewModelID, ViewModelBase>();
				}
				return _viewModels;
			}
		}

		private Stack<PageViewModelID> _navigationStack;
		/// <summary>
		/// The top entry (First or Peek) is the current page. The main menu and startup pages are
		/// never on the stack, because changeView clears it for them instead of pushing, so an
		/// empty stack means one of those two pages, or the startup page shown by the constructor.
		/// </summary>
		public Stack<PageViewModelID> NavigationStack
		{
			get
			{
				if (_navigationStack is null)
				{
					_navigationStack = new Stack<PageViewModelID>();
				}
				return _navigationStack;
			}
		}

		/// <summary>
		/// True by default. popToPreviousView clears it for a single back step, so onNavigateBack
		/// skips the page's callback and the download prompt. onNavigateBack sets it back to true
		/// before popping.
		/// </summary>
		private bool _triggeredByUser = true;

		/// <summary>
		/// The window starts minimised; loadingDataAsync switches it to Maximized or Normal
		/// according to the StartupMaximized preference.
		/// </summary>
		private WindowState _windowState = WindowState.Minimized;
		public WindowState WindowState
		{
			get => _windowState;
			set => this.Set(ref this._windowState, value);
		}

		private string _currentHeader;
		public string CurrentHeader
		{
			get => _currentHeader;
			set => Set(ref _currentHeader, value);
		}

		public string SaveChanges { get; set; }

		private string _crsEdition;
		public string CrsEdition
		{
			get => _crsEdition;
			set => Set(ref _crsEdition, value);
		}

		private string _dbRegion;
		public string DbRegion
		{
			get => _dbRegion;
			set => Set(ref _dbRegion, value);
		}

		private string _footerLine1;
		public string FooterLine1
		{
			get => _footerLine1;
			set => Set(ref _footerLine1, value);
		}

		private Brush _footerLine1Color;
		public Brush FooterLine1Color
		{
			get => _footerLine1Color;
			set => Set(ref _footerLine1Color, value);
		}

		private int _footerLine1Size;
		public int FooterLine1Size
		{
			get => _footerLine1Size;
			set => Set(ref _footerLine1Size, value);
		}

		private int _footerLine1RowSpan;
		public int FooterLine1RowSpan
		{
			get => _footerLine1RowSpan;
			set => Set(ref _footerLine1RowSpan, value);
		}

		private string _footerLine2;
		public string FooterLine2
		{
			get => _footerLine2;
			set => Set(ref _footerLine2, value);
		}

		private Brush _footerLine2Color;
		public Brush FooterLine2Color
		{
			get => _footerLine2Color;
			set => Set(ref _footerLine2Color, value);
		}

		private bool _footerVisible;
		public bool FooterVisible
		{
			get => _footerVisible;
			set => Set(ref _footerVisible, value);
		}

		/// <summary>
		/// Applies footer messages sent by pages. Content is either [text, colour], shown as one
		/// large line, or [line1, line2, colour1, colour2], shown as two small lines. Colours are
		/// parsed by BrushConverter, so colour names such as "Red" and hex strings such as
		/// "#FF0000" both work.
		/// </summary>
		private void SetFooterText(GenericMessage<List<string>> obj)
		{
			// With an empty stack, FirstOrDefault yields the enum's zero value, so a sender is
			// accepted only if it carries that value.
			PageViewModelID currentPageViewModelID = NavigationStack.FirstOrDefault();
			// Only the page on top of the stack may set the footer, so a page that has been left
			// cannot overwrite it. Sender must hold a PageViewModelID value: the cast unboxes, and
			// it throws InvalidCastException if Sender holds something else, such as a string.
			if ((PageViewModelID)obj.Sender != currentPageViewModelID)
			{
				return;
			}

			List<string> footerParameters = obj.Content;
			// Two entries, e.g. ["Offline", "Red"], put "Offline" in red at size 24 across both
			// rows and clear FooterLine2. FooterLine2Color keeps its old value.
			if (footerParameters.Count == 2)
			{
				this.FooterLine1 = footerParameters[0];
				this.FooterLine1Color = (Brush)new BrushConverter().ConvertFromString(footerParameters[1]);
				this.FooterLine1Size = 24;
				this.FooterLine1RowSpan = 2;
				this.FooterLine2 = null;
			}
			else
			{
				// Any count other than two is read as four entries: indexes 0 and 1 are the texts,
				// 2 and 3 their colours. A list with fewer than four entries, including an empty
				// list, throws ArgumentOutOfRangeException at the first missing index.
				this.FooterLine1 = footerParameters[0];
				this.FooterLine1Color = (Brush)new BrushConverter().ConvertFromString(footerParameters[2]);
				this.FooterLine1Size = 15;
				this.FooterLine1RowSpan = 1;
				this.FooterLine2 = footerParameters[1];
				this.FooterLine2Color = (Brush)new BrushConverter().ConvertFromString(footerParameters[3]);
			}
		}

		/// <summary>
		/// Empties both texts but keeps colours, size and row span; ProcessNavigation calls this as
		/// the last step of every navigation.
		/// </summary>
		public void ClearFooterText()
		{
			this.FooterLine1 = string.Empty;
			this.FooterLine2 = string.Empty;
		}

		private bool _isBusy;
		/// <summary>
		/// Mirrors IsBusy messages from other view models (see isBusyPropertyChanged); CanRefresh
		/// reads it to block the Refresh command.
		/// </summary>
		public bool IsBusy
		{
			get => _isBusy;
			set => Set(ref _isBusy, value);
		}

		private string _settingsMode;
		public string SettingsMode
		{
			get => _settingsMode;
			set => Set(ref _settingsMode, value);
		}

		private bool _isMainMenuVisible;
		public bool IsMainMenuVisible
		{
			get => _isMainMenuVisible;
			set => Set(ref _isMainMenuVisible, value);
		}

		private bool _isHomeVisible;
		public bool IsHomeVisible
		{
			get => _isHomeVisible;
			set => Set(ref _isHomeVisible, value);
		}

		private bool _isFormButtonVisible;
		public bool IsFormButtonVisible
		{
			get => _isFormButtonVisible;
			set => Set(ref _isFormButtonVisible, value);
		}

		private bool _isFavouritesVisible;
		public bool IsFavouritesVisible
		{
			get => _isFavouritesVisible;
			set => Set(ref _isFavouritesVisible, value);
		}

		private bool _isFavouriteFilledVisible;
		public bool IsFavouriteFilledVisible
		{
			get => _isFavouriteFilledVisible;
			set => Set(ref _isFavouriteFilledVisible, value);
		}

		private bool _isConnectivityHidden;
		/// <summary>
		/// Copied from the ConnectivityHidden preference on every changeView.
		/// </summary>
		public bool IsConnectivityHidden
		{
			get => _isConnectivityHidden;

			set => Set(ref _isConnectivityHidden, value);
		}

		private bool _isFullWidthContent;
		/// <summary>
		/// True only for the camera, scanner and vehicle graphic pages; see ChangeFullScreenStatus.
		/// </summary>
		public bool IsFullWidthContent
		{
			get => _isFullWidthContent;

			set => Set(ref _isFullWidthContent, value);
		}

		private bool _isVehicleListVisible;
		public bool IsVehicleListVisible
		{
			get => _isVehicleListVisible;
			set => Set(ref _isVehicleListVisible, value);
		}

		private bool _isRefreshVisible;
		public bool IsRefreshVisible
		{
			get => _isRefreshVisible;
			set => Set(ref _isRefreshVisible, value);
		}

		private bool _isSaveDisabledVisible;
		public bool IsSaveDisabledVisible
		{
			get => _isSaveDisabledVisible;
			set => Set(ref _isSaveDisabledVisible, value);
		}

		private bool _isSaveEnabledVisible;
		public bool IsSaveEnabledVisible
		{
			get => _isSaveEnabledVisible;
			set => Set(ref _isSaveEnabledVisible, value);
		}

		private bool _backButtonVisible;
		/// <summary>
		/// Written as a side effect of canNavigateBack, which runs whenever GoBackCommand's
		/// CanExecute is evaluated.
		/// </summary>
		public bool BackButtonVisible
		{
			get => _backButtonVisible;
			set => Set(ref _backButtonVisible, value);
		}

		private string _isConnected;
		/// <summary>
		/// Holds the image path of the connectivity icon (green, red or yellow), not a flag.
		/// </summary>
		public string IsConnected
		{
			get => _isConnected;
			set => Set(ref _isConnected, value);
		}

		private string _backLabel;
		public string BackLabel
		{
			get => _backLabel;
			set => Set(ref _backLabel, value);
		}

		private string _refreshLabel;
		public string RefreshLabel
		{
			get => _refreshLabel;
			set => Set(ref _refreshLabel, value);
		}

		private string _favouriteLabel;
		public string FavouriteLabel
		{
			get => _favouriteLabel;
			set => Set(ref _favouriteLabel, value);
		}

		private string _vehicleListLabel;
		public string VehicleListLabel
		{
			get => _vehicleListLabel;
			set => Set(ref _vehicleListLabel, value);
		}

		private string _crsManagementLabel;
		public string CRSManagementLabel
		{
			get => _crsManagementLabel;
			set => Set(ref _crsManagementLabel, value);
		}

		private string _homeLabel;
		public string HomeLabel
		{
			get => _homeLabel;
			set => Set(ref _homeLabel, value);
		}

		private string _saveLabel;
		public string SaveLabel
		{
			get => _saveLabel;
			set => Set(ref _saveLabel, value);
		}

		private BindingList<FennozoServiceModel> _fennozoServices;
		/// <summary>
		/// Replaced as a whole rather than edited in place, so bindings learn about changes through
		/// this property's change notification.
		/// </summary>
		public BindingList<FennozoServiceModel> FennozoServices
		{
			get => _fennozoServices;
			set => Set(ref _fennozoServices, value);
		}

		private string _serviceAddress;
		public string ServiceAddress
		{
			get => _serviceAddress;
			set => Set(ref _serviceAddress, value);
		}

		private string _status;
		public string Status
		{
			get => _status;
			set => Set(ref _status, value);
		}

		public RelayCommand ExecuteCommand { get; }
		public RelayCommand LoadingCommand { get; set; }
		public RelayCommand GoToManagementCommand { get; set; }
		public RelayCommand GoBackCommand { get; set; }
		public RelayCommand GoHomeCommand { get; set; }
		public RelayCommand FavouritesCommand { get; set; }
		public RelayCommand FavouriteFilledCommand { get; set; }
		public RelayCommand VehicleListCommand { get; set; }
		public RelayCommand RefreshCommand { get; set; }
		public RelayCommand ConnectionCommand { get; set; }
		public RelayCommand SavePreferencesCommand { get; set; }
		public RelayCommand CloseErrorMessageCommand { get; set; }

		/// <summary>
		/// changeView invokes this handler on every navigation without checking it for null, so the
		/// window hosting this view model has to assign it before the first navigation.
		/// </summary>
		public EventHandler CloseConnectivityTooltipCommand { get; set; }

		#endregion Public Properties

		#endregion Properties

		#region CTors

		/// <summary>
		/// Resolves every page view model from App.ServiceProvider rather than from its own
		/// parameters. App.ServiceProvider must therefore be built before this constructor runs,
		/// and every page type must be registered, or GetRequiredService throws
		/// InvalidOperationException.
		/// </summary>
		public MainViewModel(ILogger<MainViewModel> logger,
			ICRSPreferenceService preferenceService,
			ICRSVehicleFavouriteService vehicleFavouriteService,
			IActivationHelperFunctions activationFunctions,
			IDataAccessServiceRouter dataAccessServiceAccessor,
			IDeviceHelperFunctions deviceHelperFunctions,
			IDeviceInfo deviceInfoService,
			INotificationDialogService notificationDialogService,
			INetworkStatusHelperFunctions networkStatusHelperFunctions,
			ICheckFennozoServicesReachabilityBusinessService checkFennozoServicesReachabilityBusinessService,
			IBuildListOfFennozoServicesBusinessService buildListOfFennozoServiesBusinessService,
			ICRSMediatorService crsMediatorService,
			IInterProcessCommunicationService interProcessCommunicationService,
			IFennozoWebServicesAvailabilityBusinessService fennozoServiceReachabilityBusinessService,
			IAzureAppConfigurationSyncService azureAppConfigurationSyncService,
			ScreenTracker screens)
		{
			this._logger = logger ?? throw new ArgumentNullException($"{nameof(logger)}");
			this._screens = screens ?? throw new ArgumentNullException(nameof(screens));
			// Resetting the static flag here keeps footer updates off for this instance until
			// AppInitialized is set to true again.
			AppInitialized = false;
			this._activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException($"{nameof(activationFunctions)}");
			this._deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException($"{nameof(deviceHelperFunctions)}");
			this._deviceInfoService = deviceInfoService ?? throw new ArgumentNullException($"{nameof(deviceInfoService)}");
			this._dataAccessServiceAccessor = dataAccessServiceAccessor ?? throw new ArgumentNullException($"{nameof(dataAccessServiceAccessor)}");
			this._networkStatusHelperFunctions = networkStatusHelperFunctions ?? throw new ArgumentNullException($"{nameof(networkStatusHelperFunctions)}");
			this._vehicleFavouriteService = vehicleFavouriteService ?? throw new ArgumentNullException($"{nameof(vehicleFavouriteService)}");
			this._preferenceService = preferenceService ?? throw new ArgumentNullException($"{nameof(preferenceService)}");
			this._checkFennozoServicesReachabilityBusinessService = checkFennozoServicesReachabilityBusinessService ?? throw new ArgumentNullException($"{nameof(checkFennozoServicesReachabilityBusinessService)}");
			this._buildListOfFennozoServiesBusinessService = buildListOfFennozoServiesBusinessService ?? throw new ArgumentNullException($"{nameof(buildListOfFennozoServiesBusinessService)}");
			this._crsMediatorService = crsMediatorService ?? throw new ArgumentNullException($"{nameof(crsMediatorService)}");
			this._notificationService = notificationDialogService ?? throw new ArgumentNullException($"{nameof(notificationDialogService)}");
			this._interProcessCommunicationService = interProcessCommunicationService ?? throw new ArgumentNullException($"{nameof(interProcessCommunicationService)}");
			this._fennozoServiceReachabilityBusinessService = fennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException($"{nameof(fennozoServiceReachabilityBusinessService)}");
			this._azureAppConfigurationSyncService = azureAppConfigurationSyncService ?? throw new ArgumentNullException($"{nameof(azureAppConfigurationSyncService)}");

			// Dictionary.Add throws ArgumentException on a duplicate key, so each id may appear
			// only once in this list. Navigating to an id that has no entry here throws
			// KeyNotFoundException in changeView.
			this.ViewModels.Add(PageViewModelID.MAIN_MENU_VIEWMODEL, App.ServiceProvider.GetRequiredService<MainMenuViewModel>());
			this.ViewModels.Add(PageViewModelID.MANUAL_SELECTION_VIEWMODEL, App.ServiceProvider.GetRequiredService<ManualSelectionViewModel>());
			this.ViewModels.Add(PageViewModelID.SETTINGS_VIEWMODEL, App.ServiceProvider.GetRequiredService<SettingsViewModel>());
			this.ViewModels.Add(PageViewModelID.CONTACT_VIEWMODEL, App.ServiceProvider.GetRequiredService<ContactViewModel>());
			this.ViewModels.Add(PageViewModelID.MANAGEMENT_VIEWMODEL, App.ServiceProvider.GetRequiredService<ManagementViewModel>());
			this.ViewModels.Add(PageViewModelID.MAIN_MENU_EDITOR_VIEWMODEL, App.ServiceProvider.GetRequiredService<MainMenuEditorViewModel>());
			this.ViewModels.Add(PageViewModelID.LICENCE_PLATE_SELECTION, App.ServiceProvider.GetRequiredService<LicencePlateSelectionViewModel>());
			this.ViewModels.Add(PageViewModelID.VINCODE_SELECTION_VIEWMODEL, App.ServiceProvider.GetRequiredService<VINCodeSelectionViewModel>());
			this.ViewModels.Add(PageViewModelID.QRCODE_SELECTION_VIEWMODEL, App.ServiceProvider.GetRequiredService<QRCodeSelectionViewModel>());
			this.ViewModels.Add(PageViewModelID.CRSID_SELECTION_VIEWMODEL, App.ServiceProvider.GetRequiredService<CRSIDSelectionViewModel>());
			this.ViewModels.Add(PageViewModelID.OEMID_SELECTION_VIEWMODEL, App.ServiceProvider.GetRequiredService<OEMIDSelectionViewModel>());
			this.ViewModels.Add(PageViewModelID.VEHICLE_FAVORITES_SELECTION_VIEWMODEL, App.ServiceProvider.GetRequiredService<VehicleFavouritesSelectionViewModel>());
			this.ViewModels.Add(PageViewModelID.DC_RESULTS_SELECTION_VIEWMODEL, App.ServiceProvider.GetRequiredService<DispatchCenterResultsViewModel>());
			this.ViewModels.Add(PageViewModelID.DOWNLOAD_VIEWMODEL, App.ServiceProvider.GetRequiredService<DownloadViewModel>());
			this.ViewModels.Add(PageViewModelID.STARTUP_VIEWMODEL, App.ServiceProvider.GetRequiredService<StartupViewModel>());
			this.ViewModels.Add(PageViewModelID.VIEW_DOCUMENT_VIEWMODEL, App.ServiceProvider.GetRequiredService<DocumentViewerViewModel>());
			this.ViewModels.Add(PageViewModelID.VEHICLE_GRAPHIC_VIEWMODEL, App.ServiceProvider.GetRequiredService<VehicleGraphicViewModel>());
			this.ViewModels.Add(PageViewModelID.VRS_RESULT_VIEWMODEL, App.ServiceProvider.GetRequiredService<VrsResultViewModel>());
			this.ViewModels.Add(PageViewModelID.UPDATEMANAGEMENT_VIEWMODEL, App.ServiceProvider.GetRequiredService<UpdateManagementViewModel>());
			this.ViewModels.Add(PageViewModelID.ACTIVATION_FAILURE_VIEWMODEL, App.ServiceProvider.GetRequiredService<ActivationFailureViewModel>());
			this.ViewModels.Add(PageViewModelID.ACTIVATION_SUCCESSFUL_VIEWMODEL, App.ServiceProvider.GetRequiredService<ActivationSuccessfulViewModel>());
			this.ViewModels.Add(PageViewModelID.APPMODE_SELECTION_VIEWMODEL, App.ServiceProvider.GetRequiredService<AppModeSelectionViewModel>());
			this.ViewModels.Add(PageViewModelID.CONNECTION_STATE_SELECTION_VIEWMODEL, App.ServiceProvider.GetRequiredService<ConnectionStateSelectionViewModel>());
			this.ViewModels.Add(PageViewModelID.LICENCE_MANAGEMENT_VIEWMODEL, App.ServiceProvider.GetRequiredService<LicenceManagementViewModel>());
			this.ViewModels.Add(PageViewModelID.LICENCE_TYPE_SELECTION_VIEWMODEL, App.ServiceProvider.GetRequiredService<LicenceTypeSelectionViewModel>());
			this.ViewModels.Add(PageViewModelID.OFFLINE_RENEWAL_SINGLESEAT_VIEWMODEL, App.ServiceProvider.GetRequiredService<OfflineRenewalSingleSeatViewModel>());
			this.ViewModels.Add(PageViewModelID.OFFLINE_SINGLESEAT_ACTIVATION_VIEWMODEL, App.ServiceProvider.GetRequiredService<OfflineSingleSeatActivationViewModel>());
			this.ViewModels.Add(PageViewModelID.ONLINE_ACTIVATION_VIEWMODEL, App.ServiceProvider.GetRequiredService<OnlineActivationViewModel>());
			this.ViewModels.Add(PageViewModelID.RENEWAL_FAILURE_VIEWMODEL, App.ServiceProvider.GetRequiredService<RenewalFailureViewModel>());
			this.ViewModels.Add(PageViewModelID.RENEWAL_SUCCESSFUL_VIEWMODEL, App.ServiceProvider.GetRequiredService<RenewalSuccessfulViewModel>());
			this.ViewModels.Add(PageViewModelID.UNSUBSCRIBE_VIEWMODEL, App.ServiceProvider.GetRequiredService<UnsubscribeViewModel>());
			this.ViewModels.Add(PageViewModelID.REGISTERED_DATA_VIEWMODEL, App.ServiceProvider.GetRequiredService<RegisteredDataViewModel>());
			this.ViewModels.Add(PageViewModelID.UNSUBSCRIBE_FAILURE_VIEWMODEL, App.ServiceProvider.GetRequiredService<UnsubscribeFailureViewModel>());
			this.ViewModels.Add(PageViewModelID.OCR_VIEWMODEL, App.ServiceProvider.GetRequiredService<OCRViewModel>());
			this.ViewModels.Add(PageViewModelID.BAR_CODE_SCANNER_VIEWMODEL, App.ServiceProvider.GetRequiredService<BarCodeScannerViewModel>());
			this.ViewModels.Add(PageViewModelID.VIN_OCR_SCANNER_VIEWMODEL, App.ServiceProvider.GetRequiredService<VinOcrScannerViewModel>());
			this.ViewModels.Add(PageViewModelID.SEARCH_VIEWMODEL, App.ServiceProvider.GetRequiredService<SearchViewModel>());
			this.ViewModels.Add(PageViewModelID.HANDOVER_OVERVIEW_VIEWMODEL, App.ServiceProvider.GetRequiredService<HandoverOverviewViewModel>());
			this.ViewModels.Add(PageViewModelID.HANDOVER_FORM_VIEWMODEL, App.ServiceProvider.GetRequiredService<HandoverFormViewModel>());
			this.ViewModels.Add(PageViewModelID.HANDOVER_SUBMITTED_FORMS_OVERVIEW_VIEWMODEL, App.ServiceProvider.GetRequiredService<SubmittedHandoverOverviewViewModel>());
			this.ViewModels.Add(PageViewModelID.HANDOVER_SUBMITTED_FORM_VIEWMODEL, App.ServiceProvider.GetRequiredService<SubmittedHandoverViewModel>());
			this.FooterVisible = true;
			// The startup page is shown directly, bypassing changeView. No activation is loaded,
			// the navigation stack stays empty, and the header flags are set by hand in the lines
			// that follow.
			this.CurrentPageViewModel = this.ViewModels[PageViewModelID.STARTUP_VIEWMODEL];
			this._screens.Show(PageViewModelID.STARTUP_VIEWMODEL);
			this.CurrentHeader = Resource.CRS_CAMELCASE;
			this.IsMainMenuVisible = false;
			this.IsFavouritesVisible = false;
			this.IsFavouriteFilledVisible = false;
			this.IsVehicleListVisible = false;
			this.IsHomeVisible = false;
			this.IsSaveDisabledVisible = false;
			this.IsSaveEnabledVisible = false;
			this.SettingsMode = string.Empty;

			// See loadingDataAsync for why this command must execute only once.
			this.LoadingCommand = new RelayCommand(async () => await this.loadingDataAsync());
			// canNavigateBack doubles as CanExecute, so every RaiseCanExecuteChanged also
			// refreshes BackButtonVisible. A command-triggered back step uses the current
			// _triggeredByUser value and no page arguments.
			this.GoBackCommand = new RelayCommand(async () => await this.onNavigateBack(), this.canNavigateBack);
			this.GoHomeCommand = new RelayCommand(navigateToHome);
			this.GoToManagementCommand = new RelayCommand(navigateToManagement);
			// Re-evaluates connectivity on demand, the same way the network change subscription
			// below does.
			this.ConnectionCommand = new RelayCommand(() => { this.setConnectionStatus(); });
			// The empty star adds the current vehicle to the favourites; the filled star removes
			// it.
			this.FavouritesCommand = new RelayCommand(this.onAddToFavourite);
			this.FavouriteFilledCommand = new RelayCommand(this.onRemoveFromFavourite);
			this.VehicleListCommand = new RelayCommand(OnGoVehicleFavouritesSelection);
			// Refresh is forwarded to the current page by CheckForUpdates and is blocked while
			// IsBusy is true.
			this.RefreshCommand = new RelayCommand(CheckForUpdates, CanRefresh);
			this.SavePreferencesCommand = new RelayCommand(SavePreferences);

			// Mediator keys are plain strings and must match the Notify call exactly;
			// navigateToHome and navigateToManagement below use "GoToMainMenu" and
			// "GoToManagement". Each handler receives one object argument, but only some of them
			// pass it on as page arguments.
			this._crsMediatorService.Subscribe("GoBack", async (object x) => await this.onGoBack(x));
			this._crsMediatorService.Subscribe("GoToMainMenu", this.onGoMainMenu);
			this._crsMediatorService.Subscribe("GoToManualCarSelection", this.OnGoManualCarSelection);
			this._crsMediatorService.Subscribe("GoToManualTruckSelection", this.OnGoManualTruckSelection);
			this._crsMediatorService.Subscribe("GoToManualBusSelection", this.OnGoManualBusSelection);
			this._crsMediatorService.Subscribe("GoToManualSpecialVehicleSelection", this.OnGoManualSpecialVehicleSelection);
			this._crsMediatorService.Subscribe("GoToManualMotorSelection", this.OnGoManualMotorSelection);
			this._crsMediatorService.Subscribe("GoToManualEnergyStorageSystemsSelection", this.OnGoManualEnergyStorageSystemsSelection);
			this._crsMediatorService.Subscribe("GoToManualCamperSelection", this.OnGoManualCamperSelection);
			this._crsMediatorService.Subscribe("GoToManualAgriculturalVehiclesSelection", this.OnGoManualAgriculturalVehiclesSelection);
			this._crsMediatorService.Subscribe("GoToManualConstructionVehiclesSelection", this.OnGoManualConstructionVehiclesSelection);
			this._crsMediatorService.Subscribe("GoToManualVesselsSelection", this.OnGoManualVesselsSelection);
			this._crsMediatorService.Subscribe("GoToManualTrailersSelection", this.OnGoManualTrailersSelection);
			this._crsMediatorService.Subscribe("GoToLicencePlateSelection", this.OnGoLicencePlateSelection);
			this._crsMediatorService.Subscribe("GoToVINCodeSelection", this.OnGoVINCodeSelection);
			this._crsMediatorService.Subscribe("GoToQRCodeSelection", this.OnGoQRCodeSelection);
			this._crsMediatorService.Subscribe("GoToCRSIDSelection", this.OnGoCRSIDSelection);
			this._crsMediatorService.Subscribe("GoToOEMIDSelection", this.OnGoOEMIDSelection);
			this._crsMediatorService.Subscribe("GoToVehicleFavouritesSelection", this.OnGoVehicleFavouritesSelection);
			this._crsMediatorService.Subscribe("GoToDCResultsSelection", this.OnGoDCResultsSelection);
			this._crsMediatorService.Subscribe("GoToSettings", this.OnGoSettings);
			this._crsMediatorService.Subscribe("GoToContact", this.OnGoContact);
			this._crsMediatorService.Subscribe("GoToManagement", this.OnGoManagement);
			this._crsMediatorService.Subscribe("GoToMainMenuEditor", this.OnGoMainMenuEditor);
			this._crsMediatorService.Subscribe("GoToDownload", this.OnGoDownload);
			this._crsMediatorService.Subscribe("GoToDocumentViewer", this.OnGoDocumentViewer);
			this._crsMediatorService.Subscribe("GoToBarCodeScanner", this.OnGoBarCodeScanner);
			this._crsMediatorService.Subscribe("GoToVinOcrScanner", this.OnGoVinOcrScanner);
			this._crsMediatorService.Subscribe("GoToVehicleGraphics", this.OnGoVehicleGraphic);
			this._crsMediatorService.Subscribe("GoToVrsResult", this.OnGoVrsResult);
			this._crsMediatorService.Subscribe("GoToUpdateManagement", this.OnGoToUpdateManagement);
			this._crsMediatorService.Subscribe("GoToActivationFailure", this.OnGoToActivationFailure);
			this._crsMediatorService.Subscribe("GoToActivationSuccessful", this.OnGotoActivationSuccessful);
			this._crsMediatorService.Subscribe("GoToAppmodeSelection", this.OnGoToAppmodeSelection);
			this._crsMediatorService.Subscribe("GoToConnectionStateSelection", this.OnGoToConnectionStateSelection);
			this._crsMediatorService.Subscribe("GoToLicenceManagement", this.OnGoToLicenceManagement);
			this._crsMediatorService.Subscribe("GoToLicencetypeSelection", this.OnGoToLicencetypeSelection);
			this._crsMediatorService.Subscribe("GoToOfflineRenewalSingleseat", this.OnGotoOfflineRenewalSingleseat);
			this._crsMediatorService.Subscribe("GoToOfflineSingleseatActivation", this.OnGoToOfflineSingleseatActivation);
			this._crsMediatorService.Subscribe("GoToOnlineActivation", this.OnGoToOnlineActivation);
			this._crsMediatorService.Subscribe("GoToRenewalFailure", this.OnGoToRenewalFailure);
			this._crsMediatorService.Subscribe("GoToRenewalSuccessful", this.OnGoToRenewalSuccessful);
			this._crsMediatorService.Subscribe("GoToUnsubscribe", this.OnGoToUnsubscribe);
			this._crsMediatorService.Subscribe("GoToStartup", this.OnGoToStartup);
			this._crsMediatorService.Subscribe("GoToRegisteredData", this.OnGoToRegisteredData);
			this._crsMediatorService.Subscribe("GoToUnsubscribeFailure", this.OnGoToUnsubscribeFailure);
			this._crsMediatorService.Subscribe("GoToOCR", this.OnGoToOCR);
			// Query entries take no argument and return a boxed value: GetPreviousPage returns the
			// page under the current one, and IsOnLicencePlatePage and IsOnVinPage report whether
			// that page is on top of the stack.
			this._crsMediatorService.Subscribe("GetPreviousPage", () => (object)this.getPreviousPage());
			this._crsMediatorService.Subscribe("IsOnLicencePlatePage", () => (object)this.IsOnPage(PageViewModelID.LICENCE_PLATE_SELECTION));
			this._crsMediatorService.Subscribe("IsOnVinPage", () => (object)this.IsOnPage(PageViewModelID.VINCODE_SELECTION_VIEWMODEL));
			this._crsMediatorService.Subscribe("GoToLicencePlateSelectionFromURL", this.OnGoLicencePlateSelectionFromUrl);
			this._crsMediatorService.Subscribe("GoToVINCodeSelectionFromURL", this.OnGoVINCodeSelectionFromUrl);
			this._crsMediatorService.Subscribe("GoToSearch", this.OnGoToSearch);
			// Only the submitted-form route forwards its argument, which
			// SubmittedHandoverViewModel receives through SetForm.
			this._crsMediatorService.Subscribe("GoToHandoverOverview", (object _) => this.changeView(PageViewModelID.HANDOVER_OVERVIEW_VIEWMODEL));
			this._crsMediatorService.Subscribe("GoToHandoverSubmittedFormsOverview", (object _) => this.changeView(PageViewModelID.HANDOVER_SUBMITTED_FORMS_OVERVIEW_VIEWMODEL));
			this._crsMediatorService.Subscribe("GoToHandoverSubmittedFrom", (object args) => this.changeView(PageViewModelID.HANDOVER_SUBMITTED_FORM_VIEWMODEL, args));


			// These registrations use tokens, so only messages sent with the matching token string
			// reach them. The message content is ignored here, and both open the handover form
			// page.
			this.MessengerInstance.Register<GenericMessage<FormStatusModel>>(this, "HANDOVER_CONTINUE_DRAFT", (_) => this.changeView(PageViewModelID.HANDOVER_FORM_VIEWMODEL));
			this.MessengerInstance.Register<GenericMessage<FormRootNode>>(this, "HANDOVER_START_NEW_FORM", (_) => this.changeView(PageViewModelID.HANDOVER_FORM_VIEWMODEL));

			// The returned task is not awaited, so the constructor continues while the server
			// starts.
			this._interProcessCommunicationService.StartIPCServerAsync();
			this.MessengerInstance.Register(this, new Action<GenericMessage<List<string>>>(this.SetFooterText));
			this.MessengerInstance.Register(this, new Action<GenericMessage<string>>(this.setCurrentHeader));
			// Both PropertyChangedMessage<bool> handlers receive every such message, and each
			// filters by PropertyName.
			this.MessengerInstance.Register(this, new Action<PropertyChangedMessage<bool>>(this.isBusyPropertyChanged));
			this.MessengerInstance.Register(this, new Action<PropertyChangedMessage<bool>>(this.isSettingsModifiedChanged));
			this.MessengerInstance.Register(this, new Action<GenericMessage<PopToPreviousView>>(async (m) => await this.popToPreviousView(m)));

			// NetworkChange events can be raised off the UI thread. Both kinds are mapped to Unit
			// so the merged stream calls setConnectionStatus for either an availability change or
			// an address change.
			var addrChanged = Observable
				.FromEventPattern<NetworkAddressChangedEventHandler, EventArgs>(
					h => NetworkChange.NetworkAddressChanged += h,
					h => NetworkChange.NetworkAddressChanged -= h)
				.Select(_ => Unit.Default);

			var availChanged = Observable
				.FromEventPattern<NetworkAvailabilityChangedEventHandler, NetworkAvailabilityEventArgs>(
					h => NetworkChange.NetworkAvailabilityChanged += h,
					h => NetworkChange.NetworkAvailabilityChanged -= h)
				.Select(_ => Unit.Default);

			availChanged
				.Merge(addrChanged)
				.Subscribe(_ => setConnectionStatus());

			
			// Seeds the tooltip list and the icon from the result the reachability service already
			// holds, before any refresh runs. All() is true for an empty list, so with no known
			// services the icon starts green.
			FennozoServices = new BindingList<FennozoServiceModel>(
				_fennozoServiceReachabilityBusinessService.LastFetchedServices.ToList());

			IsConnected = FennozoServices.All(service => service.IsReachable) ? "/Images/Wifigroen20x20.png" : "/Images/Wifirood20x20.png";
			_fennozoServiceReachabilityBusinessService.ServicesChanged += HandelServiceChanged;
		}

		/// <summary>
		/// Keeps the first entry for each Host (DistinctBy), so two entries for the same host with
		/// different reachability collapse to whichever came first. The icon is judged on this
		/// de-duplicated list through the service's static ServiceIsReachable check.
		/// </summary>
		private void HandelServiceChanged(object sender, FennozoWebServicesAvailabilityChangedEventArgs serviceArgs)
		{
			var distinctServices = serviceArgs.Services.DistinctBy(service => service.Host).ToList();
			FennozoServices = new BindingList<FennozoServiceModel>(distinctServices);
			IsConnected = FennozoServices.All(FennozoWebServicesAvailabilityBusinessService.ServiceIsReachable) ? "/Images/Wifigroen20x20.png" : "/Images/Wifirood20x20.png";
		}

		#endregion CTors

		#region Event Handlers
		/// <summary>
		/// Handles a back step requested by a page rather than by the user: the page's
		/// PreNavigateCallback and the download prompt are skipped, and the message's Args go to
		/// the page that becomes current. canNavigateBack is not consulted, so the stack must not
		/// be empty, or Pop throws InvalidOperationException.
		/// </summary>
		private async Task popToPreviousView(GenericMessage<PopToPreviousView> message)
		{
			this._triggeredByUser = false;
			await this.onNavigateBack(message.Content.Args);
		}

		/// <summary>
		/// The argument is ignored, and nothing happens while canNavigateBack is false, for example
		/// on the activation-successful page or with an empty stack.
		/// </summary>
		private async Task onGoBack(object obj)
		{
			if (this.canNavigateBack())
			{
				this._triggeredByUser = true;
				await this.onNavigateBack();
			}
		}

		/// <summary>
		/// Other bool property messages are ignored; only one named IsBusy updates the shell's
		/// flag.
		/// </summary>
		private void isBusyPropertyChanged(PropertyChangedMessage<bool> propertyDetails)
		{
			if (propertyDetails.PropertyName == nameof(this.IsBusy))
			{
				this.IsBusy = propertyDetails.NewValue;
			}
		}

		/// <summary>
		/// Afterwards exactly one of the two Save icons is visible. For the main menu editor the
		/// expected PropertyName is "CanExecuteChanged", which is what the nameof expression
		/// yields. A message that arrives while any other page is current changes nothing.
		/// </summary>
		private void isSettingsModifiedChanged(PropertyChangedMessage<bool> propertyDetails)
		{
			if (this.CurrentPageViewModel is SettingsViewModel && propertyDetails.PropertyName == nameof(SettingsViewModel.IsModified))
			{
				this.IsSaveDisabledVisible = !propertyDetails.NewValue;
				this.IsSaveEnabledVisible = propertyDetails.NewValue;
			}
			else if (this.CurrentPageViewModel is MainMenuEditorViewModel && propertyDetails.PropertyName == nameof(MainMenuEditorViewModel.SaveCommand.CanExecuteChanged))
			{
				this.IsSaveDisabledVisible = !propertyDetails.NewValue;
				this.IsSaveEnabledVisible = propertyDetails.NewValue;

			}
		}

		/// <summary>
		/// Back is allowed when the stack has an entry and its top is not
		/// ACTIVATION_SUCCESSFUL_VIEWMODEL. The result is stored in BackButtonVisible before it is
		/// returned, so every evaluation also updates the button.
		/// </summary>
		private bool canNavigateBack()
		{
			this.BackButtonVisible = this.NavigationStack.Count > 0 && this.NavigationStack.First() != PageViewModelID.ACTIVATION_SUCCESSFUL_VIEWMODEL;
			return this.BackButtonVisible;
		}

		/// <summary>
		/// Trace, with the top listed first: from [CONTACT, SETTINGS], back pops CONTACT and calls
		/// changeView(SETTINGS), which finds SETTINGS already on top and pushes nothing. Another
		/// back pops SETTINGS, leaves the stack empty and shows the main menu. args reach only a
		/// page taken from the stack, never the main menu fallback.
		/// </summary>
		private async Task onNavigateBack(object args = null)
		{
			if (this._triggeredByUser)
			{
				var originPage = this.NavigationStack.First();
				// A page implementing IPreNavigateCallback can veto leaving it; a false result
				// leaves both the stack and the page unchanged.
				if (this.ViewModels[originPage] is IPreNavigateCallback callBackPage && !await callBackPage.PreNavigateCallback())
				{
					return;
				}

				// Leaving the download page asks for confirmation. Yes broadcasts
				// CancelDownloadMessage before the pop; any other answer aborts the back step.
				if (originPage == PageViewModelID.DOWNLOAD_VIEWMODEL)
				{
					if (this._notificationService.ShowDialog(Resource.CRS_CAMELCASE, Resource.DOWNLOAD_CANCEL_DOWNLOAD, true, true, true, false) == MessageBoxResult.Yes)
					{
						MessengerInstance.Send(new GenericMessage<CancelDownloadMessage>(new CancelDownloadMessage()));
					}
					else
					{
						return;
					}
				}
			}
			// Reset before popping, so the next back step counts as user-triggered again,
			// including after a popToPreviousView.
			this._triggeredByUser = true;
			this.NavigationStack.Pop();
			if (this.NavigationStack.Count > 0)
			{
				PageViewModelID viewIndex = NavigationStack.First();
				this.changeView(viewIndex, args);
			}
			else
			{
				this.changeView(PageViewModelID.MAIN_MENU_VIEWMODEL);
			}
		}
		#endregion Event Handlers

		#region EventSubscriptions

		/// <summary>
		/// async void: callers cannot await it and return before the view has changed, and
		/// exceptions thrown after the first await, such as the CRSException below, are not seen by
		/// the caller.
		/// </summary>
		private async void changeView(PageViewModelID viewIndex, object args = null)
		{
			// Reloaded on each navigation, so saved settings such as ConnectivityHidden or the
			// footer's region apply from the next page change.
			this._preferences = this._preferenceService.Load();
			this.CloseConnectivityTooltipCommand.Invoke(this, new EventArgs());

			// A fresh activation object is built from the XML store on each navigation;
			// ChangeCurrentFooter later reads its SubscriptionInfo.
			this._currentActivation = this._activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.ONLINE, this._preferences);
			int result = await this._currentActivation.LoadSubscriptionInfo();
			// Any nonzero result aborts the navigation before the stack or the page changes.
			if (result != 0)
			{
				//full signal: not able to start/work or intialises as required 
				throw CRSException.Create(result);
			}

			this.IsConnectivityHidden = this._preferences.ConnectivityHidden;
			var currentPageViewModel = this.ViewModels[viewIndex];

			// Stack rules: main menu and startup clear the stack and are never pushed, and any
			// other page is pushed unless it is already on top. Re-opening the current page, or
			// re-entering it from onNavigateBack, therefore adds nothing. E.g. from [] Settings
			// gives [SETTINGS], Contact then gives [CONTACT, SETTINGS], and the main menu gives
			// [].
			if (viewIndex == PageViewModelID.MAIN_MENU_VIEWMODEL || viewIndex == PageViewModelID.STARTUP_VIEWMODEL)
			{
				NavigationStack.Clear();
			}
			else if (this.NavigationStack.Count == 0)
			{
				NavigationStack.Push(viewIndex);
			}
			else if (this.NavigationStack.First() != viewIndex)
			{
				NavigationStack.Push(viewIndex);
			}

			// Button labels and tooltip captions are reread from Resource on every navigation, so
			// they show whatever Resource returns at that moment.
			this.setTranslationText();

			// Dispatcher.Invoke blocks until ProcessNavigation has run on the UI thread, whichever
			// thread changeView resumed on after its await.
			Application.Current.Dispatcher.Invoke(() =>
			{
				ProcessNavigation(viewIndex, args);
			});
		}

		/// <summary>
		/// Dispatcher.FromThread returns null for a thread that never created a Dispatcher, so this
		/// is true only on a thread that has one.
		/// </summary>
		private bool ShouldExecuteOnMainThread()
		{
			return Dispatcher.FromThread(Thread.CurrentThread) != null;
		}

		/// <summary>
		/// Order matters. The back button is re-evaluated against the already updated stack. The
		/// outgoing page is handled before CurrentPageViewModel changes, because
		/// leaveCurrentViewModel inspects it. Header, buttons and footer are computed only after
		/// the new page is in place.
		/// </summary>
		private void ProcessNavigation(PageViewModelID viewIndex, object args)
		{

			this.GoBackCommand.RaiseCanExecuteChanged();

			this.leaveCurrentViewModel();

			this.ChangeFullScreenStatus(viewIndex);

			this.changeViewModel(viewIndex, args);

			this.changeCurrentHeader(viewIndex);

			this.ChangeCurrentFooter(viewIndex);

			// Runs after the page has received its arguments, so footer text set through
			// SetFooterText earlier in this navigation is emptied; only footer messages sent after
			// this point stay visible.
			this.ClearFooterText();

		}

		/// <summary>
		/// Only the dispatch-center results page needs a hook when left: its periodic check is
		/// stopped on every navigation away from it, including one that shows the same page again.
		/// </summary>
		private void leaveCurrentViewModel()
		{
			if (this.CurrentPageViewModel is DispatchCenterResultsViewModel dcResultsVM)
			{
				dcResultsVM.StopPeriodicCheck();
			}
		}

		/// <summary>
		/// These four pages use the full content width; every other page resets the flag to false.
		/// </summary>
		private void ChangeFullScreenStatus(PageViewModelID viewIndex)
		{
			this.IsFullWidthContent = viewIndex == PageViewModelID.VEHICLE_GRAPHIC_VIEWMODEL || viewIndex == PageViewModelID.VIN_OCR_SCANNER_VIEWMODEL || viewIndex == PageViewModelID.OCR_VIEWMODEL || viewIndex == PageViewModelID.BAR_CODE_SCANNER_VIEWMODEL;
		}

		/// <summary>
		/// Ids without a registered view model are ignored. Otherwise the page becomes current and
		/// _screens is told, and only then are the arguments handed over, so the page already is
		/// current when it receives them.
		/// </summary>
		private void changeViewModel(PageViewModelID viewIndex, object args = null)
		{
			if (!this.ViewModels.ContainsKey(viewIndex))
			{
				return;
			}

			this.CurrentPageViewModel = this.ViewModels[viewIndex];
			this._screens.Show(viewIndex);


			this.SetPageArguments(this.CurrentPageViewModel, args);
		}

		/// <summary>
		/// Null args are never forwarded, which is why several OnGo handlers replace null with a
		/// null-object instance. Each page type that takes arguments has its own branch and setter.
		/// A page that needs arguments must get a branch here, because non-null args for any other
		/// page fall through to the final branch, which calls Debugger.Break and logs a warning.
		/// </summary>
		private void SetPageArguments(ViewModelBase viewModelBase, object args = null)
		{
			if (viewModelBase is null || args is null)
			{
				return;
			}

			if (viewModelBase is StartupViewModel startupVm)
			{
				startupVm.SetActivationFinishedSuccessfully(args);
			}
			else if (viewModelBase is MainMenuViewModel mainMenuVm)
			{
				mainMenuVm.SetActivationFinishedSuccessfully(args);
			}
			else if (viewModelBase is DownloadViewModel downloadVm)
			{
				downloadVm.SetStartArguments(args);
			}
			else if (viewModelBase is RenewalFailureViewModel renewalFailureVm)
			{
				renewalFailureVm.SetResultMessage(args);
			}
			else if (viewModelBase is ActivationFailureViewModel activationFailureVm)
			{
				activationFailureVm.SetResultMessage(args);
			}
			else if (viewModelBase is RegisteredDataViewModel registeredDataVm)
			{
				registeredDataVm.SetResultMessage(args);
			}
			else if (viewModelBase is UnsubscribeViewModel unsubscribeVm)
			{
				unsubscribeVm.SetResultMessage(args);
			}
			else if (viewModelBase is UnsubscribeFailureViewModel unsubscribeFailureVm)
			{
				unsubscribeFailureVm.SetResultMessage(args);
			}
			else if (viewModelBase is LicencePlateSelectionViewModel licencePlateVm)
			{
				licencePlateVm.SetResultPageArguments(args);
			}
			else if (viewModelBase is VINCodeSelectionViewModel vinCodeSelectionVm)
			{
				vinCodeSelectionVm.SetResultPageArguments(args);
			}
			else if (viewModelBase is OCRViewModel oCRViewModel)
			{
				oCRViewModel.SetOCRCountry(args);
			}
			else if (viewModelBase is SubmittedHandoverViewModel submitHandoverVM)
			{
				submitHandoverVM.SetForm(args);
			}
			else
			{
				Debugger.Break();
				this._logger.LogWarning("Tried adding arguments to {type}, no arguments to set for this page", viewModelBase.GetType().FullName);
			}
		}

		/// <summary>
		/// Runs when the window loads: it brings the app to the foreground, syncs configuration,
		/// applies the start-up window state and refreshes reachability. It must run only once,
		/// because OverrideMetadata for a property and type that already have metadata throws
		/// ArgumentException.
		/// </summary>
		private async Task loadingDataAsync()
		{
			UIVisibilityHelperFunctions.BringApplicationToForeGround();
			// With ConfigureAwait(false), the rest of this method, including the WindowState
			// assignment and the metadata override, may continue on a thread-pool thread.
			await this._azureAppConfigurationSyncService.SyncWithAzureAppConfiguration().ConfigureAwait(false);

			this._preferences = this._preferenceService.Load();

			this.WindowState = this._preferences.StartupMaximized ? WindowState.Maximized : WindowState.Normal;
			await this._fennozoServiceReachabilityBusinessService.RefreshConnectionStatus();

			// Int32.MaxValue milliseconds is about 24.8 days, so tooltips on DependencyObject and
			// on types that don't override this metadata stay open until the pointer leaves.
			ToolTipService.ShowDurationProperty.OverrideMetadata(
				forType: typeof(DependencyObject),
				typeMetadata: new FrameworkPropertyMetadata(Int32.MaxValue));

			this._logger.LogInformation($"{nameof(MainViewModel)} loaded");
		}

		/// <summary>
		/// The argument reaches MainMenuViewModel through SetActivationFinishedSuccessfully once
		/// the page is current.
		/// </summary>
		private void onGoMainMenu(object obj)
		{
			this.changeView(PageViewModelID.MAIN_MENU_VIEWMODEL, obj);
		}

		/// <summary>
		/// Works in two passes: the first switch picks the header text, and the second sets the
		/// header button flags, returning from every branch. A page can replace the header
		/// afterwards through setCurrentHeader.
		/// </summary>
		private void changeCurrentHeader(PageViewModelID viewIndex)
		{
			switch (viewIndex)
			{
				case PageViewModelID.MAIN_MENU_VIEWMODEL:
					this.CurrentHeader = Resource.CRS_CAMELCASE;
					break;
				case PageViewModelID.MANUAL_SELECTION_VIEWMODEL:
					// Reads the type from the shared CRSVehicle instance, which the OnGoManual
					// handlers set just before navigating; an unlisted type shows the literal
					// "Manual Selection".
					switch (Models.CRSVehicle.Instance.VehicleType)
					{
						case VehicleType.VEHICLE_TYPE_CAR:
							this.CurrentHeader = Resource.MENU_ITEM_CARS_VANS;
							break;
						case VehicleType.VEHICLE_TYPE_TRUCK:
							this.CurrentHeader = Resource.MENU_ITEM_TRUCKS;
							break;
						case VehicleType.VEHICLE_TYPE_BUS:
							this.CurrentHeader = Resource.MENU_ITEM_BUSES;
							break;
						case VehicleType.VEHICLE_TYPE_CAMPER:
							this.CurrentHeader = Resource.MENU_ITEM_CAMPERS;
							break;
						case VehicleType.VEHICLE_TYPE_SPECIAL:
							this.CurrentHeader = Resource.MENU_ITEM_SPECIAL_VEHICLES;
							break;
						case VehicleType.VEHICLE_TYPE_MOTOR:
							this.CurrentHeader = Resource.MENU_ITEM_MOTORS;
							break;
						case VehicleType.VEHICLE_TYPE_ENERGY_STORAGE_SYSTEMS:
							this.CurrentHeader = Resource.MENU_ITEM_ENERGY_STORAGE_SYSTEMS;
							break;
						case VehicleType.VEHICLE_TYPE_AGRICULTURAL_VEHICLE:
							this.CurrentHeader = Resource.MENU_ITEM_AGRICULTURAL_VEHICLES;
							break;
						case VehicleType.VEHICLE_TYPE_CONSTRUCTION_VEHICLE:
							this.CurrentHeader = Resource.MENU_ITEM_CONSTRUCTION_VEHICLES;
							break;
						case VehicleType.VEHICLE_TYPE_VESSEL:
							this.CurrentHeader = Resource.MENU_ITEM_VESSELS;
							break;
						case VehicleType.VEHICLE_TYPE_TRAILER:
							this.CurrentHeader = Resource.MENU_ITEM_TRAILERS;
							break;
						default:
							this.CurrentHeader = "Manual Selection";
							break;
					}
					break;
				case PageViewModelID.CONTACT_VIEWMODEL:
					this.CurrentHeader = Resource.CONTACT_PAGE_SOLMEVEL;
					break;
				case PageViewModelID.LICENCE_PLATE_SELECTION:
				case PageViewModelID.OCR_VIEWMODEL:
					this.CurrentHeader = Resource.MENU_ITEM_LICENSE_SELECTION;
					break;
				case PageViewModelID.VINCODE_SELECTION_VIEWMODEL:
				case PageViewModelID.BAR_CODE_SCANNER_VIEWMODEL:
				case PageViewModelID.VIN_OCR_SCANNER_VIEWMODEL:
					this.CurrentHeader = Resource.MENU_ITEM_VINCODE_SELECTION;
					break;
				case PageViewModelID.QRCODE_SELECTION_VIEWMODEL:
					this.CurrentHeader = Resource.MENU_ITEM_QRCODE_SELECTION;
					break;
				case PageViewModelID.CRSID_SELECTION_VIEWMODEL:
					this.CurrentHeader = Resource.MENU_ITEM_CRS_ID_SELECTION;
					break;
				case PageViewModelID.OEMID_SELECTION_VIEWMODEL:
					this.CurrentHeader = Resource.MENU_ITEM_OEM_ID_SELECTION;
					break;
				case PageViewModelID.VEHICLE_FAVORITES_SELECTION_VIEWMODEL:
					// Favourites are reloaded to put their count into the header, e.g. three
					// stored favourites fill the format placeholder with 3.
					var vehicleListResult = this._vehicleFavouriteService.Load();
					this.CurrentHeader = String.Format(Resource.MENU_ITEM_VEHICLE_FAVOURITES_COUNT, vehicleListResult.NrOfFavourites);
					break;
				case PageViewModelID.DC_RESULTS_SELECTION_VIEWMODEL:
					// Reads the static total of dispatch-center results at the moment of
					// navigation; the header does not follow later changes unless a page sends a
					// new header.
					this.CurrentHeader = String.Format(Resource.MENU_ITEM_SHARED_VEHICLE_RESULTS_LIST, DCResults.TotalQtyDcResults);
					break;
				case PageViewModelID.MANAGEMENT_VIEWMODEL:
					this.CurrentHeader = Resource.PAGE_TITLE_CRSMANAGEMENT;
					break;
				case PageViewModelID.MAIN_MENU_EDITOR_VIEWMODEL:
					this.CurrentHeader = Resource.MAIN_MENU_CUSTOMIZATION;
					break;
				case PageViewModelID.SETTINGS_VIEWMODEL:
					// Called with no format arguments, the resource text is used as it is,
					// provided it contains no placeholders.
					this.CurrentHeader = String.Format(Resource.SETTINGS);
					break;
				case PageViewModelID.VIEW_DOCUMENT_VIEWMODEL:
					// Only FAQ and LICENSE_AGREEMENT set a header; for any other document type the
					// previous header stays.
					switch (DocumentToOpen.FennozoDocTypeToOpen)
					{
						case FennozoDocType.FAQ:
							this.CurrentHeader = Resource.MENU_ITEM_FAQ;
							break;
						case FennozoDocType.LICENSE_AGREEMENT:
							this.CurrentHeader = Resource.LICENSE_AGREEMENT;
							break;
					}
					break;
				case PageViewModelID.VEHICLE_GRAPHIC_VIEWMODEL:
					this.CurrentHeader = Resource.RESCUESHEET_PAGE_TITLE;
					break;
				case PageViewModelID.VRS_RESULT_VIEWMODEL:
					this.CurrentHeader = Resource.SHARED_VEHICLE_RESULTS_LIST;
					break;
				case PageViewModelID.UPDATEMANAGEMENT_VIEWMODEL:
					this.CurrentHeader = Resource.CRSMNGT_MENU_ITEM_UPDATEMANAGEMENT;
					break;
				case PageViewModelID.SEARCH_VIEWMODEL:
					this.CurrentHeader = Resource.SEARCH;
					break;
				case PageViewModelID.ACTIVATION_FAILURE_VIEWMODEL:
				case PageViewModelID.ACTIVATION_SUCCESSFUL_VIEWMODEL:
				case PageViewModelID.APPMODE_SELECTION_VIEWMODEL:
				case PageViewModelID.CONNECTION_STATE_SELECTION_VIEWMODEL:
				case PageViewModelID.LICENCE_MANAGEMENT_VIEWMODEL:
				case PageViewModelID.LICENCE_TYPE_SELECTION_VIEWMODEL:
				case PageViewModelID.OFFLINE_RENEWAL_SINGLESEAT_VIEWMODEL:
				case PageViewModelID.OFFLINE_SINGLESEAT_ACTIVATION_VIEWMODEL:
				case PageViewModelID.ONLINE_ACTIVATION_VIEWMODEL:
				case PageViewModelID.RENEWAL_FAILURE_VIEWMODEL:
				case PageViewModelID.RENEWAL_SUCCESSFUL_VIEWMODEL:
				case PageViewModelID.UNSUBSCRIBE_VIEWMODEL:
					this.CurrentHeader = Resource.CRSMNGT_MENU_ITEM_LICENCEMANAGEMENT;
					break;
				case PageViewModelID.HANDOVER_OVERVIEW_VIEWMODEL:
				case PageViewModelID.HANDOVER_SUBMITTED_FORMS_OVERVIEW_VIEWMODEL:
				case PageViewModelID.HANDOVER_SUBMITTED_FORM_VIEWMODEL:
					// Uses a fixed English string rather than a Resource entry.
					this.CurrentHeader = "Handover Protocol";
					break;
				default:
					this.CurrentHeader = Resource.CRS_CAMELCASE;
					break;
			}

			// Every branch sets all eight flags, so nothing carries over from the previous page.
			switch (viewIndex)
			{
				case PageViewModelID.MAIN_MENU_VIEWMODEL:
					this.IsMainMenuVisible = true;
					this.IsHomeVisible = false;
					this.IsFavouritesVisible = false;
					this.IsFavouriteFilledVisible = false;
					this.IsVehicleListVisible = false;
					this.IsRefreshVisible = false;
					this.IsSaveDisabledVisible = false;
					this.IsSaveEnabledVisible = false;
					return;
				// Save starts disabled on the editor and settings pages; isSettingsModifiedChanged
				// switches it once the page reports a change.
				case PageViewModelID.MAIN_MENU_EDITOR_VIEWMODEL:
					this.IsMainMenuVisible = false;
					this.IsHomeVisible = false;
					this.IsFavouritesVisible = false;
					this.IsFavouriteFilledVisible = false;
					this.IsVehicleListVisible = false;
					this.IsRefreshVisible = false;
					this.IsSaveDisabledVisible = true;
					this.IsSaveEnabledVisible = false;
					return;
				case PageViewModelID.MANUAL_SELECTION_VIEWMODEL:
					this.IsMainMenuVisible = false;
					this.IsHomeVisible = true;
					this.IsFavouritesVisible = false;
					this.IsFavouriteFilledVisible = false;
					this.IsVehicleListVisible = false;
					this.IsRefreshVisible = false;
					this.IsSaveDisabledVisible = false;
					this.IsSaveEnabledVisible = false;
					return;
				case PageViewModelID.VEHICLE_GRAPHIC_VIEWMODEL:
					this.IsMainMenuVisible = false;
					this.IsHomeVisible = true;
					// isVehicleStoredAsFavourite returns true when the vehicle is not among the
					// favourites. The add star (IsFavouritesVisible) therefore shows for an
					// unsaved vehicle and the filled star for a saved one. The vehicle list button
					// appears only when any favourites exist.
					var vehicleListResult = this._vehicleFavouriteService.Load();
					var vehicleIsStoredAsFavourite = this.isVehicleStoredAsFavourite(vehicleListResult);
					this.IsFavouritesVisible = vehicleIsStoredAsFavourite;
					this.IsFavouriteFilledVisible = !vehicleIsStoredAsFavourite;
					this.IsVehicleListVisible = vehicleListResult.HasFavourites;
					this.IsRefreshVisible = false;
					this.IsSaveDisabledVisible = false;
					this.IsSaveEnabledVisible = false;
					return;
				case PageViewModelID.SETTINGS_VIEWMODEL:
					this.IsMainMenuVisible = false;
					this.IsHomeVisible = false;
					this.IsFavouritesVisible = false;
					this.IsFavouriteFilledVisible = false;
					this.IsVehicleListVisible = false;
					this.IsRefreshVisible = false;
					this.IsSaveDisabledVisible = true;
					this.IsSaveEnabledVisible = false;
					return;
				// Refresh shows on exactly the three pages that CheckForUpdates forwards to.
				case PageViewModelID.DC_RESULTS_SELECTION_VIEWMODEL:
					this.IsMainMenuVisible = false;
					this.IsHomeVisible = false;
					this.IsFavouritesVisible = false;
					this.IsFavouriteFilledVisible = false;
					this.IsVehicleListVisible = false;
					this.IsRefreshVisible = true;
					this.IsSaveDisabledVisible = false;
					this.IsSaveEnabledVisible = false;
					return;
				case PageViewModelID.UPDATEMANAGEMENT_VIEWMODEL:
					this.IsMainMenuVisible = false;
					this.IsHomeVisible = false;
					this.IsFavouritesVisible = false;
					this.IsFavouriteFilledVisible = false;
					this.IsVehicleListVisible = false;
					this.IsRefreshVisible = true;
					this.IsSaveDisabledVisible = false;
					this.IsSaveEnabledVisible = false;
					return;
				case PageViewModelID.DOWNLOAD_VIEWMODEL:
					this.IsMainMenuVisible = false;
					this.IsHomeVisible = false;
					this.IsFavouritesVisible = false;
					this.IsFavouriteFilledVisible = false;
					this.IsVehicleListVisible = false;
					this.IsRefreshVisible = true;
					this.IsSaveDisabledVisible = false;
					this.IsSaveEnabledVisible = false;
					return;
				default:
					this.IsMainMenuVisible = false;
					this.IsHomeVisible = false;
					this.IsFavouritesVisible = false;
					this.IsFavouriteFilledVisible = false;
					this.IsVehicleListVisible = false;
					this.IsRefreshVisible = false;
					this.IsSaveDisabledVisible = false;
					this.IsSaveEnabledVisible = false;
					return;
			}
		}

		/// <summary>
		/// Same sender rule as SetFooterText: only the page on top of the stack may replace the
		/// header computed during navigation.
		/// </summary>
		private void setCurrentHeader(GenericMessage<string> obj)
		{
			PageViewModelID currentPageViewModelID = NavigationStack.FirstOrDefault();
			if ((PageViewModelID)obj.Sender != currentPageViewModelID)
			{
				return;
			}

			this.CurrentHeader = obj.Content;
		}

		/// <summary>
		/// Does nothing until AppInitialized is true. The vehicle graphic page hides the footer;
		/// every other page gets DbRegion as "&lt;label&gt; &lt;localised region&gt;
		/// (&lt;version&gt;)" and CrsEdition as "&lt;product&gt; (v&lt;version&gt;)".
		/// ProcessNavigation calls it without awaiting, so these texts can arrive after the rest of
		/// the navigation has finished.
		/// </summary>
		public async void ChangeCurrentFooter(PageViewModelID viewIndex)
		{
			if (MainViewModel.AppInitialized)
			{
				if (viewIndex == PageViewModelID.VEHICLE_GRAPHIC_VIEWMODEL)
				{
					this.FooterVisible = false;
				}
				else
				{
					this.FooterVisible = true;

					try
					{

						// Subscription info is loaded only if it is missing. A nonzero result is
						// thrown here and then wrapped by the catch below.
						if (this._currentActivation.SubscriptionInfo == null)
						{
							int result = await this._currentActivation.LoadSubscriptionInfo();
							if (result != 0)
							{
								//full signal: not able to start/work or intialises as required 
								throw CRSException.Create(result);
							}
						}
						string databaseVersion = string.Empty;
						// Without subscription info the version stays empty, so the region text
						// ends in "()".
						if (this._currentActivation.SubscriptionInfo != null)
						{
							databaseVersion = await this._dataAccessServiceAccessor.GetCurrentDatabaseVersion();
						}

						this.DbRegion = $"{Resource.CRSDATABASE_LABEL} {DatabaseRegion.localisedDBRegion(this._preferences.CRS_Region)} ({databaseVersion})";
					}
					catch (Exception e)
					{
						// Every failure in this block, including the CRSException thrown above and
						// a failing region lookup, is rethrown with the
						// CHANGECURRENTFOOTER_GET_DATABASE_VERSION_FAILED code, with the original
						// exception passed along.
						throw CRSException.Create((int)Errors.CHANGECURRENTFOOTER_GET_DATABASE_VERSION_FAILED, e);
					}

					try
					{

						string shortVersion = this._deviceInfoService.GetSoftwareVersion();
						// With no matching product, or no subscription info, productName is null
						// and interpolates as empty, e.g. version 1.2.3 gives " (v1.2.3)". Two
						// products sharing the id make SingleOrDefault throw
						// InvalidOperationException, which is wrapped with the software-version
						// code.
						string productName = new CRSGlobals.Product().GetProductList().SingleOrDefault(p => p.PRODUCTID == this._currentActivation.SubscriptionInfo?.Product)?.PRODUCTNAME;
						var activeText = string.Empty;
						this.CrsEdition = $"{productName} (v{shortVersion}{activeText})";
					}
					catch (Exception e)
					{
						throw CRSException.Create((int)Errors.CHANGECURRENTFOOTER_GET_SOFTWARE_VERSION_FAILED, e);
					}
				}
			}
		}

		private void networkStatusChanged(object sender, EventArgs e)
		{
			this.setConnectionStatus();
		}
		#endregion EventSubscriptions

		#region EventHandlers
		/// <summary>
		/// Called on every changeView, just before the page switch is dispatched.
		/// </summary>
		private void setTranslationText()
		{
			this.setHeaderButtons();
			this.setTooltipText();
		}

		private void setHeaderButtons()
		{
			this.BackLabel = Resource.BTN_BACK;
			this.RefreshLabel = Resource.REFRESH;
			this.FavouriteLabel = Resource.LABEL_FAVOURITE;
			this.VehicleListLabel = Resource.LABEL_VEHICLE_LIST;
			this.CRSManagementLabel = Resource.PAGE_TITLE_CRSMANAGEMENT;
			this.HomeLabel = Resource.HOME;
			this.SaveLabel = Resource.SAVE;
		}

		private void setTooltipText()
		{
			this.ServiceAddress = Resource.SERVICE_ADDRESS_SOLMEVEL;
			this.Status = Resource.STATUS;
		}

		/// <summary>
		/// AVAILABLE and UNAVAILABLE both start a reachability refresh without awaiting it; the
		/// icon then changes only when the service raises ServicesChanged and HandelServiceChanged
		/// runs. Any other value leaves everything as it is.
		/// </summary>
		private void setConnectionStatus()
		{
			switch (this._networkStatusHelperFunctions.InternetAvailable)
			{
				case InternetAvailability.AVAILABLE:
					_ = this._fennozoServiceReachabilityBusinessService.RefreshConnectionStatus();
					break;
				case InternetAvailability.UNAVAILABLE:
					_ = this._fennozoServiceReachabilityBusinessService.RefreshConnectionStatus();
					break;
				case InternetAvailability.UNKNOWN:
					// UNKNOWN sets the yellow icon directly, through the dispatcher, because
					// network change events can call this method off the UI thread.
					Application.Current.Dispatcher.Invoke(() =>
					{
						this.IsConnected = "/Images/Wifigeel20x20.png";
					});
					break;
			}
		}

		/// <summary>
		/// Each manual-selection handler sets the shared vehicle type first, because
		/// changeCurrentHeader reads it during the navigation that follows.
		/// </summary>
		private void OnGoManualCarSelection(object obj)
		{
			Models.CRSVehicle.Instance.VehicleType = VehicleType.VEHICLE_TYPE_CAR;
			changeView(PageViewModelID.MANUAL_SELECTION_VIEWMODEL);
		}

		private void OnGoManualTruckSelection(object obj)
		{
			Models.CRSVehicle.Instance.VehicleType = VehicleType.VEHICLE_TYPE_TRUCK;
			changeView(PageViewModelID.MANUAL_SELECTION_VIEWMODEL);
		}

		private void OnGoManualBusSelection(object obj)
		{
			Models.CRSVehicle.Instance.VehicleType = VehicleType.VEHICLE_TYPE_BUS;
			changeView(PageViewModelID.MANUAL_SELECTION_VIEWMODEL);
		}

		private void OnGoManualSpecialVehicleSelection(object obj)
		{
			Models.CRSVehicle.Instance.VehicleType = VehicleType.VEHICLE_TYPE_SPECIAL;
			changeView(PageViewModelID.MANUAL_SELECTION_VIEWMODEL);
		}

		private void OnGoManualMotorSelection(object obj)
		{
			Models.CRSVehicle.Instance.VehicleType = VehicleType.VEHICLE_TYPE_MOTOR;
			changeView(PageViewModelID.MANUAL_SELECTION_VIEWMODEL);
		}

		private void OnGoManualEnergyStorageSystemsSelection(object obj)
		{
			Models.CRSVehicle.Instance.VehicleType = VehicleType.VEHICLE_TYPE_ENERGY_STORAGE_SYSTEMS;
			changeView(PageViewModelID.MANUAL_SELECTION_VIEWMODEL);
		}

		private void OnGoManualCamperSelection(object obj)
		{
			Models.CRSVehicle.Instance.VehicleType = VehicleType.VEHICLE_TYPE_CAMPER;
			changeView(PageViewModelID.MANUAL_SELECTION_VIEWMODEL);
		}
		private void OnGoManualAgriculturalVehiclesSelection(object obj)
		{
			Models.CRSVehicle.Instance.VehicleType = VehicleType.VEHICLE_TYPE_AGRICULTURAL_VEHICLE;
			changeView(PageViewModelID.MANUAL_SELECTION_VIEWMODEL);
		}
		private void OnGoManualConstructionVehiclesSelection(object obj)
		{
			Models.CRSVehicle.Instance.VehicleType = VehicleType.VEHICLE_TYPE_CONSTRUCTION_VEHICLE;
			changeView(PageViewModelID.MANUAL_SELECTION_VIEWMODEL);
		}
		private void OnGoManualVesselsSelection(object obj)
		{
			Models.CRSVehicle.Instance.VehicleType = VehicleType.VEHICLE_TYPE_VESSEL;
			changeView(PageViewModelID.MANUAL_SELECTION_VIEWMODEL);
		}
		private void OnGoManualTrailersSelection(object obj)
		{
			Models.CRSVehicle.Instance.VehicleType = VehicleType.VEHICLE_TYPE_TRAILER;
			changeView(PageViewModelID.MANUAL_SELECTION_VIEWMODEL);
		}

		/// <summary>
		/// Clearing first makes the page the only stack entry. E.g. with [SETTINGS] on the stack,
		/// this gives [LICENCE_PLATE_SELECTION], and back then leads to the main menu rather than
		/// to Settings.
		/// </summary>
		private void OnGoLicencePlateSelectionFromUrl(object obj)
		{
			NavigationStack.Clear();
			OnGoLicencePlateSelection(obj);
		}

		private void OnGoLicencePlateSelection(object obj)
		{
			changeView(PageViewModelID.LICENCE_PLATE_SELECTION, obj);
		}

		private void OnGoVINCodeSelectionFromUrl(object obj)
		{
			NavigationStack.Clear();
			OnGoVINCodeSelection(obj);
		}

		private void OnGoVINCodeSelection(object obj)
		{
			changeView(PageViewModelID.VINCODE_SELECTION_VIEWMODEL, obj);
		}

		private void OnGoQRCodeSelection(object obj)
		{
			changeView(PageViewModelID.QRCODE_SELECTION_VIEWMODEL);
		}

		private void OnGoCRSIDSelection(object obj)
		{
			changeView(PageViewModelID.CRSID_SELECTION_VIEWMODEL);
		}

		private void OnGoOEMIDSelection(object obj)
		{
			changeView(PageViewModelID.OEMID_SELECTION_VIEWMODEL);
		}

		/// <summary>
		/// Two overloads: the mediator route uses the one with an argument, and VehicleListCommand
		/// the parameterless one; both ignore arguments.
		/// </summary>
		private void OnGoVehicleFavouritesSelection(object obj)
		{
			changeView(PageViewModelID.VEHICLE_FAVORITES_SELECTION_VIEWMODEL);
		}

		private void OnGoVehicleFavouritesSelection()
		{
			changeView(PageViewModelID.VEHICLE_FAVORITES_SELECTION_VIEWMODEL);
		}

		private void OnGoDCResultsSelection(object obj)
		{
			changeView(PageViewModelID.DC_RESULTS_SELECTION_VIEWMODEL);
		}

		private void OnGoSettings(object obj)
		{
			changeView(PageViewModelID.SETTINGS_VIEWMODEL);
		}

		private void OnGoContact(object obj)
		{
			changeView(PageViewModelID.CONTACT_VIEWMODEL);
		}

		private void OnGoMainMenuEditor(object obj)
		{
			this.changeView(PageViewModelID.MAIN_MENU_EDITOR_VIEWMODEL);
		}

		private void OnGoManagement(object obj)
		{
			this.changeView(PageViewModelID.MANAGEMENT_VIEWMODEL);
		}

		/// <summary>
		/// SetPageArguments skips null, so a null-object instance is substituted to make sure
		/// DownloadViewModel always receives start arguments.
		/// </summary>
		private void OnGoDownload(object obj)
		{
			if (obj == null)
			{
				obj = Models.StartArguments.NullDownloadViewModelStartArguments.Instance;
			}

			this.changeView(PageViewModelID.DOWNLOAD_VIEWMODEL, obj);
		}

		private void OnGoDocumentViewer(object obj)
		{
			this.changeView(PageViewModelID.VIEW_DOCUMENT_VIEWMODEL);
		}

		private void OnGoVehicleGraphic(object obj)
		{
			this.changeView(PageViewModelID.VEHICLE_GRAPHIC_VIEWMODEL, obj);
		}

		private void OnGoBarCodeScanner(object obj)
		{
			this.changeView(PageViewModelID.BAR_CODE_SCANNER_VIEWMODEL);
		}

		private void OnGoVinOcrScanner(object obj)
		{
			this.changeView(PageViewModelID.VIN_OCR_SCANNER_VIEWMODEL);
		}

		private void OnGoVrsResult(object obj)
		{
			this.changeView(PageViewModelID.VRS_RESULT_VIEWMODEL);
		}

		private void OnGoToActivationFailure(object obj)
		{
			// A null-object failure message is substituted so the failure page always receives
			// SetResultMessage, even without details.
			if (obj == null)
			{
				obj = Models.FailedResultMessage.NullFailedResultMessage.Instance;
			}

			this.changeView(PageViewModelID.ACTIVATION_FAILURE_VIEWMODEL, obj);
		}

		private void OnGotoActivationSuccessful(object obj)
		{
			this.changeView(PageViewModelID.ACTIVATION_SUCCESSFUL_VIEWMODEL);
		}

		private void OnGoToAppmodeSelection(object obj)
		{
			this.changeView(PageViewModelID.APPMODE_SELECTION_VIEWMODEL);
		}

		private void OnGoToConnectionStateSelection(object obj)
		{
			this.changeView(PageViewModelID.CONNECTION_STATE_SELECTION_VIEWMODEL);
		}

		private void OnGoToLicenceManagement(object obj)
		{
			this.changeView(PageViewModelID.LICENCE_MANAGEMENT_VIEWMODEL);
		}

		private void OnGoToLicencetypeSelection(object obj)
		{
			this.changeView(PageViewModelID.LICENCE_TYPE_SELECTION_VIEWMODEL);
		}

		private void OnGotoOfflineRenewalSingleseat(object obj)
		{
			this.changeView(PageViewModelID.OFFLINE_RENEWAL_SINGLESEAT_VIEWMODEL);
		}

		private void OnGoToOfflineSingleseatActivation(object obj)
		{
			this.changeView(PageViewModelID.OFFLINE_SINGLESEAT_ACTIVATION_VIEWMODEL);
		}

		private void OnGoToOnlineActivation(object obj)
		{
			this.changeView(PageViewModelID.ONLINE_ACTIVATION_VIEWMODEL);
		}
		private void OnGoToRenewalFailure(object obj)
		{
			// Same substitution as for the activation failure page.
			if (obj == null)
			{
				obj = Models.FailedResultMessage.NullFailedResultMessage.Instance;
			}

			this.changeView(PageViewModelID.RENEWAL_FAILURE_VIEWMODEL, obj);
		}

		private void OnGoToRenewalSuccessful(object obj)
		{
			this.changeView(PageViewModelID.RENEWAL_SUCCESSFUL_VIEWMODEL);
		}

		private void OnGoToUpdateManagement(object obj)
		{
			this.changeView(PageViewModelID.UPDATEMANAGEMENT_VIEWMODEL);
		}

		private void OnGoToRegisteredData(object obj)
		{
			this.changeView(PageViewModelID.REGISTERED_DATA_VIEWMODEL, obj);
		}

		private void OnGoToStartup(object obj)
		{
			this.changeView(PageViewModelID.STARTUP_VIEWMODEL, obj);
		}

		private void OnGoToUnsubscribe(object obj)
		{
			// Both unsubscribe pages fall back to the same null reset-result instance.
			if (obj == null)
			{
				obj = Models.Messages.ResetResultMessage.NullResetResultMessage.Instance;
			}

			this.changeView(PageViewModelID.UNSUBSCRIBE_VIEWMODEL, obj);
		}

		private void OnGoToUnsubscribeFailure(object obj)
		{
			if (obj == null)
			{
				obj = Models.Messages.ResetResultMessage.NullResetResultMessage.Instance;
			}

			this.changeView(PageViewModelID.UNSUBSCRIBE_FAILURE_VIEWMODEL, obj);
		}

		private void OnGoToOCR(object obj)
		{
			this.changeView(PageViewModelID.OCR_VIEWMODEL, obj);
		}

		private void OnGoToSearch(object obj)
		{
			this.changeView(PageViewModelID.SEARCH_VIEWMODEL, obj);
		}


		/// <summary>
		/// Goes through the mediator rather than calling changeView, so the same handler runs as
		/// for a page-initiated request.
		/// </summary>
		private void navigateToManagement()
		{
			this._crsMediatorService.Notify("GoToManagement", null);
		}

		private void navigateToHome()
		{
			this._crsMediatorService.Notify("GoToMainMenu", null);
		}

		/// <summary>
		/// Index 1 counts from the top, i.e. the page under the current one. With fewer than two
		/// entries, ElementAtOrDefault returns the enum's zero value.
		/// </summary>
		private PageViewModelID getPreviousPage()
		{
			int indexOfPreviousPage = 1;
			return this.NavigationStack.ElementAtOrDefault(indexOfPreviousPage);
		}

		/// <summary>
		/// The Any check guards Peek, which throws InvalidOperationException on an empty stack.
		/// </summary>
		private bool IsOnPage(PageViewModelID pageViewModelID)
		{
			return this.NavigationStack.Any() && this.NavigationStack.Peek() == pageViewModelID;
		}

		/// <summary>
		/// Adds only when the helper reports the vehicle absent (true); the icons switch to the
		/// saved state in every case, and the list button follows HasFavourites.
		/// </summary>
		private void onAddToFavourite()
		{
			var vehicleListResult = this._vehicleFavouriteService.Load();

			if (this.isVehicleStoredAsFavourite(vehicleListResult))
			{
				// ModelRecId is nullable here, and .Value throws InvalidOperationException when it
				// has no value. IsExtraModelInfoNameIncluded is true only when both the model info
				// name and the extra model info name are non-blank.
				var vehicleToAdd = new VehicleFavouriteModel()
				{
					RecId = Models.CRSVehicle.Instance.ModelRecId.Value,
					IsExtraModelInfoNameIncluded = !string.IsNullOrWhiteSpace(Models.CRSVehicle.Instance.VehicleModelInfo?.ModelInfoName) && !string.IsNullOrWhiteSpace(Models.CRSVehicle.Instance.VehicleExtraModelInfo?.ExtraModelInfoName),
				};
				// Registration info is attached only when the shared vehicle has it.
				if (Models.CRSVehicle.Instance.VehicleRegInfo != null)
				{
					vehicleToAdd.VehicleRegistrationInfo = Models.CRSVehicle.Instance.VehicleRegInfo;
				}

				vehicleListResult.Add(vehicleToAdd);
				this._vehicleFavouriteService.Save(vehicleListResult);
			}

			this.IsFavouritesVisible = false;
			this.IsFavouriteFilledVisible = true;
			this.IsVehicleListVisible = vehicleListResult.HasFavourites;
		}

		/// <summary>
		/// Removes only when the helper reports the vehicle present (false); the icons switch to
		/// the unsaved state in every case.
		/// </summary>
		private void onRemoveFromFavourite()
		{
			var vehicleListResult = this._vehicleFavouriteService.Load();

			if (!this.isVehicleStoredAsFavourite(vehicleListResult))
			{
				try
				{
					// SingleOrDefault throws InvalidOperationException when several favourites
					// share the RecId; the two exception types caught below are rethrown with the
					// 38705 and 38706 codes.
					var vehicleToRemove = vehicleListResult.Favourites.SingleOrDefault(i => i.RecId == Models.CRSVehicle.Instance.ModelRecId);
					vehicleListResult.Remove(vehicleToRemove);
					this._vehicleFavouriteService.Save(vehicleListResult);
				}
				catch (ArgumentNullException e)
				{
					throw CRSException.Create((int)Errors.ONREMOVEFROMFAVOURITE_ARGUMENTNULLEXCEPTION, e);
				}
				catch (InvalidOperationException e)
				{
					throw CRSException.Create((int)Errors.ONREMOVEFROMFAVOURITE_INVALIDOPERATIONEXCEPTION, e);
				}
			}

			this.IsFavouritesVisible = true;
			this.IsFavouriteFilledVisible = false;
			this.IsVehicleListVisible = vehicleListResult.HasFavourites;
		}

		/// <summary>
		/// Returns true when no favourite has the current vehicle's ModelRecId, i.e. when the
		/// vehicle is not yet a favourite; the callers above act on that meaning.
		/// </summary>
		private bool isVehicleStoredAsFavourite(VehicleListResult vehicleList)
		{
			try
			{
				return vehicleList.Favourites.SingleOrDefault(i => i.RecId == Models.CRSVehicle.Instance.ModelRecId) == null;
			}
			catch (ArgumentNullException e)
			{
				// Null Favourites makes SingleOrDefault throw ArgumentNullException, rethrown with
				// code 38703; duplicate RecIds cause InvalidOperationException, rethrown with
				// 38704.
				throw CRSException.Create((int)Errors.ISVEHICLESTOREDASFAVOURITE_ARGUMENTNULLEXCEPTION, e);
			}
			catch (InvalidOperationException e)
			{
				throw CRSException.Create((int)Errors.ISVEHICLESTOREDASFAVOURITE_INVALIDOPERATIONEXCEPTION, e);
			}
		}

		/// <summary>
		/// Evaluated by RefreshCommand as its CanExecute.
		/// </summary>
		private bool CanRefresh()
		{
			return !IsBusy;
		}

		/// <summary>
		/// The checks target different page types, so at most one of the three commands runs; on
		/// any other page Refresh does nothing.
		/// </summary>
		private void CheckForUpdates()
		{
			if (this.CurrentPageViewModel is DispatchCenterResultsViewModel dispatchCenterResultsViewModel)
			{
				dispatchCenterResultsViewModel.CheckForUpdatesCommand.Execute(null);
			}
			if (this.CurrentPageViewModel is UpdateManagementViewModel updateManagementViewModel)
			{
				updateManagementViewModel.CheckForUpdatesCommand.Execute(null);
			}
			if (this.CurrentPageViewModel is DownloadViewModel downloadViewModel)
			{
				downloadViewModel.CheckForUpdatesCommand.Execute(null);
			}
		}

		/// <summary>
		/// Forwards the header Save button to the settings or main menu editor page; on any other
		/// page it does nothing.
		/// </summary>
		private void SavePreferences()
		{
			switch (this.CurrentPageViewModel)
			{
				case SettingsViewModel settingsViewModel:
					settingsViewModel.SavePreferencesCommand.Execute(null);
					break;

				case MainMenuEditorViewModel mainMenuEditoViewModel:
					mainMenuEditoViewModel.SaveCommand.Execute(null);
					break;
			}
		}
		#endregion EventHandlers

		/// <summary>
		/// Numeric codes passed to CRSException.Create; each failure site in this class has its own
		/// value from 38701 to 38706.
		/// </summary>
		private enum Errors
		{
			CHANGECURRENTFOOTER_GET_DATABASE_VERSION_FAILED = 38701,
			CHANGECURRENTFOOTER_GET_SOFTWARE_VERSION_FAILED = 38702,
			ISVEHICLESTOREDASFAVOURITE_ARGUMENTNULLEXCEPTION = 38703,
			ISVEHICLESTOREDASFAVOURITE_INVALIDOPERATIONEXCEPTION = 38704,
			ONREMOVEFROMFAVOURITE_ARGUMENTNULLEXCEPTION = 38705,
			ONREMOVEFROMFAVOURITE_INVALIDOPERATIONEXCEPTION = 38706,
		}
	}
}
