/*
 * Drives a page where the user picks a licence-plate country, with a USA or Australian state, a
 * Che colour or a Finnish vehicle type code where needed, enters a plate, sends it to a vehicle
 * lookup and picks one of the returned matches. The constructor loads preferences, shows a country
 * list from a local file or built-in defaults, and starts a background reload of supported
 * countries. LoadingCommand (OnLoadedAsync) then rebuilds the country list for the current
 * activation, fills the secondary pick lists and runs any RegistrationInfoMessage stored by
 * SetResultPageArguments. SubmitCommand calls RequestForVehicleAsync, and
 * ProcessVehicleInfoReplyAsync either shows warnings or fills vehicleRegistrationListItems grouped
 * by registration. A tapped item, or a single quick-select match, goes through
 * NavigateVehicleGraphicAsync, which stores the choice on CRSVehicle.Instance and sends
 * "GoToVehicleGraphics"; Dispose writes the last used country and states back to preferences.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using com.fennozo.CRS.Windows.AppSettingsOptions;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.DialogResult;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Messages;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Models.VRS;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.CRSOCRSBusinessEntities;
using com.fennozo.CRSSubscription;
using com.fennozo.BriviDex.Api.Exceptions;
using com.fennozo.BriviDex.Models.VRSReply;
using CRS.Fennozo.Resources.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Text.RegularExpressions;
using System.Windows;

namespace com.fennozo.CRS.Windows.ViewModels
{
   /// <summary>
   /// MVVM Light view model; IDisposable is used only to persist the last used selections when the
   /// page goes away.
   /// </summary>
   public class LicencePlateSelectionViewModel : ViewModelBase, IDisposable
   {
      private readonly ILogger _logger;
      private readonly ICRSPreferenceService _preferenceService;
      private readonly IActivationHelperFunctions _activationHelperFunctions;
      private readonly ICRSMediatorService _crsMediatorService;
      /// <summary>
      /// Reply of the most recent lookup, kept so GetRegistrationData can find a registration
      /// description by id after the list is shown.
      /// </summary>
      private VehicleInfoReply _vehicleInfoReply;
      /// <summary>
      /// Message received before the page loaded; OnLoadedAsync processes it once the pick lists
      /// exist and then sets it back to null.
      /// </summary>
      private RegistrationInfoMessage _registrationInfoMessage;
      /// <summary>
      /// Private auto-property acting as the backing store of SelectedItem.
      /// </summary>
      private VRSSelectionItem? _selectedItem { get; set; }

      /// <summary>
      /// Raises PropertyChanged only on a real change; RequestForVehicleAsync and
      /// ResetLicensePlateResults set it to null so no stale selection survives a new lookup.
      /// </summary>
      public VRSSelectionItem? SelectedItem
      {
         get { return _selectedItem; }
         set
         {
            if (value != _selectedItem)
            {
               _selectedItem = value;
               RaisePropertyChanged(nameof(SelectedItem));
            }
         }
      }

      private bool _showInformationButton { get; set; }

      /// <summary>
      /// GetGroupedVRSSelectionItemsAsync sets this to false at its start and to true only for a
      /// Swiss or Liechtenstein result with a registration id, so with several results the last one
      /// processed decides its value.
      /// </summary>
      public bool ShowInformationButton
      {
         get => _showInformationButton;
         set
         {
            if (value != _showInformationButton)
            {
               _showInformationButton = value;
               RaisePropertyChanged(nameof(ShowInformationButton));

            }
         }
      }

      private readonly INotificationDialogService _notificationDialogService;
      private readonly IConcreteLicensePlateRequestBusinessService _licensePlateVehicleRequestBusinessService;
      private readonly IAvailableVisCountriesBusinessService _availableVisCountriesService;
      private readonly IFileSystemService _fileSystemService;
      private readonly AppSettings _appSettings;
      private readonly IDataAccessServiceRouter _dataAccessService;
      /// <summary>
      /// Wraps each lookup call so it is recorded together with _lookupMethod (licence plate or
      /// OCR).
      /// </summary>
      private readonly VehicleLookupRecorder _lookups;
      private readonly IDeviceHelperFunctions _deviceHelperFunctions;
      /// <summary>
      /// Shown country list; it is replaced as a whole (not edited) by the constructor and
      /// OnLoadedAsync.
      /// </summary>
      private ObservableCollection<LPCountry> _licensePlateCountries = new ObservableCollection<LPCountry>();
      private ObservableCollection<VRSSelectionItem> _vehicleRegistrationListItems = new ObservableCollection<VRSSelectionItem>();
      /// <summary>
      /// Culture in effect when the grouped view was last assigned; the
      /// vehicleRegistrationCollectionView getter compares it with Resource.Culture.
      /// </summary>
      private CultureInfo _vehicleRegistrationCollectionLanguage = Resource.Culture;
      private bool _isBusy = false;
      private bool _listItemsEnabled;
      private CRSPreferences _preference;
      private bool _isSubmitButtonEnabled = false;
      private ICollectionView? _vehicleRegistrationCollectionView;
      /// <summary>
      /// Country chosen at construction; Dispose compares against it to decide whether to save
      /// LastUsedLicencePlateSelectionCountry.
      /// </summary>
      private LPCountry? _originalSelectedCountry;
      private LPCountry? _selectedCountry;
      private ObservableCollection<LpAustralianState> _australianStates = [];
      private LpAustralianState? _selectedAustralianState;
      private ObservableCollection<LPStateUSA> _usaStates = [];
      /// <summary>
      /// Captured in OnLoadedAsync; Dispose compares it with the current Australian state before
      /// saving.
      /// </summary>
      private LpAustralianState? _originalSelectedAustralianState;
      /// <summary>
      /// Captured in OnLoadedAsync together with SelectedState; a difference makes Dispose store
      /// LastUsedLicencePlateSelectionState.
      /// </summary>
      private LPStateUSA? _originalSelectedState;
      private LPStateUSA? _selectedState;
      private ObservableCollection<LPColorChe> _cheColors = [];
      private LPColorChe? _selectedCheColor;
      private ObservableCollection<LpVehicleTypeCodeFinland> _finlandVehicleTypeCodes = [];
      private LpVehicleTypeCodeFinland? _selectedFinlandVehicleTypeCode;

      /// <summary>
      /// Every dependency except availableVisCountries and fileSystemService is null-checked;
      /// appSettings.Value must be non-null. Preferences are loaded before the default country list
      /// is built because GetDefaultLicencePlateCountries reads Preferences.
      /// </summary>
      public LicencePlateSelectionViewModel(ILogger<LicencePlateSelectionViewModel> logger, ICRSPreferenceService preferenceService
          , IActivationHelperFunctions activationFunctions, IBriviDexHelperFunctions briviDexHelper, IDeviceHelperFunctions deviceHelperFunctions, IDeviceInfo deviceInfoService, INotificationDialogService notificationDialogService, ICRSMediatorService crsMediatorService
          , IAutomaticActivationService automaticActivationService, IConcreteLicensePlateRequestBusinessService licensePlateVehicleRequestBusinessService, IAvailableVisCountriesBusinessService availableVisCountries, IFileSystemService fileSystemService, IOptions<AppSettings> appSettings, IDataAccessServiceRouter dataAccessService, VehicleLookupRecorder lookups)
      { _logger = logger ?? throw new ArgumentNullException(nameof(logger));
         _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
         _activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
         _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
         _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
         _licensePlateVehicleRequestBusinessService = licensePlateVehicleRequestBusinessService ?? throw new ArgumentNullException(nameof(automaticActivationService));
         _availableVisCountriesService = availableVisCountries;
         _fileSystemService = fileSystemService;
         _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
         _lookups = lookups ?? throw new ArgumentNullException(nameof(lookups));
         _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
         // The options wrapper's Value is checked separately so a missing AppSettings section
         // fails here and not later in Save.
         ArgumentNullException.ThrowIfNull(appSettings.Value);
         _appSettings = appSettings.Value;

         // The async lambdas become async void delegates, so Execute returns as soon as the first
         // await is reached and the command does not wait for the task.
         LoadingCommand = new RelayCommand(async () => await OnLoadedAsync());
         SubmitCommand = new RelayCommand(async () => await OnSubmitAsync());
         // Clearing resets the result list and empties number and region; the command can execute
         // only while the number or the region has text.
         ClearCommand = new RelayCommand(() => { ResetLicensePlateResults(); LicensePlateNumber = string.Empty; LicensePlateRegion = string.Empty; }, () => !string.IsNullOrEmpty(LicensePlateNumber) || !string.IsNullOrEmpty(LicensePlateRegion));
         // Can execute only while LicensePlateNumber is empty; both text setters re-raise this
         // condition and then execute the command.
         ResetResultsCommand = new RelayCommand(() => { ResetLicensePlateResults(); }, () => string.IsNullOrEmpty(LicensePlateNumber));
         // Receives the tapped list entry from the view and forwards it to OnItemTapped.
         SelectedItemCommand = new RelayCommand<VRSSelectionItem>(async (arg) => await OnItemTapped(arg));
         GetRegDataCommand = new RelayCommand<object>(GetRegistrationData);
         OCRCommand = new RelayCommand(NavigateToOCR);

         // A plate arriving from outside the page (message key "NewLPFromURLReceived") is handled
         // by OnNewLPFromURLAsync, which moves the work onto the UI thread.
         _crsMediatorService.Subscribe("NewLPFromURLReceived",
             async (obj) => await OnNewLPFromURLAsync(obj)
             );

         // Must come before the country lists are built: both the exclusion rules and
         // GetDefaultLicencePlateCountries depend on CRS_Country and the VRS base addresses.
         Preferences = _preferenceService.Load();

         // Pre-filter countries from local file (if exists)
         var preFilteredCountries = _availableVisCountriesService.EagerLoadLicensePlateCountriesFromFileSystemOrDefault(Preferences.CRS_Language,
                  GetDefaultLicencePlateCountries());

         // Same exclusion rules as OnLoadedAsync applies to the activation-specific list, so both
         // lists offer the same countries.
         var excludedCountries = new List<CRSCountry>();
         if (Preferences.CRS_Country != CRSCountry.France)
         {
            // we don't support manual France license plate selection. Only OCR
            excludedCountries.Add(CRSCountry.France);
         }

         // Germany stays in the list only when the user's country is Germany and a non-blank
         // German base address differs from the general one; for example, Germany with both
         // addresses equal still excludes it.
         if (Preferences.CRS_Country != CRSCountry.Germany || string.IsNullOrWhiteSpace(Preferences.VrsServiceBaseAddressGermany) || Preferences.VrsServiceBaseAddressGermany == Preferences.VrsServiceBaseAddress)
         {
            // we don't support German license plate selection by default
            excludedCountries.Add(CRSCountry.Germany);
         }

         // The pre-filtered list goes through WhereNot with the exclusion predicate before it is
         // shown.
         LicensePlateCountries = new ObservableCollection<LPCountry>(
             preFilteredCountries.WhereNot(lpCountry => excludedCountries.Contains(lpCountry.Country))
         );

         // Reload supported countries in background
         _ = Task.Run(async () =>
         {
            string? licenceCode = (await GetCurrentActivation())?.SubscriptionInfo?.LicenseCode;
            if (!string.IsNullOrEmpty(licenceCode))
            {
               await _availableVisCountriesService.ReloadSupportedCountriesSave(licenceCode, Preferences.CRS_Language);
            }
         });
         // Matches on the CRSCountry value, because the list holds newly created LPCountry
         // objects.
         Func<LPCountry, bool> localCountyPreferredPredicate = county => county.Country == Preferences.LastUsedLicencePlateSelectionCountry;
         // The assignment chain gives _originalSelectedCountry the found country (or null);
         // SingleOrDefault throws if two entries share that country. A null result is ignored by
         // the SelectedCountry setter.
         _originalSelectedCountry = SelectedCountry = Preferences.LastUsedLicencePlateSelectionCountry.HasValue && LicensePlateCountries?.Count > 0 ? LicensePlateCountries.SingleOrDefault(localCountyPreferredPredicate) : null;
      }

      /// <summary>
      /// Runs on each page load: it rebuilds the country list, restores or defaults every secondary
      /// selection, reapplies the plate colours and finally handles a stored
      /// RegistrationInfoMessage.
      /// </summary>
      private async Task OnLoadedAsync()
      {
         // Load preferences
         Preferences = _preferenceService.Load();
         // Computed against the selections still left from before this load.
         IsSubmitButtonEnabled = CanSubmit();

         // Prepare Color CHE Colors List
         LPColorChe lpCheColor = new LPColorChe();
         LpVehicleTypeCodeFinland finlandVehicleTypeCode = new LpVehicleTypeCodeFinland();

         // GetCurrentActivation throws a CRSException when loading subscription info returns a
         // non-zero code; a missing licence code falls back to the default countries.
         string? licenceCode = (await GetCurrentActivation())?.SubscriptionInfo?.LicenseCode;
         if (!string.IsNullOrEmpty(licenceCode))
         {
            var countries = await _availableVisCountriesService.GetLicencePlateCountriesAsync(Preferences.CRS_Language, licenceCode);
            // An empty or null service result also falls back to the defaults, which apply the
            // same France and Germany rules internally.
            if (countries != null && countries.Count > 0)
            {
               var excludedCountries = new List<CRSCountry>();
               if (Preferences.CRS_Country != CRSCountry.France)
               {
                  // we don't support manual France license plate selection. Only OCR
                  excludedCountries.Add(CRSCountry.France);
               }

               if (Preferences.CRS_Country != CRSCountry.Germany || string.IsNullOrWhiteSpace(Preferences.VrsServiceBaseAddressGermany) || Preferences.VrsServiceBaseAddressGermany == Preferences.VrsServiceBaseAddress)
               {
                  // we don't support German license plate selection by default
                  excludedCountries.Add(CRSCountry.Germany);
               }

               LicensePlateCountries = new ObservableCollection<LPCountry>(
                  countries.WhereNot(lpCountry => excludedCountries.Contains(lpCountry.Country))
               );
            }
            else {
               LicensePlateCountries = new ObservableCollection<LPCountry>(GetDefaultLicencePlateCountries());
            }
         }
         else { 
            LicensePlateCountries = new ObservableCollection<LPCountry>(GetDefaultLicencePlateCountries());
         }

         // The list objects were just replaced, so the current choice is looked up again by
         // country. If it is no longer present, the setter's null branch clears it, because the
         // new list is non-empty and lacks it.
         SelectedCountry = GetSelectedCountry();
         // Che colours are sorted by name and rebuilt on every load, which is why the selection
         // below is re-matched by code.
         CheColors = new ObservableCollection<LPColorChe>();
         foreach (LPColorChe color in lpCheColor.LicensePlateCheColorList.OrderBy(c => c.LpCheColorName))
         {
            CheColors.Add(color);
         }

         FinlandVehicleTypeCodes = new ObservableCollection<LpVehicleTypeCodeFinland>();
         // Finnish vehicle type codes are sorted by their code value.
         foreach (LpVehicleTypeCodeFinland vehicleTypeCode in finlandVehicleTypeCode.FinlandVehicleTypeCodeList.OrderBy(vehicleTypeCode => vehicleTypeCode.FinlandVehicleTypeCode)) {
            FinlandVehicleTypeCodes.Add(vehicleTypeCode);
         }

         // The USA list and its default are built only while no state is selected, so a state
         // chosen earlier survives later loads.
         if (SelectedState == null)
         {
            UsaStates = new ObservableCollection<LPStateUSA>();
            foreach (LPStateUSA state in LPStateUSA.StateList.OrderBy(s => s.StateFullName))
            {
               UsaStates.Add(state);
            }

            // Fallback order: last used state, then the configured CRS_USAState, then the first
            // state by full name; the result also becomes the baseline for Dispose.
            SelectedState = _originalSelectedState = UsaStates.FirstOrDefault(s => s.StateAbbreviation == Preferences.LastUsedLicencePlateSelectionState) ?? UsaStates.FirstOrDefault(s => s.StateAbbreviation == Preferences.CRS_USAState) ?? UsaStates.FirstOrDefault();
         }
         // Like the USA list, built only on the first load that has no Australian state selected.
         if (SelectedAustralianState == null) {
            AustralianStates = [];
            foreach (LpAustralianState state in LpAustralianState.All.OrderBy(state => state.StateName)) {
               AustralianStates.Add(state);
            }
            // Defaults to the Australian Capital Territory when the stored state code gives no
            // match; the same value becomes the baseline for Dispose.
            _originalSelectedAustralianState = SelectedAustralianState = LpAustralianState.FromStateCodeOrDefault(Preferences.LastUsedLicencePlateSelectionAustralianStateAbbreviation, LpAustralianState.AustralianCapitalTerritory);
         }
         
         // First load defaults to white; later loads look up the previous code in the rebuilt list
         // so the selected object belongs to CheColors. Either path runs the SelectedCheColor
         // setter, which overwrites the plate colours.
         if (SelectedCheColor == null)
         {
            SelectedCheColor = CheColors.SingleOrDefault(color => color.LpCheColorCode == CheColorCode.WHITE);
         }
         else
         {
            SelectedCheColor = CheColors.SingleOrDefault(color => color.LpCheColorCode == _selectedCheColor?.LpCheColorCode);
         }

         
         // Defaults to Car on the first load, otherwise re-matches the earlier code in the rebuilt
         // list.
         if (SelectedFinlandVehicleTypeCode == null)
         {
            SelectedFinlandVehicleTypeCode = FinlandVehicleTypeCodes.SingleOrDefault(vehicleType => vehicleType.FinlandVehicleTypeCode == FinlandVehicleTypeCode.Car);
         }
         else
         {
            SelectedFinlandVehicleTypeCode = FinlandVehicleTypeCodes.SingleOrDefault(v => v.FinlandVehicleTypeCode == _selectedFinlandVehicleTypeCode?.FinlandVehicleTypeCode);
         }
         
         // Reads the field rather than the property, so the first country is chosen only when
         // nothing was restored.
         if (_selectedCountry == null)
         {
            SelectedCountry = LicensePlateCountries.FirstOrDefault();
         }

         // Reapplies the plate colours for the final country, because the SelectedCheColor
         // assignment above set them from the Che colour whatever the country was.
         switch (_selectedCountry?.Country)
         {
            case CRSCountry.Switzerland:
            case CRSCountry.Liechtenstein:
               if (_selectedCheColor != null)
               {
                  LicensePlateTextColor = _selectedCheColor.LpTextColor;
                  LicensePlateBackgroundColor = _selectedCheColor.LpBackgroundcolor;
               }
               else
               {
                  LicensePlateTextColor = Brushes.White;
                  LicensePlateBackgroundColor = Brushes.Black;
               }
               break;

            default:
               LicensePlateTextColor = _selectedCountry?.TextColour;
               LicensePlateBackgroundColor = _selectedCountry?.BackgroundColour;
               break;
         }

         // Handled last because ProcessRegistrationInfoMessageAsync looks up the countries,
         // colours, states and type codes built above; clearing it keeps a later load from sending
         // the request again.
         if (_registrationInfoMessage != null)
         {
            await this.ProcessRegistrationInfoMessageAsync(_registrationInfoMessage);
            _registrationInfoMessage = null;
         }
      }

      /// <summary>
      /// Payloads other than RegistrationInfoMessage are ignored.
      /// </summary>
      private async Task OnNewLPFromURLAsync(object obj)
      {
         if (obj is RegistrationInfoMessage registrationInfoMessage)
         {
            // Dispatcher.Invoke returns the Task produced by the async lambda, so the await lasts
            // until processing and the submit have finished; the work starts on the UI thread.
            await Application.Current.Dispatcher.Invoke(async () =>
            {
               await ProcessRegistrationInfoMessageAsync(registrationInfoMessage);
            });
         }
      }

      /// <summary>
      /// Set raises PropertyChanged only when a different collection is assigned; changes to the
      /// items are reported by the ObservableCollection itself.
      /// </summary>
      public ObservableCollection<LPCountry> LicensePlateCountries { get => _licensePlateCountries; set { Set(ref _licensePlateCountries, value); } }

      /// <summary>
      /// Applies an incoming registration to the pick lists and submits it at once, without
      /// CanSubmit validation. A country not in the list shows a warning and stops; values missing
      /// from the other lists become null selections.
      /// </summary>
      private async Task ProcessRegistrationInfoMessageAsync(RegistrationInfoMessage registrationInfoMessage)
      {
         //check if country is available in the list
         LPCountry? availableCountryInDropdown = LicensePlateCountries.SingleOrDefault(country => country.Country == registrationInfoMessage.RegCountry);
         if (availableCountryInDropdown == null)
         {
            ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, Resource.MESSAGE_VRS_REQUEST_LP_COUNTRY_NOT_AVAILABLE);
            return;
         }

         // Set before the plate number, because changing to another country runs ClearCommand and
         // would empty a number set earlier.
         SelectedCountry = availableCountryInDropdown;
         SelectedCheColor = CheColors.SingleOrDefault(color => color.LpCheColorCode == registrationInfoMessage.CheColorCode);
         SelectedState = UsaStates.SingleOrDefault(state => state.StateAbbreviation == registrationInfoMessage.UsaStateAbbr);
         // The Australian state is replaced only when the message carries an abbreviation, so an
         // earlier choice survives otherwise.
         if (registrationInfoMessage.AusStateAbbr != null) {
            SelectedAustralianState = AustralianStates.SingleOrDefault(state => state.StateCode == registrationInfoMessage.AusStateAbbr);
         }
         SelectedFinlandVehicleTypeCode = FinlandVehicleTypeCodes.SingleOrDefault(state => state.FinlandVehicleTypeCode == registrationInfoMessage.FinlandVehicleTypeCode);
         // Austrian plates are split into region and number; other countries take RegNr unchanged,
         // upper-cased by the setter.
         if (SelectedCountry?.Country == CRSCountry.Austria && registrationInfoMessage.RegNr != null)
         {
            (LicensePlateRegion, LicensePlateNumber) = ParseAustrianLicensePlate(registrationInfoMessage.RegNr);
         }
         else
         {
            LicensePlateNumber = registrationInfoMessage.RegNr;
         }
         // The number setter already resets this; it is repeated here just before the submit.
         _lookupMethod = VehicleLookupMethod.LicencePlate;
         await this.OnSubmitAsync();
      }

      /// <summary>
      /// Splits an Austrian plate into district and code. "W-12345" gives ("W", "12345"); "W12345"
      /// lacks the single separator the pattern needs and gives ("", "W12345").
      /// </summary>
      private (string districtCode, string code) ParseAustrianLicensePlate(string regNr)
      {
         // Create the regex pattern
         Regex regex = new Regex(@"^(?<districtCode>[A-Za-z]{1,2})(?<seperator>[\s\-_\/\\*])(?<code>[A-Za-z0-9]{2,6})$", RegexOptions.IgnoreCase);
         // The pattern allows exactly one separator between 1–2 letters and 2–6 letters or digits,
         // so the split below always yields two parts.
         if (regex.IsMatch(regNr))
         {
            // Define the regex pattern for the separator characters
            Regex seperatorPattern = new Regex(@"[\s\-_\/\\*]", RegexOptions.IgnoreCase);
            // Split the string using the regex pattern and store the results in a List
            var parts = seperatorPattern.Split(regNr, 3).ToList();
            return (parts.First(), parts.Last());
         }

         return (string.Empty, regNr);
      }

      /// <summary>
      /// Writes the given country data as a file named by VisAvailableCountriesJsonFile under the
      /// device RootPath; blank settings raise CRSException codes 14016 or 14017 before any file is
      /// touched.
      /// </summary>
      public void Save(VisSupportedCountryOfLanguage visSupportedCountryOfLanguage)
      {
         ArgumentNullException.ThrowIfNull(visSupportedCountryOfLanguage);

         if (string.IsNullOrWhiteSpace(_appSettings.VisAvailableCountriesJsonFile))
         {
            var s = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_appSettings.VisAvailableCountriesJsonFile));

            throw CRSException.Create(exceptionCode: (int)Errors.SAVE_VISAVAILABLECOUNTRIESJSONFILE_NULL_REFERENCE_EXCEPTION,
                innerException: new NullReferenceException(s));
         }

         if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
         {
            var s = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_deviceHelperFunctions.RootPath));

            throw CRSException.Create(exceptionCode: (int)Errors.SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION,
                innerException: new NullReferenceException(s));
         }
         string localFilePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.VisAvailableCountriesJsonFile);
         _fileSystemService.SerializeToFile(localFilePath, visSupportedCountryOfLanguage);
      }

      /// <summary>
      /// This function returns the default list of LP countries configured in the device settings.
      /// </summary>
      private IEnumerable<LPCountry> GetDefaultLicencePlateCountries()
      {
         var orderedDefaultCountries = LPCountry.LicensePlateCountryDefaultsList.OrderBy(country => country.CountryNameDefaultOrderByProperty);
         var resultList = new List<LPCountry>();
         foreach (var defaultCountry in orderedDefaultCountries)
         {
            if (defaultCountry.Country == CRSCountry.France)
            {
               if (Preferences?.CRS_Country == CRSCountry.France)
               {
                  resultList.Add(defaultCountry);
               }
            }
            else if (defaultCountry.Country == CRSCountry.Germany)
            {
               // Read once into a local so the null check and both address comparisons use the
               // same preferences object.
               var preferences = Preferences;
               if (preferences is not null && preferences.CRS_Country == CRSCountry.Germany)
               {
                  if (!string.IsNullOrWhiteSpace(preferences.VrsServiceBaseAddressGermany) && preferences.VrsServiceBaseAddressGermany != preferences.VrsServiceBaseAddress)
                  {
                     resultList.Add(defaultCountry);
                  }
               }
            }
            else
            {
               resultList.Add(defaultCountry);
            }
         }

         return resultList;
      }

      /// <summary>
      /// With no selection and no results shown, picks the country matching the user's CRS_Country;
      /// otherwise re-finds the current country by value. Duplicate matches make SingleOrDefault
      /// throw, and the error is wrapped with codes 14011–14014; no match returns null.
      /// </summary>
      private LPCountry? GetSelectedCountry()
      {
         if (SelectedCountry == null && (vehicleRegistrationListItems == null || !vehicleRegistrationListItems.Any()))
         {
            try
            {
               return LicensePlateCountries?.SingleOrDefault(c => c.Country == Preferences?.CRS_Country);
            }
            catch (ArgumentNullException ex)
            {
               throw CRSException.Create(exceptionCode: (int)Errors.LICENSEPLATESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_PREFERENCES_ARGUMENTNULLEXCEPTION_EXCEPTION, innerException: ex);
            }
            catch (InvalidOperationException ex)
            {
               throw CRSException.Create(exceptionCode: (int)Errors.LICENSEPLATESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_PREFERENCES_INVALIDOPERATIONEXCEPTION_EXCEPTION, innerException: ex);
            }
         }

         try
         {
            return LicensePlateCountries.SingleOrDefault(c => c.Country == _selectedCountry?.Country);
         }
         catch (ArgumentNullException ex)
         {
            throw CRSException.Create(exceptionCode: (int)Errors.LICENSEPLATESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_SELECTEDCOUNTRY_ARGUMENTNULLEXCEPTION_EXCEPTION, innerException: ex);
         }
         catch (InvalidOperationException ex)
         {
            throw CRSException.Create(exceptionCode: (int)Errors.LICENSEPLATESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_SELECTEDCOUNTRY_INVALIDOPERATIONEXCEPTION_EXCEPTION, innerException: ex);
         }
      }

      /// <summary>
      /// Does nothing while the list is empty; otherwise clears the selection, then empties the
      /// collection and rebuilds its grouped view on the UI thread.
      /// </summary>
      private void ResetLicensePlateResults()
      {
         if (vehicleRegistrationListItems != null && vehicleRegistrationListItems.Any())
         {
            SelectedItem = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
               ClearVehicleRegistrationCollectionView();
               CreateVehicleRegistrationCollectionView();
            });
         }
      }

      /// <summary>
      /// GetDefaultView returns the view WPF keeps for this collection; grouping by the items'
      /// Group property (a GroupedVRSSelectionItems per registration) makes one header per vehicle
      /// registration. Assigning through the property also records the current culture.
      /// </summary>
      private void CreateVehicleRegistrationCollectionView()
      {
         vehicleRegistrationCollectionView = CollectionViewSource.GetDefaultView(vehicleRegistrationListItems);
         if (vehicleRegistrationCollectionView != null && vehicleRegistrationCollectionView.GroupDescriptions != null)
         {
            vehicleRegistrationCollectionView.GroupDescriptions.Clear();
            vehicleRegistrationCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
         }
      }

      /// <summary>
      /// Empties the existing collection in place, so a view bound to it sees the removal.
      /// </summary>
      private void ClearVehicleRegistrationCollectionView()
      {
         vehicleRegistrationListItems.Clear();
      }

      /// <summary>
      /// Submit requires a selected country that is in a non-empty country list, a non-blank number
      /// passing ValidateLicensePlateNumber, and IsBusy false. Validation errors are wrapped as
      /// code 14008.
      /// </summary>
      private bool CanSubmit()
      {
         bool isValid = false;
         if (SelectedCountry == null
             || (LicensePlateCountries != null && LicensePlateCountries.Count >= 1 && LicensePlateCountries.None(county => county.Country == SelectedCountry.Country)))
         {
            return false;
         }

         if (!string.IsNullOrWhiteSpace(_licensePlateNumber))
         {
            try
            {
               isValid = ValidateLicensePlateNumber();
            }
            catch (Exception ex)
            {
               throw CRSException.Create(exceptionCode: (int)Errors.LICENSEPLATESELECTIONVIEWMODEL_VALID_LICENCEPLATE_EXCEPTION, innerException: ex);
            }
         }

         return isValid && !IsBusy;
      }

      /// <summary>
      /// Length from GetLicensePlateNumberLength must lie within the country's
      /// LpMinLength..LpMaxLength; with no country the lifted comparisons are false. Country rules
      /// follow, then an optional country-specific regex is AND-ed onto the result.
      /// </summary>
      private bool ValidateLicensePlateNumber()
      {
         bool isValid = false;
         int length = GetLicensePlateNumberLength();
         if (!string.IsNullOrEmpty(_licensePlateNumber)
             && length >= _selectedCountry?.LpMinLength
             && length <= _selectedCountry?.LpMaxLength)
         {
            switch (_selectedCountry.Country)
            {
               case CRSCountry.Netherlands:
                  // If LpMinLength were 6 and LpMaxLength 8, "AB12CD" (no hyphen) and "AB-12-CD"
                  // (two hyphens) pass this check; IndexOf <= 0 also accepts a hyphen only in
                  // first place. At least two digits and two letters are then required.
                  if ((_licensePlateNumber.Length == _selectedCountry.LpMinLength && _licensePlateNumber.IndexOf('-') <= 0)
                      || (_licensePlateNumber.Length == _selectedCountry.LpMaxLength && _licensePlateNumber.Count(l => l == '-') == 2))
                  {
                     if (_licensePlateNumber.Count(l => char.IsNumber(l)) >= 2 && _licensePlateNumber.Count(l => char.IsLetter(l)) >= 2)
                     {
                        isValid = true;
                     }
                  }
                  break;

               case CRSCountry.Germany:
                  // Needs 1–3 leading characters, spaces or hyphens, then a block, an optional
                  // hyphen and a further block, and must not end in a space followed by a hyphen.
                  // "M-AB 123" matches; "MAB123" fails for lack of a separator.
                  Regex germanPattern = new Regex(@"^[a-zA-Z0-9äÄöÖüÜ]{1,3}[\s\-]+[a-zA-Z0-9äÄöÖüÜ]+[\s]*[\-]?[\s]*[a-zA-Z0-9äÄöÖüÜ]*(?<!\s\-)$", RegexOptions.IgnoreCase);
                  if (germanPattern.Matches(_licensePlateNumber).Count >= 1)
                  {
                     isValid = true;
                  }
                  break;

               case CRSCountry.Switzerland:
               case CRSCountry.Liechtenstein:
                  // One or two letters followed only by digits or dots: "ZH123.456" passes, "ZH
                  // 123" fails on the space.
                  Regex swissPattern = new Regex(@"^[a-zA-Z]{1,2}[0-9\.]{1,}$", RegexOptions.IgnoreCase);
                  if (swissPattern.Matches(_licensePlateNumber).Count >= 1)
                  {
                     isValid = true;
                  }
                  break;

               case CRSCountry.Austria:
                  Regex codePattern = new Regex(@"^(?<code>[A-Za-z0-9]{2,6})$", RegexOptions.IgnoreCase);
                  Regex districtCodePattern = new Regex(@"^(?<districtCode>[A-Za-z]{1,2})$", RegexOptions.IgnoreCase);
                  // The number must be 2–6 letters or digits and the separate region 1–2 letters;
                  // a null region is tested as an empty string and fails.
                  if (codePattern.Matches(_licensePlateNumber).Count >= 1 && districtCodePattern.Matches(_licensePlateRegion ?? "").Count >= 1)
                  {
                     isValid = true;
                  }
                  break;

               default:
                  // Other countries have no built-in rule here; only the length check and the
                  // optional regex below apply.
                  isValid = true;
                  break;
            }

            string? formatValidationRegex = SelectedCountry?.LicensePlateFormatValidationRegex;
            if (!string.IsNullOrEmpty(formatValidationRegex))
            {
               // For Austria the regex sees region and number joined without a space, e.g. "W" and
               // "12345" are tested as "W12345".
               bool matchesFormat = Regex.IsMatch(_selectedCountry?.Country == CRSCountry.Austria ? _licensePlateRegion + _licensePlateNumber : _licensePlateNumber, formatValidationRegex);
               isValid &= matchesFormat;
            }
         }

         return isValid;
      }

      /// <summary>
      /// Austria counts region, number and one separator: "W" plus "12345" gives 7. The UK ignores
      /// whitespace: "AB12 CDE" gives 7. Elsewhere, and for Austria without a region, it is the raw
      /// number length.
      /// </summary>
      private int GetLicensePlateNumberLength()
      {
         int length = _licensePlateNumber?.Length ?? 0;
         if (_selectedCountry?.Country == CRSCountry.Austria && _licensePlateRegion != null)
         {
            length = length + _licensePlateRegion.Length + 1;
         }
         else if (_selectedCountry?.Country == CRSCountry.UnitedKingdom)
         {
            length = _licensePlateNumber?.Count(c => !char.IsWhiteSpace(c)) ?? 0;
         }

         return length;
      }

      /// <summary>
      /// args is a registration id. With results, a country and an id present, it looks up the
      /// matching result's description and notifies "GoToRegisteredData"; a duplicate id makes
      /// SingleOrDefault throw. Otherwise a no-data warning is shown.
      /// </summary>
      private void GetRegistrationData(object args)
      {
         if (_vehicleInfoReply != null && _vehicleInfoReply.VehicleResults != null && _vehicleInfoReply.VehicleResults.Count > 0 && args != null && SelectedCountry != null)
         {
            string? registrationDescription = _vehicleInfoReply.VehicleResults.SingleOrDefault(vr => vr.RegistrationId.Equals(args.ToString()))?.RegistrationDescription;
            _crsMediatorService.Notify("GoToRegisteredData", new RegisteredDataMessage(args.ToString(), registrationDescription, LicensePlateNumber, SelectedCountry.Country));
            return;
         }

         ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, Resource.REGISTERED_DATA_NO_DATA_PRESENT);
      }

      /// <summary>
      /// Null is ignored unless the current country has disappeared from a non-empty list. A change
      /// to another country first runs ClearCommand, which empties results, number and region, and
      /// then applies that country's plate colours.
      /// </summary>
      public LPCountry? SelectedCountry
      {
         get => _selectedCountry;
         set
         {
            if (value != _selectedCountry && value != null)
            {
               if (_selectedCountry != null && value.Country != _selectedCountry.Country)
               {
                  // Runs before _selectedCountry changes, so the CanSubmit calls made by the
                  // cleared text setters still see the old country.
                  ClearCommand.Execute(null);
               }

               _selectedCountry = value;

               switch (_selectedCountry.Country)
               {
                  case CRSCountry.Switzerland:
                  case CRSCountry.Liechtenstein:
                     if (_selectedCheColor != null)
                     {
                        LicensePlateTextColor = _selectedCheColor.LpTextColor;
                        LicensePlateBackgroundColor = _selectedCheColor.LpBackgroundcolor;
                     }
                     else
                     {
                        // Swiss and Liechtenstein plates with no Che colour chosen fall back to
                        // white text on black.
                        LicensePlateTextColor = Brushes.White;
                        LicensePlateBackgroundColor = Brushes.Black;
                     }
                     break;

                  default:
                     LicensePlateTextColor = _selectedCountry.TextColour;
                     LicensePlateBackgroundColor = _selectedCountry.BackgroundColour;
                     break;
               }

               // SubmitCommand has no can-execute predicate of its own; the button state comes
               // from IsSubmitButtonEnabled, which is recomputed in the text setters and
               // OnLoadedAsync.
               SubmitCommand.RaiseCanExecuteChanged();
               RaisePropertyChanged(nameof(SelectedCountry));
             }
             else if (value == null && _selectedCountry != null)
             {
                // Clearing is allowed only when the old country is missing from a non-empty list,
                // which is how OnLoadedAsync drops a country that is no longer offered.
                if (LicensePlateCountries != null && LicensePlateCountries.Count >= 1 &&
                    LicensePlateCountries.None(country => country.Country == _selectedCountry.Country))
                {
                    Set(ref _selectedCountry, value);
                }
             }
         }
      }

      public ObservableCollection<LpAustralianState> AustralianStates
      {
         get  => _australianStates; 
         set => Set(ref _australianStates, value);
      }

      public LpAustralianState? SelectedAustralianState {
         get => _selectedAustralianState;
         set => Set(ref _selectedAustralianState, value);
      }

      public ObservableCollection<LPStateUSA> UsaStates
      {
         get { return _usaStates; }
         set { Set(ref _usaStates, value); }
      }

      public LPStateUSA? SelectedState
      {
         get { return _selectedState; }
         set { Set(ref _selectedState, value); }
      }

      public ObservableCollection<LPColorChe> CheColors
      {
         get { return _cheColors; }
         set { Set(ref _cheColors, value); }
      }

      /// <summary>
      /// Any change copies the colour's text and background brushes to the plate display, whatever
      /// the country; a null colour gives null brushes.
      /// </summary>
      public LPColorChe? SelectedCheColor
      {
         get { return _selectedCheColor; }
         set
         {
            if (Set(ref _selectedCheColor, value))
            {
               LicensePlateTextColor = _selectedCheColor?.LpTextColor;
               LicensePlateBackgroundColor = _selectedCheColor?.LpBackgroundcolor;
            }
         }
      }

      public ObservableCollection<LpVehicleTypeCodeFinland> FinlandVehicleTypeCodes
      {
         get { return _finlandVehicleTypeCodes; }
         set { Set(ref _finlandVehicleTypeCodes, value); }
      }

      public LpVehicleTypeCodeFinland? SelectedFinlandVehicleTypeCode
      {
         get { return _selectedFinlandVehicleTypeCode; }
         set { Set(ref _selectedFinlandVehicleTypeCode, value); }
      }

      /// <summary>
      /// CanSubmit refuses to submit while this is true; RequestForVehicleAsync sets it around the
      /// lookup and clears it in its finally block.
      /// </summary>
      public bool IsBusy
      {
         get => _isBusy;
         set
         {
            if (value != _isBusy)
            {
               _isBusy = value;
               RaisePropertyChanged(nameof(IsBusy));
            }
         }
      }

      /// <summary>
      /// Turned off while a tapped item is handled and back on afterwards, and enabled after every
      /// lookup.
      /// </summary>
      public bool ListItemsEnabled
      {
         get => _listItemsEnabled;
         set
         {
            if (value != _listItemsEnabled)
            {
               _listItemsEnabled = value;
               RaisePropertyChanged(nameof(ListItemsEnabled));
            }
         }
      }

      /// <summary>
      /// Replaced by a fresh load in the constructor and OnLoadedAsync; Dispose loads its own copy
      /// before saving.
      /// </summary>
      public CRSPreferences Preferences
      {
         get => _preference;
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
      /// Tells the lookup recorder how the plate was entered; the text setters reset it to
      /// LicencePlate, so OCR paths must set Ocr after assigning the text.
      /// </summary>
      private VehicleLookupMethod _lookupMethod = VehicleLookupMethod.LicencePlate;
      
      public bool IsSubmitButtonEnabled { get => _isSubmitButtonEnabled; set => Set(ref _isSubmitButtonEnabled, value); }

      public ObservableCollection<VRSSelectionItem> vehicleRegistrationListItems
      {
         get { return _vehicleRegistrationListItems; }
         set { Set(ref _vehicleRegistrationListItems, value); }
      }

      /// <summary>
      /// Returns null once Resource.Culture differs from the culture recorded at assignment, so a
      /// view built under another language is not shown until
      /// CreateVehicleRegistrationCollectionView assigns a new one.
      /// </summary>
      public ICollectionView? vehicleRegistrationCollectionView
      {
         get
         {
            if (_vehicleRegistrationCollectionLanguage != Resource.Culture)
            {
               return null;
            }
            return _vehicleRegistrationCollectionView;
         }
         set
         {
            _vehicleRegistrationCollectionLanguage = Resource.Culture;
            Set(ref _vehicleRegistrationCollectionView, value);
         }
      }

      private string? _licensePlateNumber;

      /// <summary>
      /// Stored upper-cased with the current culture, so typing "ab12" is kept and shown as "AB12".
      /// The comparison is done against the raw value, so re-entering lower-case text runs the
      /// setter again.
      /// </summary>
      public string? LicensePlateNumber
      {
         get => _licensePlateNumber;
         set
         {
            if (value != _licensePlateNumber)
            {
               // Order matters: store the text, mark the lookup as manual, recompute the submit
               // state, notify, refresh both commands' can-execute, then run the reset command.
               _licensePlateNumber = value?.ToUpper();
               _lookupMethod = VehicleLookupMethod.LicencePlate;
               IsSubmitButtonEnabled = CanSubmit();
               RaisePropertyChanged(nameof(LicensePlateNumber));
               ClearCommand.RaiseCanExecuteChanged();
               ResetResultsCommand.RaiseCanExecuteChanged();
               ResetResultsCommand.Execute(null);
            }
         }
      }

      private string? _licensePlateRegion;
      
      public string? LicensePlateRegion
      {
         get => _licensePlateRegion;
         set
         {
            if (value != _licensePlateRegion)
            {
               // Like the number, the region is upper-cased and changes the submit state, because
               // Austrian validation uses both values.
               _licensePlateRegion = value?.ToUpper();
               _lookupMethod = VehicleLookupMethod.LicencePlate;
               IsSubmitButtonEnabled = CanSubmit();
               RaisePropertyChanged(nameof(LicensePlateRegion));
               ClearCommand.RaiseCanExecuteChanged();
               ResetResultsCommand.RaiseCanExecuteChanged();
               ResetResultsCommand.Execute(null);
            }
         }
      }

      private Brush? _lpBackgroundColor;

      /// <summary>
      /// Set directly or by the SelectedCountry and SelectedCheColor setters; OnLoadedAsync
      /// reapplies both brushes after restoring selections.
      /// </summary>
      public Brush? LicensePlateBackgroundColor { get => _lpBackgroundColor; set => Set(ref _lpBackgroundColor, value); }

      private Brush? _lpTextColor;

      public Brush? LicensePlateTextColor
      {
         get => _lpTextColor;
         set
         {
            if (value != _lpTextColor)
            {
               _lpTextColor = value;
               RaisePropertyChanged(nameof(LicensePlateTextColor));
            }
         }
      }

      
      /// <summary>
      /// Runs OnLoadedAsync; the setter is public, but this class assigns it only in the
      /// constructor.
      /// </summary>
      public RelayCommand LoadingCommand { get; set; }

      /// <summary>
      /// Current method to get registration data from VRS backend.
      /// </summary>
      public RelayCommand SubmitCommand { get; set; }

      public RelayCommand ClearCommand { get; }

      public RelayCommand ResetResultsCommand { get; }

      public RelayCommand OCRCommand { get; }

      public RelayCommand<object> GetRegDataCommand { get; }

      public RelayCommand<VRSSelectionItem> SelectedItemCommand { get; }

      /// <summary>
      /// Thin wrapper so the command and ProcessRegistrationInfoMessageAsync share one entry point.
      /// </summary>
      private async Task OnSubmitAsync()
      {
         await RequestForVehicleAsync();
      }

      /// <summary>
      /// Clears old results, marks the page busy and sends the request through the lookup recorder.
      /// The reply is kept in _vehicleInfoReply before it is processed.
      /// </summary>
      private async Task RequestForVehicleAsync()
      {
         try
         {
            ResetLicensePlateResults();

            IsBusy = true;
            SelectedItem = null;

            LicensePlateRequestInfo request = new LicensePlateRequestInfo()
            {
                Country = Convert.ToInt32(this.SelectedCountry?.Country),
                LPColorChe = this.SelectedCheColor?.LpCheColorCode ?? default,
                RegistrationNumber = this.SelectedCountry?.Country == CRSCountry.Austria ? $"{this.LicensePlateRegion} {this.LicensePlateNumber}" : this.LicensePlateNumber,
                StateUSA = this.SelectedState,
                vehicleTypeCodeFinland = this.SelectedFinlandVehicleTypeCode,
                StateAustralia = SelectedAustralianState
            };

            VehicleInfoReply? reply = await _lookups.TrackVehicleRequestAsync(_lookupMethod, () => _licensePlateVehicleRequestBusinessService.ExecuteAsync(request));
            _vehicleInfoReply = reply;
            await ProcessVehicleInfoReplyAsync(_vehicleInfoReply);

         }
         catch (Exception ex) when (ex is CRSException or VehicleRegistrationServiceException)
         {
            throw;
         }
         catch (Exception ex)
         {
            throw CRSException.Create(
                exceptionCode: (int)Errors.LICENSEPLATESELECTIONVIEWMODEL_VRS_EXCEPTION2,
                $"{Resource.MESSAGE_VRS_REQUEST_SERVICE_ERROR}{Environment.NewLine}{Resource.EXCEPTION_INFO}:{Environment.NewLine}{ex.Message}",
                innerException: ex);
         }
         finally
         {
            // Runs on every path, so the page never stays busy and the list is enabled again after
            // a lookup.
            IsBusy = false;
            ListItemsEnabled = true;
         }
      }

      /// <summary>
      /// Checks in order: service unreachable, online service disabled, registrations without CRS
      /// matches, registrations with matches, no registration. Only the matches branch fills the
      /// list; every other branch ends after one or more warnings.
      /// </summary>
      private async Task ProcessVehicleInfoReplyAsync(VehicleInfoReply reply)
      {
         string warningMessage = string.Empty;
         string informationMessage = string.Empty;

         if (reply.IsServiceReachable.HasValue)
         {
            if (!reply.IsServiceReachable.Value)
            {
               ShowWarning(Resource.NO_CONNCECTION, $"{Resource.NO_INTERNET_CONNECTION}{Environment.NewLine}{Resource.INTERNET_CONNECTION_IS_REQUIRED}{Environment.NewLine}{Resource.ESTABLISH_INTERNET_CONNECTION}");
               IsBusy = false;
               return;
            }
         }

         if (reply.IsOnlineServiceEnabled.HasValue)
         {
            if (!reply.IsOnlineServiceEnabled.Value)
            {
               ShowWarning(Resource.ONLINE_SERVICES_DISABLED, Resource.ENABLE_ONLINE_SERVICE_VEHICLE_REQUEST);
               IsBusy = false;
               return;
            }
         }

         if (reply.RegistrationMatchesFound)
         {
            // Registrations exist but none has a CRS match: an optional gas-installation warning,
            // then a reason from the first result's CRSStatus together with its description.
            if (reply.NoCRSMatchesFound)
            {
               var vehicleResultsWithAfterMarketGasInstallation = reply.VehicleResultsWithAfterMarketGasInstallation;
               if (vehicleResultsWithAfterMarketGasInstallation.Any())
               {
                  var warning = VRSHelperFunctions.GenerateAfterMarketGasInstallationPresentWarning(vehicleResultsWithAfterMarketGasInstallation);
                  ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warning);
               }
               informationMessage = $"{Resource.MESSAGE_VRS_REQUEST_NO_CRS_MATCH_REGISTRATION_DESCRIPTION}:{Environment.NewLine}{reply.VehicleResults[0].RegistrationDescription}";
               warningMessage = VRSFunctions.GetNoCrsReason(reply.VehicleResults[0].CRSStatus);
               ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage + Environment.NewLine + Environment.NewLine + informationMessage);
            }
            else
            {
               //check for StatusCodeExt == 32
               var vehicleResultWithStatusCodeExt32 = reply.VehicleResults.Where(x => Convert.ToInt32(x.CRSStatus.StatusCodeExt) == 32).FirstOrDefault();

               if (vehicleResultWithStatusCodeExt32 != null && !string.IsNullOrWhiteSpace(vehicleResultWithStatusCodeExt32.CRSStatus.StatusCodeDescExt))
               {
                  ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, vehicleResultWithStatusCodeExt32.CRSStatus.StatusCodeDescExt ?? "");
               }

               var vehicleResultsWithAfterMarketGasInstallation = reply.VehicleResultsWithAfterMarketGasInstallation;
               if (vehicleResultsWithAfterMarketGasInstallation.Any())
               {
                  var warning = VRSHelperFunctions.GenerateAfterMarketGasInstallationPresentWarning(vehicleResultsWithAfterMarketGasInstallation);
                  ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warning);
               }
               await ShowVehicleRegistrationResultsAsync(reply);
            }
         }
         else
         {
            // The reason text depends on the request status, the request type, the selected
            // country (Unknown when none) and the extended status code.
            warningMessage = VRSFunctions.GetNoRegistrationReason(reply.RequestStatus, VRSRequestType.LicensePlateRequest, SelectedCountry?.Country ?? CRSCountry.Unknown, reply.RequestStatus.StatusCodeExt);
            ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage);
         }
      }

      /// <summary>
      /// Builds a new collection from every vehicle result and replaces the list with it, then
      /// rebuilds the grouped view on the UI thread. With several registrations the footer shows
      /// the count and group headers carry status text.
      /// </summary>
      private async Task ShowVehicleRegistrationResultsAsync(VehicleInfoReply vehicleInfoReply)
      {
         ObservableCollection<VRSSelectionItem> itemResults = new ObservableCollection<VRSSelectionItem>();
         bool includeStatusInGroupHeader = false;

         if (vehicleInfoReply.MultipleRegistrationsFound)
         {
            UpdateFooter($"{Resource.STATUS_VRS_REQUEST_MULTIPLE_VEHICLES_REGISTERED} ({vehicleInfoReply.NumberOfRegistrations.GetValueOrDefault()})");
            includeStatusInGroupHeader = true;
         }

         foreach (var v in vehicleInfoReply.VehicleResults)
         {
            foreach (var i in await GetGroupedVRSSelectionItemsAsync(v, includeStatusInGroupHeader))
            {
               itemResults.Add(i);
            }
         }
         vehicleRegistrationListItems = itemResults;

         Application.Current.Dispatcher.Invoke(() =>
         {
            CreateVehicleRegistrationCollectionView();
         });

         // Quick select skips the list when exactly one item exists, the preference is on, the
         // item is licensed and ShouldAutoNavigateAsync agrees; the file version is copied only if
         // it parses as a Version.
         if (itemResults.Count == 1 && Preferences?.QuickSelect == true && itemResults.All(r => r.IsIncludedInLicense))
         {
            var i = itemResults.SingleOrDefault();
            var vehicleRegistrationInfo = new VehicleRegistrationInfo(i?.VrsFuelType)
            {
               RegNr = i?.RegNr,
               WeightInKg = i?.WeightInKg,
            };
            var crsResult = i?.ItemObject as CRSResult;
            if (Version.TryParse(crsResult?.CRSFileVersion, out Version? version))
            {
               vehicleRegistrationInfo.VehicleGraphicUpdVersion = version;
            }
            if (await this.ShouldAutoNavigateAsync())
            {
               await Application.Current.Dispatcher.Invoke(async () =>
               {
                  await NavigateVehicleGraphicAsync(crsResult, vehicleRegistrationInfo);
               });

            }
         }
      }

      /// <summary>
      /// False only when the subscription product equals CRS_PRODUCTID_RDW and the country is
      /// Switzerland, Liechtenstein or the Netherlands, the cases where
      /// GetGroupedVRSSelectionItemsAsync sets a registration id, so the user picks from the list.
      /// </summary>
      private async Task<bool> ShouldAutoNavigateAsync()
      {
         var activation = await GetCurrentActivation();
         return activation.SubscriptionInfo.Product != CRSProduct.CRS_PRODUCTID_RDW
             || SelectedCountry?.Country is not CRSCountry.Switzerland
               and not CRSCountry.Liechtenstein
               and not CRSCountry.Netherlands;
      }

      /// <summary>
      /// Sends a GenericMessage through the MVVM Light messenger with this page's id as sender and
      /// a list holding the text followed by "Yellow".
      /// </summary>
      private void UpdateFooter(string line)
      {
         var list = new List<string>();
         list.Add(line);
         list.Add("Yellow");
         base.MessengerInstance.Send(new GenericMessage<List<string>>(PageViewModelID.LICENCE_PLATE_SELECTION, list));
      }

      /// <summary>
      /// Blank messages are skipped; the dialog is shown synchronously on the UI thread so calls
      /// from background continuations are safe for WPF.
      /// </summary>
      private void ShowWarning(string warningTitle, string warningMessage)
      {
         if (!string.IsNullOrWhiteSpace(warningMessage))
         {
            Application.Current.Dispatcher.Invoke(() =>
            {
               _notificationDialogService.ShowDialog(warningTitle, warningMessage);
            });
         }
      }

      /// <summary>
      /// Turns one vehicle result into list entries sharing one group header: one entry per CRS
      /// match, or a single placeholder when there are none. Loading subscription info throws a
      /// CRSException on a non-zero code.
      /// </summary>
      private async Task<ObservableCollection<VRSSelectionItem>> GetGroupedVRSSelectionItemsAsync(VehicleResult vehicleResult, bool includeStatusInGroupHeader)
      {
         string regNr = string.Empty;
         string groupHeader = string.Empty;
         string vehicleRegistrationId = string.Empty;
         string groupedStatus = string.Empty;
         string groupedExtendedStatus = string.Empty;
         this.ShowInformationButton = false;
         ObservableCollection<VRSSelectionItem> itemsList = new ObservableCollection<VRSSelectionItem>();
         groupHeader = vehicleResult.RegistrationDescription;

         var CurrentActivation = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, CRSSubscription.Source.OFFLINE, Preferences);
         var loadSubscriptionInfoReturnValue = await CurrentActivation.LoadSubscriptionInfo();
         if (loadSubscriptionInfoReturnValue != 0) { throw CRSException.Create(exceptionCode: loadSubscriptionInfoReturnValue); }

         switch (SelectedCountry?.Country)
         {
            case CRSCountry.Switzerland:
            case CRSCountry.Liechtenstein:
               // Switzerland and Liechtenstein get the registration id and the information button
               // only for that product and a non-blank id.
               if (string.IsNullOrWhiteSpace(vehicleResult.RegistrationId) || CurrentActivation.SubscriptionInfo.Product != CRSProduct.CRS_PRODUCTID_RDW)
                  break;

               vehicleRegistrationId = vehicleResult.RegistrationId;
               this.ShowInformationButton = true;
               break;

            case CRSCountry.Netherlands:
               // For the Netherlands under that product the plate itself serves as the group id.
               if(CurrentActivation.SubscriptionInfo.Product == CRSProduct.CRS_PRODUCTID_RDW)
                  vehicleRegistrationId = _licensePlateNumber ?? string.Empty;
               break;
         }

         // Status texts go into the header only when several registrations were found; otherwise
         // they stay empty.
         if (includeStatusInGroupHeader)
         {
            if (vehicleResult.CRSStatus != null && !string.IsNullOrEmpty(vehicleResult.CRSStatus.StatusCodeDescExt))
            {
               groupedStatus = vehicleResult.CRSStatus.StatusCodeDescExt;
            }
            groupedExtendedStatus = VRSFunctions.GetExtendedStatusFromResultInfoTable(vehicleResult.ResultInfoTable);
         }

         // ShortHeader is the text before the first comma: "Model X, 2019" gives "Model X"; with
         // no comma, or one at index 0, the full header is used.
         var vehicleRegistration = new GroupedVRSSelectionItems
         {
            LongHeader = groupHeader,
            ShortHeader = groupHeader.IndexOf(",") > 0 ? groupHeader.Substring(0, groupHeader.IndexOf(",")) : groupHeader,
            Id = vehicleRegistrationId,
            GroupedStatus = groupedStatus,
            GroupedExtendedStatus = groupedExtendedStatus
         };

         #region check whether description with regions is unique
         // Updates the match descriptions in place before they are copied into the list items.
         await CheckDescriptionWithRegionsAsync(vehicleResult.CRSResults);
         if (vehicleResult.CRSQuantity > 0)
         {
            // The registration label adds the state, Che colour name or Austrian region, e.g.
            // "ABC123, CA" for a USA plate.
            if (SelectedCountry?.Country == CRSCountry.USA && SelectedState != null)
            {
               regNr = LicensePlateNumber + ", " + SelectedState.StateAbbreviation;
            }
            else if (SelectedCountry?.Country == CRSCountry.Australia && SelectedAustralianState != null) {
               regNr = LicensePlateNumber + ", " + SelectedAustralianState.StateCode;
            }
            else if ((SelectedCountry?.Country == CRSCountry.Liechtenstein || SelectedCountry?.Country == CRSCountry.Switzerland) && SelectedCheColor != null)
            {
               regNr = LicensePlateNumber + ", " + SelectedCheColor.LpCheColorName;
            }
            else if (SelectedCountry?.Country == CRSCountry.Austria && !string.IsNullOrWhiteSpace(LicensePlateRegion))
            {
               regNr = LicensePlateRegion + " " + LicensePlateNumber;
            }
            else
            {
               regNr = LicensePlateNumber ?? string.Empty;
            }

            // Missing or zero weights become 0.
            uint vehicleWeightInKg = vehicleResult.VehicleProperties?.WeightInKg is uint vehicleWeight && vehicleWeight > 0 ? vehicleWeight : 0;
            foreach (var crsMatch in vehicleResult.CRSResults)
            {
               // A match counts as licensed only when the database vehicle exists and its
               // IsAuthorizedForRescueSheet is true.
               var dbVehicle = await _dataAccessService.GetVehicleByCrsId(recId: crsMatch.RecId);

               VRSSelectionItem vehicleRegistrationResultItem = new VRSSelectionItem(VrsFuelTypeExtension.FromResultInfo(vehicleResult.ResultInfoTable))
               {
                  ItemObject = crsMatch,
                  ItemDescription = crsMatch.Description,
                  ItemDetails = $"ID: {crsMatch.RecId} | {crsMatch.CRSFileName} | v{crsMatch.CRSFileVersion}",
                  RegNr = regNr,
                  WeightInKg = vehicleWeightInKg,
                  Group = vehicleRegistration,
                  IsIncludedInLicense = (dbVehicle?.IsAuthorizedForRescueSheet is true),
               };
               itemsList.Add(vehicleRegistrationResultItem);
            }
         }
         else
         {
            // The placeholder's ItemObject is the status string, which OnItemTapped shows as a
            // warning (empty unless status was included in headers).
            VRSSelectionItem withoutCrsMatch = new VRSSelectionItem
            {
               ItemObject = groupedStatus,
               ItemDescription = Resource.MESSAGE_VRS_REQUEST_NO_CRS_MATCH_DUMMY_RESULT,
               Group = vehicleRegistration
            };
            itemsList.Add(withoutCrsMatch);
         }
         #endregion
         return itemsList;
      }

      /// <summary>
      /// Loads subscription info from the offline XML store with the current preferences and turns
      /// any non-zero return code into a CRSException carrying that code.
      /// </summary>
      private async Task<IActivation?> GetCurrentActivation()
      {
         var CurrentActivation = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, CRSSubscription.Source.OFFLINE, Preferences);
         int loadSubscriptionInfoReturnValue = await CurrentActivation.LoadSubscriptionInfo();
         if (loadSubscriptionInfoReturnValue != 0) { throw CRSException.Create(exceptionCode: loadSubscriptionInfoReturnValue); }

         return CurrentActivation;
      }

      /// <summary>
      /// For each match, collapses "-  -" into "-" and, when the vehicle's database region differs
      /// from the user's CRS_Region, appends " (&lt;DBREGION&gt;: &lt;region&gt;)". The check for
      /// Resource.DBREGION in the text keeps repeated calls from appending twice; unknown or
      /// missing regions append nothing.
      /// </summary>
      public async Task CheckDescriptionWithRegionsAsync(Results<CRSResult> crsResults)
      {
         foreach (var result in crsResults)
         {
            result.Description = result.Description.Replace("-  -", "-");
            var vehicleRegion = (await _dataAccessService.GetVehicleByCrsId(result.RecId))?.VehicleRegion;
            if (vehicleRegion != Preferences?.CRS_Region && result.Description.IndexOf(Resource.DBREGION) < 0)
            {
               switch (vehicleRegion)
               {
                  case DBRegion.DB_REGION_EU:
                     result.Description += $" ({Resource.DBREGION}: {Resource.DBREGION_EU})";
                     break;
                  case DBRegion.DB_REGION_USA:
                     result.Description += $" ({Resource.DBREGION}: {Resource.DBREGION_USA})";
                     break;
                  case DBRegion.DB_REGION_UK:
                     result.Description += $" ({Resource.DBREGION}: {Resource.DBREGION_UK})";
                     break;
                  case DBRegion.DB_REGION_PACIFIC:
                     result.Description += $" ({Resource.DBREGION}: {Resource.DBREGION_PAC})";
                     break;
                  case DBRegion.DB_REGION_RSA:
                     result.Description += $" ({Resource.DBREGION}: {Resource.DBREGION_RSA})";
                     break;
               }
            }
         }
      }
      #region Navigation

      /// <summary>
      /// The list is disabled while a tap is handled. Unlicensed items and string payloads show
      /// warnings, a null payload does nothing, and a CRSResult leads to
      /// NavigateVehicleGraphicAsync.
      /// </summary>
      private async Task OnItemTapped(VRSSelectionItem tappedItem)
      {
         ListItemsEnabled = false;
         if (tappedItem != null)
         {
            if (!tappedItem.IsIncludedInLicense)
            {
               string warning = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
               ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warning);
               ListItemsEnabled = true;
               return;
            }

            if (tappedItem.ItemObject == null)
               ListItemsEnabled = true;
            else if (tappedItem.ItemObject.GetType() == typeof(string))
            {
               string? warning = tappedItem.ItemObject as string;
               ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warning);
               ListItemsEnabled = true;
            }
            else if (tappedItem.ItemObject.GetType() == typeof(CRSResult))
            {
               var crsResult = tappedItem.ItemObject as CRSResult;
               var vehicleRegistrationInfo = new VehicleRegistrationInfo(tappedItem.VrsFuelType)
               {
                  RegNr = tappedItem.RegNr,
                  WeightInKg = tappedItem.WeightInKg,
               };
               // An unparsable file version leaves VehicleGraphicUpdVersion unset.
               if (Version.TryParse(crsResult.CRSFileVersion, out Version? version))
               {
                  vehicleRegistrationInfo.VehicleGraphicUpdVersion = version;
               }
               await this.NavigateVehicleGraphicAsync(crsResult, vehicleRegistrationInfo);
            }
         }

         ListItemsEnabled = true;
      }

      /// <summary>
      /// Reloads subscription info, then either reuses the vehicle already held by
      /// CRSVehicle.Instance (same RecId and RegNr) or checks the database vehicle before storing
      /// it on the singleton and navigating.
      /// </summary>
      private async Task NavigateVehicleGraphicAsync(CRSResult crsResult, VehicleRegistrationInfo vehicleRegistrationInfo)
      {
         //check for suspended subscription
         var CurrentActivation = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, CRSSubscription.Source.OFFLINE, Preferences);
         var loadSubscriptionInfoReturnValue = await CurrentActivation.LoadSubscriptionInfo();
         if (loadSubscriptionInfoReturnValue != 0) { throw CRSException.Create(exceptionCode: loadSubscriptionInfoReturnValue); }

         // The same model and plate are already loaded, so navigation happens without touching the
         // stored vehicle data.
         if (CRSVehicle.Instance != null && crsResult.RecId == CRSVehicle.Instance.ModelRecId && CRSVehicle.Instance.VehicleRegInfo != null && vehicleRegistrationInfo.RegNr == CRSVehicle.Instance.VehicleRegInfo.RegNr)
         {
            //if vehicle graphic where already loaded, use saved vehicle information
            _crsMediatorService.Notify("GoToVehicleGraphics", null);
            return;
         }

         var vehicle = await _dataAccessService.GetVehicleByCrsId(recId: crsResult.RecId);
         if (vehicle == null)
         {
            // Code 14003 when the matched RecId has no database vehicle.
            throw CRSException.Create((int)Errors.LICENSEPLATESELECTIONVIEWMODEL_ONITEMTAPPED_DBVEHICLE_IS_NULL);
         }

         // ensure that Rescue Sheet is Authorized
         if (vehicle.IsAuthorizedForRescueSheet is false)
         {
            var warning = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
            ShowWarning(Resource.MESSAGE_VRS_REQUEST_WARNING, warning);
            return;
         }

         // Registration info, RecId and authorisation are stored before "GoToVehicleGraphics" is
         // sent, so the next page reads the new vehicle.
         CRSVehicle.Instance!.VehicleRegInfo = vehicleRegistrationInfo;
         CRSVehicle.Instance!.ModelRecId = crsResult.RecId;
         CRSVehicle.Instance!.IsAuthorizedForRescueSheet = vehicle.IsAuthorizedForRescueSheet;
         _crsMediatorService.Notify("GoToVehicleGraphics", null);
      }
      #endregion

      /// <summary>
      /// Accepts an OCR plate string, a RegistrationInfoMessage kept for OnLoadedAsync, or Austrian
      /// OCR plates; anything else, including an empty plate sequence, empties the number.
      /// </summary>
      public void SetResultPageArguments(object obj)
      {
         if (obj is string result)
         {
            ResetLicensePlateResults();
            this.LicensePlateNumber = result;
            // Set after the number, because the number setter resets the lookup method to
            // LicencePlate.
            this._lookupMethod = VehicleLookupMethod.Ocr;
         }
         else if(obj is RegistrationInfoMessage registrationInfoMessage)
         {
            _registrationInfoMessage = registrationInfoMessage;
         }
         else if (obj is IEnumerable<NumberplateAustria> numberplates && numberplates.Any())
         {
            ResetLicensePlateResults();
            NumberplateAustria numberplate = null!;
            // A single plate is taken directly; with several, the user chooses in a dialog, and a
            // refresh request goes back to OCR leaving the fields unchanged because numberplate
            // stays null.
            if(numberplates.Count() == 1)
            {
               numberplate = numberplates.First();
               _logger.LogInformation($"Only one OCR result found. Selecting: {numberplate}");
            }
            else
            {
               _logger.LogInformation("Multiple OCR results found");
               var selection = _notificationDialogService.ShowDialogSelectList(numberplates, Resource.MULTIPLE_OCR_MATCHES_FOUND + Environment.NewLine + Resource.SHOW_RESULTS_FOR, false, true, numberplate => numberplate.ToString());
               switch (selection)
               {
                  case Selected<NumberplateAustria> selected:
                     numberplate = selected.Item;
                     break;
                  case Refreshed _:
                     this.NavigateToOCR();
                     break;
               }
               _logger.LogInformation($"User selected \"{numberplate}\"");
            }
            if(numberplate is not null)
            {
               // The region is set before the number, and Ocr again after both, since each setter
               // resets the lookup method.
               LicensePlateRegion = string.IsNullOrWhiteSpace(numberplate.Region) ? string.Empty : numberplate.Region;
               LicensePlateNumber = numberplate.Registration;
               _lookupMethod = VehicleLookupMethod.Ocr;
            }
         }
         else
         {
            this.LicensePlateNumber = string.Empty;
         }
      }

      /// <summary>
      /// This function is needed to forward compatible language to license plate selection page
      /// </summary>
      public string GetCompatibleLanguageAbbreviation()
      {
         string ret = string.Empty;
         ret = Language.LanguageList.Single(s => s.LanguageLocale == Preferences.CRS_Language).LanguageAbbreviation.ToLower();

         return ret;
      }

      private void NavigateToOCR()
      {
         // The selected country is sent with the request so the OCR page knows which plate format
         // to read.
         _crsMediatorService.Notify("GoToOCR", SelectedCountry.Country);
      }

      /// <summary>
      /// Loads the stored preferences again, changes only the fields whose selection differs from
      /// the baseline captured at load, and saves once.
      /// </summary>
      public void Dispose()
      {
         if (this._selectedCountry != this._originalSelectedCountry || this._selectedState != this._originalSelectedState || _selectedAustralianState != _originalSelectedAustralianState)
         {
            CRSPreferences preferences = this._preferenceService.Load();
            if (this._selectedCountry != this._originalSelectedCountry)
            {
               preferences.LastUsedLicencePlateSelectionCountry = this._selectedCountry.Country;
            }

            if (this._selectedState != this._originalSelectedState)
            {
               preferences.LastUsedLicencePlateSelectionState = this._selectedState.StateAbbreviation;
            }

            if (_selectedAustralianState != _originalSelectedAustralianState) {
               preferences.LastUsedLicencePlateSelectionAustralianStateAbbreviation = this._selectedAustralianState.StateCode;
            }
            this._preferenceService.Save(preferences);
         }
      }

      /// <summary>
      /// Codes passed to CRSException.Create by this class; each value identifies the failing step.
      /// </summary>
      private enum Errors : int
      {
         LICENSEPLATESELECTIONVIEWMODEL_SUBMITLICENSEPLATE_CREATELICENSEPLATEREQUESTINFO_ERROR = 14001,
         LICENSEPLATESELECTIONVIEWMODEL_SHOWVEHICLEREGISTRATIONRESULTS_EMPTY_REPLY = 14002,
         LICENSEPLATESELECTIONVIEWMODEL_ONITEMTAPPED_DBVEHICLE_IS_NULL = 14003,
         LICENSEPLATESELECTIONVIEWMODEL_GRD_CREATEVRDREQUESTINFO_ERROR = 14004,
         LICENSEPLATESELECTIONVIEWMODEL_GRD_RETRIEVEVRD_EXCEPTION = 14005,
         LICENSEPLATESELECTIONVIEWMODEL_VRS_EXCEPTION1 = 14006,
         LICENSEPLATESELECTIONVIEWMODEL_VRS_EXCEPTION2 = 14007,
         LICENSEPLATESELECTIONVIEWMODEL_VALID_LICENCEPLATE_EXCEPTION = 14008,
         LICENSEPLATESELECTIONVIEWMODEL_ONITEMTAPPED_DATABASE_EXCEPTION = 14009,
         LICENSEPLATESELECTIONVIEWMODEL_GETCRSVEHICLEINFO_EXCEPTION = 14010,
         LICENSEPLATESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_PREFERENCES_ARGUMENTNULLEXCEPTION_EXCEPTION = 14011,
         LICENSEPLATESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_PREFERENCES_INVALIDOPERATIONEXCEPTION_EXCEPTION = 14012,
         LICENSEPLATESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_SELECTEDCOUNTRY_ARGUMENTNULLEXCEPTION_EXCEPTION = 14013,
         LICENSEPLATESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_SELECTEDCOUNTRY_INVALIDOPERATIONEXCEPTION_EXCEPTION = 14014,
         CREATEVISAVAILABLECOUNTRIESJSONFILE_ROOTPATH_NULL_REFERENCE_EXCEPTION = 14015,
         SAVE_VISAVAILABLECOUNTRIESJSONFILE_NULL_REFERENCE_EXCEPTION = 14016,
         SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION = 14017,
      }
   }
}
