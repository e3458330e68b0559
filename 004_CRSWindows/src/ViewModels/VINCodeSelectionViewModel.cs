/*
 * Runs the VIN lookup screen: it builds the list of countries a VIN can be checked against, takes
 * a VIN that is typed, scanned by barcode or OCR, or received through the mediator, and submits it
 * as a vehicle request. The country list is first filled in the constructor from the countries
 * service or built-in defaults, then rebuilt in OnLoadedAsync from the license's countries. A
 * reply is turned into warning dialogs or grouped selection items shown through a grouped
 * collection view. Tapping an item, or quick select with a single result, fills the shared
 * CRSVehicle.Instance and notifies the mediator to open the vehicle graphics. _lookupMethod
 * records how the current VIN arrived, and Dispose saves the chosen country if it changed.
 */
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Messages;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.BriviDex.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VehicleResult = com.fennozo.BriviDex.Models.VRSReply.VehicleResult;

namespace com.fennozo.CRS.Windows.ViewModels
{
	public class VINCodeSelectionViewModel : ViewModelBase, IDisposable
	{
		#region Logger and Service Injections
		private readonly ILogger _logger;
		private readonly ICRSPreferenceService _preferenceService;
		private readonly IActivationHelperFunctions _activationHelperFunctions;
		private readonly IDeviceHelperFunctions _deviceHelperFunctions;
		private readonly ICRSMediatorService _crsMediatorService;
		private readonly INotificationDialogService _notificationDialogService;
		private readonly IConcreteVINRequestBusinessService _vinVehicleRequestBusinessService;
		private readonly IAvailableVisCountriesBusinessService _availableVisCountriesService;
		private readonly IDataAccessServiceRouter _dataAccessService;
		/// <summary>
		/// Wraps every vehicle request so that it is tracked together with the current
		/// _lookupMethod.
		/// </summary>
		private readonly VehicleLookupRecorder _lookups;
		#endregion Logger and Service Injections

		#region Private Properties
		/// <summary>
		/// Message handed over by SetResultPageArguments before the page loads; OnLoadedAsync
		/// processes it once the country list exists, then clears it.
		/// </summary>
		private RegistrationInfoMessage? _registrationInfoMessage;
		private com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models.VehicleInfoReply? _vehicleInfoReply;
		private bool _isBusy;
		private ObservableCollection<VinCountry> _vinCodeCountries;
		private CRSPreferences _preference;
		private bool _isSubmitButtonEnabled;
		private ObservableCollection<GroupedVRSSelectionItems> _vehicleRegistrationList;
		private ObservableCollection<VRSSelectionItem> _vehicleRegistrationListItems;
		private System.ComponentModel.ICollectionView? _vehicleRegistrationCollectionView;
		/// <summary>
		/// Resource culture in effect when the collection view was last assigned; the view's getter
		/// compares it with the current culture.
		/// </summary>
		private System.Globalization.CultureInfo _vehicleRegistrationCollectionLanguage = global::CRS.Fennozo.Resources.Windows.Resource.Culture;
		/// <summary>
		/// Country chosen at construction from the last-used preference; Dispose compares the final
		/// selection with it by reference.
		/// </summary>
		private VinCountry? _originalSelectedCountry;
		private VinCountry _selectedCountry;
		private string _countryName;
		private Color? _svgColor;
		private string _vinCode;
		/// <summary>
		/// How the current VIN was entered, passed to the lookup recorder; the VinCode setter
		/// resets it to Vin, so callers that scan a code must set it after assigning VinCode.
		/// </summary>
		private VehicleLookupMethod _lookupMethod = VehicleLookupMethod.Vin;
		#endregion Private Properties

		#region Public Properties
		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				if (value != this._isBusy)
				{
					this._isBusy = value;
					this.RaisePropertyChanged("IsBusy");
				}
			}
		}
		public ObservableCollection<VinCountry> VinCodeCountries
		{
			get { return _vinCodeCountries; }
			set
			{
				if (value != this._vinCodeCountries)
				{
					this._vinCodeCountries = value;
					this.RaisePropertyChanged("VinCodeCountries");
				}
			}
		}
		public CRSPreferences Preferences
		{
			get { return _preference; }
			set
			{
				if (value != this._preference)
				{
					this._preference = value;
					this.RaisePropertyChanged("Preferences");
				}
			}
		}
		public bool IsSubmitButtonEnabled
		{
			get
			{
				return _isSubmitButtonEnabled;
			}
			// Set raises PropertyChanged only when the value really changes, and that event is
			// what recolors the submit icon.
			set => Set(ref _isSubmitButtonEnabled, value);
		}
		public ObservableCollection<GroupedVRSSelectionItems> VehicleRegistrationList
		{
			get { return _vehicleRegistrationList; }

			set
			{
				if (value != _vehicleRegistrationList)
				{
					_vehicleRegistrationList = value;
					RaisePropertyChanged("VehicleRegistrationList");
				}
			}
		}
		public ObservableCollection<VRSSelectionItem> vehicleRegistrationListItems
		{
			get { return _vehicleRegistrationListItems; }

			set =>
				Set(ref _vehicleRegistrationListItems, value);
		}
		/// <summary>
		/// Hidden once the UI culture differs from the one it was built under, so a view whose
		/// group headers were made in another language isn't shown until
		/// CreateVehicleRegistrationCollectionView assigns a new one.
		/// </summary>
		public System.ComponentModel.ICollectionView? vehicleRegistrationCollectionView
		{
			get => _vehicleRegistrationCollectionLanguage != global::CRS.Fennozo.Resources.Windows.Resource.Culture ? null : _vehicleRegistrationCollectionView;
			set
			{
				// Stamping the culture before Set makes the newly assigned view visible under the
				// current language.
				_vehicleRegistrationCollectionLanguage = global::CRS.Fennozo.Resources.Windows.Resource.Culture;
				Set(ref _vehicleRegistrationCollectionView, value);
			}
		}
		/// <summary>
		/// Null and the same instance are ignored, so a failed country lookup leaves the previous
		/// selection in place.
		/// </summary>
		public VinCountry SelectedCountry
		{
			get => _selectedCountry;
			set
			{
				if (value != _selectedCountry && value != null)
				{
					// Only a switch between two different countries clears the VIN and its
					// results; the first assignment and a new instance of the same country keep
					// them.
					if (_selectedCountry != null && value.Country != _selectedCountry.Country)
					{
						ClearCommand.Execute(null);
					}

					_selectedCountry = value;
					CountryName = _selectedCountry.VinCountryName;
					// The submit command's state depends on the country, so it is told to
					// re-query.
					SubmitCommand.RaiseCanExecuteChanged();
					RaisePropertyChanged("SelectedCountry");
				}

			}
		}
		public string CountryName
		{
			get { return _countryName; }
			set
			{
				if (value != this._countryName)
				{
					this._countryName = value;
					this.RaisePropertyChanged("CountryName");
				}
			}
		}
		public Color? SvgColor
		{
			get => _svgColor;
			set
			{
				Set(ref _svgColor, value);
			}
		}
		public string VinCode
		{
			get { return _vinCode; }
			set
			{
				if (value != this._vinCode)
				{
					// Stored upper-cased, so "wvw..." is kept as "WVW...".
					this._vinCode = value.ToUpper();
					_lookupMethod = VehicleLookupMethod.Vin;
					// Any VIN edit re-evaluates the submit state and drops results from an earlier
					// lookup, so a list never stays on screen next to a VIN it doesn't belong to.
					IsSubmitButtonEnabled = CanSubmit();
					ClearCommand.RaiseCanExecuteChanged();
					ResetResultsCommand.RaiseCanExecuteChanged();
					ResetResultsCommand.Execute(null);
					this.RaisePropertyChanged("VinCode");
				}
			}
		}
		public RelayCommand LoadingCommand { get; set; }
		public RelayCommand SubmitCommand { get; set; }
		public RelayCommand ClearCommand { get; set; }
		public RelayCommand ResetResultsCommand { get; set; }
		public RelayCommand OpenBarCodeScannerCommand { get; }
		public RelayCommand OpenVinOcrScannerCommand { get; }
		public RelayCommand<VRSSelectionItem> SelectedItemCommand { get; }
		#endregion Public Properties

		/// <summary>
		/// Every dependency except the countries service is null-checked. Commands are wired, the
		/// mediator subscription is made, the country list is prefilled, and the last-used country
		/// is selected, so the screen has content before OnLoadedAsync runs.
		/// </summary>
		public VINCodeSelectionViewModel(
			ILogger<VINCodeSelectionViewModel> logger,
			ICRSPreferenceService preferenceService,
			IActivationHelperFunctions activationFunctions,
			IDeviceHelperFunctions deviceHelperFunctions,
			ICRSMediatorService crsMediatorService,
			INotificationDialogService notificationDialogService,
			IConcreteVINRequestBusinessService vinVehicleRequestBusinessService,
			IDataAccessServiceRouter dataAccessService,
			IAvailableVisCountriesBusinessService availableVisCountriesService,
			VehicleLookupRecorder lookups)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
			_preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
			_activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
			_deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
			_crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
			_notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
			_vinVehicleRequestBusinessService = vinVehicleRequestBusinessService ?? throw new ArgumentNullException(nameof(vinVehicleRequestBusinessService));
			_availableVisCountriesService = availableVisCountriesService;
			_dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
			_lookups = lookups ?? throw new ArgumentNullException(nameof(lookups));

			LoadingCommand = new RelayCommand(async () => await OnLoadedAsync());
			SubmitCommand = new RelayCommand(async () => await OnSubmitAsync());
			ClearCommand = new RelayCommand(() =>
			{
				VinCode = string.Empty;
				ResetVinResults();
			}, !string.IsNullOrEmpty(VinCode));
			ResetResultsCommand = new RelayCommand(() => ResetVinResults(), string.IsNullOrEmpty(VinCode));
			SelectedItemCommand = new RelayCommand<VRSSelectionItem>(async (arg) => await OnItemTapped(arg));
			OpenBarCodeScannerCommand = new RelayCommand(NavigateToBarCodeScanner);
			OpenVinOcrScannerCommand = new RelayCommand(NavigateToVinOcrScanner);
			VehicleRegistrationList = new ObservableCollection<GroupedVRSSelectionItems>();
			// A registration message sent through the mediator under this key starts a lookup even
			// while the page is already open.
			_crsMediatorService.Subscribe("NewVINFromURLReceived", async (obj) => await OnNewVinFromURLAsync(obj));

			Preferences = _preferenceService.Load();
			// Initial state only
			Preferences = _preferenceService.Load();

			// Filled straight away from what the service can load from disk, with the sorted
			// defaults as fallback, so the picker isn't empty before loading finishes.
			var initialVinCountries = _availableVisCountriesService.EagerLoadVinCountriesFromFileSystemOrDefault(Preferences.CRS_Language, GetDefaultVinCountries());

			var excludedCountries = new List<CRSCountry>();
			// Germany is offered only when the configured country is Germany and a separate,
			// non-blank Germany service address is set; for example, a German setup whose Germany
			// address equals the main address still hides it.
			if (Preferences.CRS_Country != CRSCountry.Germany ||
				string.IsNullOrWhiteSpace(Preferences.VrsServiceBaseAddressGermany) ||
				Preferences.VrsServiceBaseAddressGermany == Preferences.VrsServiceBaseAddress)
			{
				excludedCountries.Add(CRSCountry.Germany);
			}

			VinCodeCountries = [.. initialVinCountries.WhereNot(vinCountry => excludedCountries.Contains(vinCountry.Country))];

			// Started in the background and not awaited, so construction doesn't wait on
			// activation loading; it runs only when the license code is non-empty.
			_ = Task.Run(async () =>
			{
				var activation = await GetCurrentActivation();
				if (activation?.SubscriptionInfo?.LicenseCode?.Length > 0)
				{
					await _availableVisCountriesService.ReloadSupportedCountriesSave(activation.SubscriptionInfo.LicenseCode, Preferences.CRS_Language);

				}
			});

			// Both fields get the same instance, which Dispose later uses to spot a changed
			// selection; if no country was saved, or it isn't in the list, both stay null.
			SelectedCountry = _originalSelectedCountry = Preferences.LastUsedVinCodeSelectionCountry.HasValue
				? VinCodeCountries.SingleOrDefault(c => c.Country == Preferences.LastUsedVinCodeSelectionCountry.GetValueOrDefault())
				: null;

			// Dynamic state is updated when the VinCode and IsButtonSubmitEnabled are changed
			PropertyChanged += VINCodeSelectionViewModel_PropertyChanged;
		}

		/// <summary>
		/// Recolors the icon between an enabled and a disabled color, each with a dark-mode and a
		/// light-mode variant, whenever IsSubmitButtonEnabled reports a change.
		/// </summary>
		private void VINCodeSelectionViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(IsSubmitButtonEnabled))
			{
				var isDarkMode = Preferences?.DarkMode ?? false;

				if (IsSubmitButtonEnabled)
				{
					SvgColor = isDarkMode ? FromHex("#FFFFFF") : FromHex("#E30613");
				}
				else
				{
					SvgColor = isDarkMode ? FromHex("#5F5F5F") : FromHex("#ECEDED");
				}
			}
		}

		/// <summary>
		/// Parses a hex color string through WPF's BrushConverter and takes the color of the
		/// resulting solid brush.
		/// </summary>
		private static Color FromHex(string hex)
		{
			return ((SolidColorBrush)new BrushConverter().ConvertFromString(hex)).Color;
		}

		/// <summary>
		/// Runs on page load: reloads preferences, rebuilds the country list for the current
		/// license, re-resolves the selected country against that list, processes any pending
		/// registration message, and finally repaints the icon.
		/// </summary>
		private async Task OnLoadedAsync()
		{
			Preferences = _preferenceService.Load();
			IsSubmitButtonEnabled = CanSubmit();

			// GetCurrentActivation throws a CRSException when subscription info fails to load,
			// which stops the load here.
			var activation = await GetCurrentActivation();
			if (activation?.SubscriptionInfo?.LicenseCode?.Length > 0)
			{
				var gridResults = await _availableVisCountriesService.GetVinCountriesAsync(
					Preferences.CRS_Language, activation.SubscriptionInfo.LicenseCode);

				if (gridResults != null && gridResults.Count > 0)
				{
					var excludedCountries = new List<CRSCountry>();

					// The licensed list also hides the United Kingdom unless it is the configured
					// country, a rule the constructor's prefill doesn't apply.
					if (Preferences.CRS_Country != CRSCountry.UnitedKingdom)
					{
						excludedCountries.Add(CRSCountry.UnitedKingdom);
					}

					if (Preferences.CRS_Country != CRSCountry.Germany ||
						string.IsNullOrWhiteSpace(Preferences.VrsServiceBaseAddressGermany) ||
						Preferences.VrsServiceBaseAddressGermany == Preferences.VrsServiceBaseAddress)
					{
						excludedCountries.Add(CRSCountry.Germany);
					}

					VinCodeCountries = [.. gridResults.WhereNot(lpCountry => excludedCountries.Contains(lpCountry.Country))];
				}
				else
				{
					// An empty licensed list, like a missing license code, falls back to the
					// built-in defaults.
					VinCodeCountries = [.. GetDefaultVinCountries()];
				}
			}
			else
			{
				VinCodeCountries = [.. GetDefaultVinCountries()];
			}

			// Runs after VinCodeCountries is replaced, so the selection points at an instance from
			// the new list.
			SelectedCountry = GetSelectedCountry();

			// Handled only after the country list is rebuilt, because processing looks up the
			// message's country in that list.
			if (_registrationInfoMessage != null)
			{
				await ProcessRegistrationInfoMessageAsync(_registrationInfoMessage);
				_registrationInfoMessage = null;
			}

			// Called directly because Set raises no event when the enabled state is unchanged, yet
			// a dark-mode change in the reloaded preferences still needs a repaint.
			VINCodeSelectionViewModel_PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsSubmitButtonEnabled)));
		}

		/// <summary>
		/// Accepts navigation arguments: a registration message is deferred to OnLoadedAsync, while
		/// barcode and OCR content becomes the VIN at once.
		/// </summary>
		public void SetResultPageArguments(object obj)
		{
			if (obj is RegistrationInfoMessage registrationInfoMessage)
			{
				_registrationInfoMessage = registrationInfoMessage;
			}
			else if (obj is BarcodeMessage barcodeMessage)
			{
				// The method is assigned after VinCode because the setter resets it to Vin.
				VinCode = barcodeMessage.Content;
				_lookupMethod = VehicleLookupMethod.Barcode;
			}
			else if (obj is VinMessage vinMessage)
			{
				VinCode = vinMessage.Content.Vin;
				_lookupMethod = VehicleLookupMethod.Ocr;
			}
		}

		/// <summary>
		/// Only registration messages are handled; any other payload, or null, is ignored.
		/// </summary>
		private async Task OnNewVinFromURLAsync(object? obj)
		{
			if (obj != null)
			{
				if (obj is RegistrationInfoMessage registrationInfoMessage)
				{
					// Invoke runs the async lambda on the UI thread and returns its task, which is
					// awaited so processing finishes before this handler completes.
					await Application.Current.Dispatcher.Invoke(async () => await ProcessRegistrationInfoMessageAsync(registrationInfoMessage));
				}
			}
		}

		/// <summary>
		/// Selects the message's country, sets its number as the VIN and submits at once, with the
		/// lookup counted as a typed VIN.
		/// </summary>
		private async Task ProcessRegistrationInfoMessageAsync(RegistrationInfoMessage registrationInfoMessage)
		{
			// VIN Code API requires explicit country of origin regulation

			var selectCountry = VinCodeCountries.SingleOrDefault((country) => country.Country == registrationInfoMessage.RegCountry);
			// A country missing from the current list stops processing with a warning before
			// anything is submitted.
			if (selectCountry == null)
			{
				ShowWarning(global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_WARNING, global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_LP_COUNTRY_NOT_AVAILABLE);
				return;
			}

			SelectedCountry = selectCountry;
			VinCode = registrationInfoMessage.RegNr;
			_lookupMethod = VehicleLookupMethod.Vin;
			await OnSubmitAsync();

		}

		/// <summary>
		/// Get the Vin Country - could not get SingleOrDefault query to work - hence isolating with a function
		/// </summary>
		/// <returns></returns>
		/// <exception cref="CRSException">19013 ERROR IN: <see cref="VINCodeSelectionViewModel"/> Method: GetSelectedCountry () METHOD LINE : 402 ERROR ON: preferences.CRS_Country = _selectedCountry.Country; args: null</exception>
		/// <exception cref="CRSException">19014 ERROR IN: <see cref="VINCodeSelectionViewModel"/> Method: GetSelectedCountry () METHOD LINE : 404 ERROR ON: preferences.CRS_Country = _selectedCountry.Country; More than one element satisfies the condition in predicate</exception>
		/// <exception cref="CRSException">19015 ERROR IN: <see cref="VINCodeSelectionViewModel"/> Method: GetSelectedCountry () METHOD LINE 425 ERROR ON: return VinCodeCountries.Where&lt;VinCountry&gt;(c =&gt; c.Country == _selectedCountry.Country).Single&lt;VinCountry&gt;(); args: null</exception>
		/// <exception cref="CRSException">19016 ERROR IN: <see cref="VINCodeSelectionViewModel"/> Method: GetSelectedCountry () METHOD LINE 426 ERROR ON: return VinCodeCountries.Where&lt;VinCountry&gt;(c =&gt; c.Country == _selectedCountry.Country).Single&lt;VinCountry&gt;(); More than one element satisfies the condition in predicate</exception>
		private VinCountry GetSelectedCountry()
		{
			// With no selection and no results, the configured country is picked from the list;
			// otherwise the current selection's country is looked up again in the list. Either
			// path returns null when the country is absent, which the SelectedCountry setter then
			// ignores.
			if (this.SelectedCountry == null && (vehicleRegistrationListItems == null || vehicleRegistrationListItems.Any() == false))
			{
				try
				{
					return VinCodeCountries.SingleOrDefault(c => c.Country == Preferences.CRS_Country);
				}
				catch (ArgumentNullException ane)
				{
					throw CRSException.Create((int)Errors.VINCODESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_PREFERENCES_ARGUMENTNULLEXCEPTION_EXCEPTION, ane);
				}
				catch (InvalidOperationException ioe)
				{
					throw CRSException.Create((int)Errors.VINCODESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_PREFERENCES_INVALIDOPERATIONEXCEPTION_EXCEPTION, ioe);
				}
			}

			try
			{
				return VinCodeCountries.SingleOrDefault(c => c.Country == _selectedCountry.Country);
			}
			catch (ArgumentNullException ane)
			{
				throw CRSException.Create((int)Errors.VINCODESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_SELECTEDCOUNTRY_ARGUMENTNULLEXCEPTION_EXCEPTION, ane);
			}
			catch (InvalidOperationException ioe)
			{
				throw CRSException.Create((int)Errors.VINCODESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_SELECTEDCOUNTRY_INVALIDOPERATIONEXCEPTION_EXCEPTION, ioe);
			}
		}

		/// <summary>
		/// Loads the offline subscription info stored as XML for the current preferences; any
		/// non-zero result code is rethrown as a CRSException carrying that code.
		/// </summary>
		private async Task<com.fennozo.CRSSubscription.IActivation> GetCurrentActivation()
		{
			var CurrentActivation = _activationHelperFunctions.InitialiseActivationObject(
				com.fennozo.CRSSubscription.ActivationInformationStoreType.XML, com.fennozo.CRSSubscription.Source.OFFLINE, Preferences);
			var result = await CurrentActivation.LoadSubscriptionInfo();
			if (result != 0)
			{
				throw CRSException.Create(result);
			}
			return CurrentActivation;
		}

		/// <summary>
		/// Germany stays in the defaults only when it is the configured country; unlike the
		/// licensed list, the service address isn't checked. The result is ordered by display name.
		/// </summary>
		private IEnumerable<VinCountry> GetDefaultVinCountries()
		{
			var vinCountries = Preferences.CRS_Country == CRSCountry.Germany
				? VinCountry.LicensePlateCountryDefaultsList
				: VinCountry.LicensePlateCountryDefaultsList?.Where(VinCountry => VinCountry.Country != CRSCountry.Germany);

			return vinCountries.OrderBy(c => c.VinCountryName);
		}

		/// <summary>
		/// Does nothing when there are no items; otherwise it clears them and rebuilds the grouped
		/// view on the UI thread.
		/// </summary>
		private void ResetVinResults()
		{
			if (vehicleRegistrationListItems?.Any() == true)
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					ClearVehicleRegistrationCollectionView();
					CreateVehicleRegistrationCollectionView();
				});
			}
		}

		/// <summary>
		/// Submitting needs a non-blank code of exactly 17 characters and no request in progress; a
		/// 16-character code gives false.
		/// </summary>
		private bool CanSubmit()
		{
			var validVinCode = false;

			if (!string.IsNullOrWhiteSpace(_vinCode) && _vinCode.Length == 17)
			{
				validVinCode = true;
			}

			return validVinCode && !IsBusy;
		}

		private async Task OnSubmitAsync()
		{
			await RequestForVehicleAsync();
		}

		/// <summary>
		/// Verifying Registration
		/// </summary>
		/// <returns></returns>
		private async Task RequestForVehicleAsync()
		{
			// Clears old results, marks the screen busy, builds a request from the selected
			// country's numeric value and the VIN, and sends it through the recorder with the
			// current lookup method before showing the reply.
			try
			{
				ResetVinResults();
				IsBusy = true;
				// Create request
				var request = new com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models.VINRequestInfo()
				{
					Country = (int)SelectedCountry.Country,
					RegistrationNumber = VinCode
				};
				// Verify request
				_vehicleInfoReply = await _lookups.TrackVehicleRequestAsync(_lookupMethod, () => _vinVehicleRequestBusinessService.ExecuteAsync(request));
				// Show Results
				await ProcessVehicleInfoReplyAsync(_vehicleInfoReply);
				return;
			}
			catch (CRSException)
			{
				// throw crs exceptions which was thrown explicitly like in creating Request for Vehicle
				// This is to avoid duplication of crs exception e.g. see within CreateRequestForVehicle
				throw;
			}
			catch (com.fennozo.BriviDex.Api.Exceptions.VehicleRegistrationServiceException)
			{
				// CRSException and registration-service exceptions pass through unchanged; any
				// other exception is wrapped in a CRSException with a localized message plus the
				// original message.
				throw;
			}
			catch (Exception ex)
			{
				throw CRSException.Create(
					(int)Errors.VINCODESELECTIONVIEWMODEL_VRS_EXCEPTION2,
					$"{(global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_SERVICE_ERROR)}" +
						$"{Environment.NewLine}{(global::CRS.Fennozo.Resources.Windows.Resource.EXCEPTION_INFO)}:" +
						$"{Environment.NewLine}{ex.Message}", ex);
			}
			finally
			{
				// Clears the busy flag on success and on every failure path.
				IsBusy = false;
			}
		}

		/// <summary>
		/// Checks the reply in a fixed order: service reachability, then whether online services
		/// are enabled, then matches. The first two checks are skipped when their value is null,
		/// and each failing check shows a warning and stops.
		/// </summary>
		private async Task ProcessVehicleInfoReplyAsync(com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models.VehicleInfoReply reply)
		{
			var warningMessage = string.Empty;
			var warningTitle = string.Empty;

			if (reply.IsServiceReachable.HasValue)
			{
				if (!reply.IsServiceReachable.Value)
				{
					ShowWarning(global::CRS.Fennozo.Resources.Windows.Resource.NO_CONNCECTION,
						$"{(global::CRS.Fennozo.Resources.Windows.Resource.NO_INTERNET_CONNECTION)}{Environment.NewLine}" +
						$"{(global::CRS.Fennozo.Resources.Windows.Resource.INTERNET_CONNECTION_IS_REQUIRED)}{Environment.NewLine}" +
						$"{(global::CRS.Fennozo.Resources.Windows.Resource.ESTABLISH_INTERNET_CONNECTION)}");
					IsBusy = false;
					return;
				}
			}

			if (reply.IsOnlineServiceEnabled.HasValue)
			{
				if (!reply.IsOnlineServiceEnabled.Value)
				{
					ShowWarning(global::CRS.Fennozo.Resources.Windows.Resource.ONLINE_SERVICES_DISABLED, global::CRS.Fennozo.Resources.Windows.Resource.ENABLE_ONLINE_SERVICE_VEHICLE_REQUEST);
					IsBusy = false;
					return;
				}
			}

			// When no match has a CRS entry, the warning joins the no-CRS reason and the first
			// result's description, and no list is shown.
			if (reply.RegistrationMatchesFound)
			{
				if (reply.NoCRSMatchesFound)
				{
					warningTitle = global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_NO_CRS_MATCH_REGISTRATION_DESCRIPTION + ":" + Environment.NewLine + reply.VehicleResults[0].RegistrationDescription;
					warningMessage = com.fennozo.CRS.Windows.Models.VRS.VRSFunctions.GetNoCrsReason(reply.VehicleResults[0].CRSStatus);
					ShowWarning(global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage + Environment.NewLine + Environment.NewLine + warningTitle);
				}
				else
				{
					var vehicleResultsWithAfterMarketGasInstallation = reply.VehicleResultsWithAfterMarketGasInstallation;

					// The after-market gas warning comes on top of the results, which are still
					// listed afterwards.
					if (vehicleResultsWithAfterMarketGasInstallation.Any())
					{
						var afterMarketWarningMessage = com.fennozo.CRS.Windows.HelperFunctions.VRSHelperFunctions.GenerateAfterMarketGasInstallationPresentWarning(vehicleResultsWithAfterMarketGasInstallation);

						ShowWarning(global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_WARNING, afterMarketWarningMessage);
					}

					await ShowVehicleRegistrationResultsAsync(reply);
				}
			}
			else
			{
				// Without a registration match, the reason is derived from the request status, its
				// extended code and the selected country; ShowWarning skips the dialog when that
				// reason is blank.
				warningMessage = com.fennozo.CRS.Windows.Models.VRS.VRSFunctions.GetNoRegistrationReason(reply.RequestStatus, com.fennozo.CRS.Windows.Models.VRS.VRSRequestType.LicensePlateRequest, this.SelectedCountry.Country, reply.RequestStatus.StatusCodeExt);
				ShowWarning(global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_WARNING, warningMessage);
			}
		}

		//Creating Gound for the Selection Popup or Page
		private void CreateVehicleRegistrationCollectionView()
		{
			// The default view of the items is grouped by each item's Group, so matches appear
			// under their registration's header.
			vehicleRegistrationCollectionView = CollectionViewSource.GetDefaultView(vehicleRegistrationListItems);
			vehicleRegistrationCollectionView.GroupDescriptions.Clear();
			vehicleRegistrationCollectionView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(VRSSelectionItem.Group)));
		}

		private void ClearVehicleRegistrationCollectionView()
		{
			vehicleRegistrationListItems.Clear();
		}

		/// <summary>
		/// Flattens the items of every vehicle result into one list, shows it grouped, and with
		/// quick select opens the graphic straight away for a single licensed item.
		/// </summary>
		private async Task ShowVehicleRegistrationResultsAsync(com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models.VehicleInfoReply vehicleInfoReply)
		{
			ObservableCollection<VRSSelectionItem> itemResults = [];
			var includeStatusInGroupHeader = false;

			// Multiple registrations put a count line in the footer and add status text to each
			// group header so the groups can be told apart.
			if (vehicleInfoReply.MultipleRegistrationsFound)
			{
				UpdateFooter($"{(global::CRS.Fennozo.Resources.Windows.Resource.STATUS_VRS_REQUEST_MULTIPLE_VEHICLES_REGISTERED)} ({vehicleInfoReply.NumberOfRegistrations})");

				includeStatusInGroupHeader = true;
			}

			foreach (var vehicleResult in vehicleInfoReply.VehicleResults)
			{
				foreach (var item in await GetGroupedVRSSelectionItemsAsync(vehicleResult, includeStatusInGroupHeader))
				{
					itemResults.Add(item);
				}
			}

			// Assigning a new collection replaces the old items, and the view is then rebuilt from
			// it on the UI thread.
			vehicleRegistrationListItems = itemResults;

			Application.Current.Dispatcher.Invoke(() => CreateVehicleRegistrationCollectionView());

			// Quick select needs exactly one item, the preference switched on and that item
			// licensed; otherwise the user picks from the list.
			if (itemResults.Count == 1 && Preferences.QuickSelect)
			{
				if (itemResults.All(r => r.IsIncludedInLicense))
				{
					var firstMatch = itemResults.FirstOrDefault();

					var vehicleRegistrationInfo = new VehicleRegistrationInfo(firstMatch.VrsFuelType)
					{
						RegNr = firstMatch.RegNr,
						WeightInKg = firstMatch.WeightInKg
					};
					var crsResult = firstMatch.ItemObject as com.fennozo.BriviDex.Models.VRSReply.CRSResult;
					await Application.Current.Dispatcher.Invoke(async () => await NavigateVehicleGraphicAsync(crsResult, vehicleRegistrationInfo));
				}
			}
		}

		/// <summary>
		/// Sends the line with "Yellow" as its second element, using this page's view model id as
		/// the sender.
		/// </summary>
		private void UpdateFooter(string line)
		{
			var action = new List<string>();
			action.Add(line);
			action.Add("Yellow");

			MessengerInstance.Send(new GenericMessage<List<string>>(PageViewModelID.VINCODE_SELECTION_VIEWMODEL, action));
		}

		/// <summary>
		/// Blank messages are dropped, so a missing reason text shows no dialog; the dialog itself
		/// is opened on the UI thread.
		/// </summary>
		private void ShowWarning(string warningTitle, string warningMessage)
		{
			if (!string.IsNullOrWhiteSpace(warningMessage))
			{
				Application.Current.Dispatcher.Invoke(() =>
					_notificationDialogService.ShowDialog(warningTitle, warningMessage));
			}
		}

		/// <summary>
		/// Builds one group header for a vehicle result and an item for each of its CRS matches, or
		/// a single placeholder item when the result has no matches.
		/// </summary>
		private async Task<ObservableCollection<VRSSelectionItem>> GetGroupedVRSSelectionItemsAsync(VehicleResult vehicleResult, bool includeStatusInGroupHeader)
		{
			string longHeader = string.Empty;
			var groupedStatus = string.Empty;
			var groupedExtendedStatus = string.Empty;
			var itemsList = new ObservableCollection<VRSSelectionItem>();

			// Subscription info must load with result 0, otherwise a CRSException with that code
			// ends the build.
			var CurrentActivation = _activationHelperFunctions.InitialiseActivationObject(
				com.fennozo.CRSSubscription.ActivationInformationStoreType.XML,
				com.fennozo.CRSSubscription.Source.OFFLINE,
				Preferences);
			int result = await CurrentActivation.LoadSubscriptionInfo();
			if (result != 0)
			{
				throw CRSException.Create(result);
			}

			longHeader = vehicleResult.RegistrationDescription;

			if (includeStatusInGroupHeader)
			{
				if (vehicleResult.CRSStatus != null &&
					!string.IsNullOrEmpty(vehicleResult.CRSStatus.StatusCodeDescExt))
				{
					groupedStatus = vehicleResult.CRSStatus.StatusCodeDescExt;
				}

				groupedExtendedStatus = com.fennozo.CRS.Windows.Models.VRS.VRSFunctions.GetExtendedStatusFromResultInfoTable(vehicleResult.ResultInfoTable);
			}

			// The short header is the text before the first comma; for example, "Golf, 1.4 TSI"
			// becomes "Golf", while a comma at position 0 keeps the whole text.
			var vehicleRegistration = new GroupedVRSSelectionItems
			{
				LongHeader = longHeader,
				ShortHeader = longHeader.IndexOf(",") > 0 ? longHeader.Substring(0, longHeader.IndexOf(",")) : longHeader,
				GroupedStatus = groupedStatus,
				GroupedExtendedStatus = groupedExtendedStatus
			};

			// Descriptions are normalized and given region labels before they are copied into the
			// items.
			await CheckDescriptionWithRegions(vehicleResult.CRSResults);

			// Checks whether CRS Matches have been found...
			if (vehicleResult.CRSQuantity > 0)
			{
				// A missing or non-positive weight becomes 0.
				var vehicleWeightInKg = (uint)(vehicleResult.VehicleProperties?.WeightInKg is { } w && w > 0 ? w : 0);

				CurrentActivation.SubscriptionInfo.InLiteEdition();

				// Loop each CRS Match per Vehicle...
				foreach (var crsMatch in vehicleResult.CRSResults)
				{
					var vehicle = await _dataAccessService.GetVehicleByCrsId(crsMatch.RecId, null);

					// Each match looks up its vehicle by CRS id to decide whether it is covered by
					// the license; a vehicle that isn't found counts as not licensed.
					var vehicleItem = new VRSSelectionItem(VrsFuelTypeExtension.FromResultInfo(vehicleResult.ResultInfoTable))
					{
						ItemObject = crsMatch,
						ItemDescription = crsMatch.Description,
						ItemDetails = $"ID: {crsMatch.RecId} | {crsMatch.CRSFileName} | v{crsMatch.CRSFileVersion}",
						RegNr = VinCode,
						WeightInKg = vehicleWeightInKg,
						Group = vehicleRegistration
					};
					vehicleItem.IsIncludedInLicense = vehicle?.IsAuthorizedForRescueSheet == true;

					itemsList.Add(vehicleItem);
				}
			}
			else
			{
				// The placeholder carries the group status text as its object, and OnItemTapped
				// shows a string object as a warning.
				var vehicleItem = new VRSSelectionItem()
				{
					ItemObject = groupedStatus,
					ItemDescription = global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_NO_CRS_MATCH_DUMMY_RESULT,
					Group = vehicleRegistration
				};

				itemsList.Add(vehicleItem);
			}

			return itemsList;
		}

		/// <summary>
		/// Edits each CRS result's description in place: it collapses the "-  -" pattern and labels
		/// vehicles whose database region differs from the configured one.
		/// </summary>
		public async Task CheckDescriptionWithRegions(com.fennozo.BriviDex.Models.VRSReply.Results<com.fennozo.BriviDex.Models.VRSReply.CRSResult> crsResults)
		{
			foreach (com.fennozo.BriviDex.Models.VRSReply.CRSResult result in crsResults)
			{
				result.Description = result.Description.Replace("-  -", "-");
				// Get data/region from the database based on Rec Id
				var dbRegion = (await _dataAccessService.GetVehicleByCrsId(result.RecId))?.VehicleRegion;
				// The label is added only when the region differs and the description doesn't
				// already contain the label word, so a second pass over the same results adds
				// nothing; for example, a USA record on an EU setup gets " (label: USA label)".
				if (dbRegion != this.Preferences.CRS_Region &&
					result.Description.IndexOf(global::CRS.Fennozo.Resources.Windows.Resource.DBREGION) < 0)
				{
					// Vehicles not found in the database have no region and get no label; regions
					// outside the five listed cases get none either.
					if (dbRegion != null)
					{
						switch (dbRegion)
						{
							case DBRegion.DB_REGION_EU:
								result.Description += $" ({(global::CRS.Fennozo.Resources.Windows.Resource.DBREGION)}: {(global::CRS.Fennozo.Resources.Windows.Resource.DBREGION_EU)})";
								break;
							case DBRegion.DB_REGION_USA:
								result.Description += $" ({(global::CRS.Fennozo.Resources.Windows.Resource.DBREGION)}: {(global::CRS.Fennozo.Resources.Windows.Resource.DBREGION_USA)})";
								break;
							case DBRegion.DB_REGION_UK:
								result.Description += $" ({(global::CRS.Fennozo.Resources.Windows.Resource.DBREGION)}: {(global::CRS.Fennozo.Resources.Windows.Resource.DBREGION_UK)})";
								break;
							case DBRegion.DB_REGION_PACIFIC:
								result.Description += $" ({(global::CRS.Fennozo.Resources.Windows.Resource.DBREGION)}: {(global::CRS.Fennozo.Resources.Windows.Resource.DBREGION_PAC)})";
								break;
							case DBRegion.DB_REGION_RSA:
								result.Description += $" ({(global::CRS.Fennozo.Resources.Windows.Resource.DBREGION)}: {(global::CRS.Fennozo.Resources.Windows.Resource.DBREGION_RSA)})";
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// When a Detail Item is selected
		/// </summary>
		/// <param name="tappedItem">Explicit can be Over-Ridden having been passed intrinisically in some methods</param>
		/// <returns></returns>
		private async Task OnItemTapped(VRSSelectionItem tappedItem)
		{
			com.fennozo.BriviDex.Models.VRSReply.CRSResult? crsResult = null;
			VehicleRegistrationInfo? vehicleRegistrationInfo = null;

			// Checks run in order: null item, unlicensed item, no object, status text, then CRS
			// match; only a CRS match navigates.
			if (tappedItem == null)
			{
				return;
			}

			if (tappedItem.IsIncludedInLicense == false)
			{
				string message = global::CRS.Fennozo.Resources.Windows.Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
				ShowWarning(global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_WARNING, message);
				return;
			}

			if (tappedItem.ItemObject == null)
			{
				return;
			}

			if (tappedItem.ItemObject.GetType() == typeof(String))
			{
				var statusMessage = tappedItem.ItemObject as String;
				ShowWarning(global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_WARNING, statusMessage);
				return;
			}

			if (tappedItem.ItemObject.GetType() == typeof(com.fennozo.BriviDex.Models.VRSReply.CRSResult))
			{
				crsResult = tappedItem.ItemObject as com.fennozo.BriviDex.Models.VRSReply.CRSResult;
				vehicleRegistrationInfo = new VehicleRegistrationInfo(tappedItem.VrsFuelType)
				{
					RegNr = tappedItem.RegNr,
					WeightInKg = tappedItem.WeightInKg
				};

				// A parsable file version such as "3.2.1" is stored on the registration info; an
				// unparsable one leaves that field unset.
				if (Version.TryParse(crsResult.CRSFileVersion, out var version))
				{
					vehicleRegistrationInfo.VehicleGraphicUpdVersion = version;
				}

				await NavigateVehicleGraphicAsync(crsResult, vehicleRegistrationInfo);
			}
		}

		/// <summary>
		/// Loads subscription info, then opens the graphic; if the shared vehicle already holds
		/// this record and registration number, it navigates without touching the shared state.
		/// </summary>
		private async Task NavigateVehicleGraphicAsync(com.fennozo.BriviDex.Models.VRSReply.CRSResult crsResult, VehicleRegistrationInfo vehicleRegistrationInfo)
		{
			var result = await _activationHelperFunctions.InitialiseActivationObject(
				com.fennozo.CRSSubscription.ActivationInformationStoreType.XML,
				com.fennozo.CRSSubscription.Source.OFFLINE,
				Preferences
				).LoadSubscriptionInfo();

			if (result != 0)
			{
				throw CRSException.Create(result);
			}

			// Check whether the user acknowledges the Vehicle before moving to the Graphic page
			if (CRSVehicle.Instance != null && crsResult.RecId == CRSVehicle.Instance.ModelRecId && CRSVehicle.Instance.VehicleRegInfo != null && vehicleRegistrationInfo.RegNr == CRSVehicle.Instance.VehicleRegInfo.RegNr)
			{
				_crsMediatorService.Notify("GoToVehicleGraphics", null);
				return;
			}

			// The database is checked again here because quick select reaches this method without
			// going through OnItemTapped.
			var vehicle = await _dataAccessService.GetVehicleByCrsId(crsResult.RecId);

			if (!vehicle.IsAuthorizedForRescueSheet)
			{
				string message = global::CRS.Fennozo.Resources.Windows.Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
				ShowWarning(global::CRS.Fennozo.Resources.Windows.Resource.MESSAGE_VRS_REQUEST_WARNING, message);
				return;
			}
			// The shared vehicle is updated only after the authorization check passes, so a
			// refused vehicle leaves the previous one in place.
			CRSVehicle.Instance.VehicleRegInfo = vehicleRegistrationInfo;
			CRSVehicle.Instance.IsAuthorizedForRescueSheet = vehicle.IsAuthorizedForRescueSheet;
			CRSVehicle.Instance.ModelRecId = vehicle.ModelRecId;


			_crsMediatorService.Notify("GoToVehicleGraphics", null);
		}

		/// <summary>
		/// With no argument, the abbreviation of the configured language's locale is returned in
		/// lower case; Single throws if that locale matches no entry or more than one.
		/// </summary>
		public string GetCompatibleLanguageAbbreviation(string? la = null)
		{
			string languageAbbreviation = string.Empty;

			if (string.IsNullOrWhiteSpace(la))
			{
				languageAbbreviation = com.fennozo.CRSGlobals.Language.LanguageList.Single((com.fennozo.CRSGlobals.Language s) => s.LanguageLocale == Preferences.CRS_Language).LanguageAbbreviation!.ToLower();
			}
			else
			{
				// A supplied abbreviation is returned exactly as given, without lower-casing.
				languageAbbreviation = la;
			}

			return languageAbbreviation;
		}

		/// <summary>
		/// Called when user clicks Back or Clear, preserving the initially selected
		/// <see cref="VinCountry"/> and persisting it when changed in the UI.
		/// </summary>
		public void Dispose()
		{
			// Saves the last-used country only when the selection has been replaced since
			// construction.
			if (_selectedCountry != _originalSelectedCountry)
			{
				// A fresh copy of the preferences is loaded, so only the country field is changed
				// when they are saved back.
				var preferences = _preferenceService.Load();
				preferences.LastUsedVinCodeSelectionCountry = _selectedCountry.Country;
				_preferenceService.Save(preferences);
			}
		}

		private void NavigateToBarCodeScanner()
		{
			_crsMediatorService.Notify("GoToBarCodeScanner", null);
		}

		private void NavigateToVinOcrScanner()
		{
			_crsMediatorService.Notify("GoToVinOcrScanner", null);
		}

		/// <summary>
		/// Numeric codes passed to CRSException.Create to identify where a failure occurred.
		/// </summary>
		private enum Errors : int
		{
			VINCODESELECTIONVIEWMODEL_SUBMITVINCODE_CREATEVINREQUESTINFO_ERROR = 19001,
			VINCODESELECTIONVIEWMODEL_SHOWVEHICLEREGISTRATIONRESULTS_EMPTY_REPLY = 19002,
			VINCODESELECTIONVIEWMODEL_ONITEMTAPPED_DBVEHICLE_IS_NULL = 19003,
			VINCODESELECTIONVIEWMODEL_GRD_CREATEVRDREQUESTINFO_ERROR = 19004,
			VINCODESELECTIONVIEWMODEL_GRD_RETRIEVEVRD_EXCEPTION = 19005,
			VINCODESELECTIONVIEWMODEL_VRS_EXCEPTION1 = 14006,
			VINCODESELECTIONVIEWMODEL_VRS_EXCEPTION2 = 14007,
			VINCODESELECTIONVIEWMODEL_POPUPITEM_SELECTED_EXCEPTION = 14008,
			VINCODESELECTIONVIEWMODEL_ONITEMTAPPED_DATABASE_EXCEPTION = 14011,
			VINCODESELECTIONVIEWMODEL_GETCRSVEHICLEINFO_EXCEPTION = 14012,
			VINCODESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_PREFERENCES_ARGUMENTNULLEXCEPTION_EXCEPTION = 19013,
			VINCODESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_PREFERENCES_INVALIDOPERATIONEXCEPTION_EXCEPTION = 19014,
			VINCODESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_SELECTEDCOUNTRY_ARGUMENTNULLEXCEPTION_EXCEPTION = 19015,
			VINCODESELECTIONVIEWMODEL_SETSELECTEDCOUNTRY_SELECTEDCOUNTRY_INVALIDOPERATIONEXCEPTION_EXCEPTION = 19016,
		}
	}
}
