/*
 * Drives the offline renewal screen for a single-seat license. The user enters an 8-digit license
 * code, which is checked against the current activation. From it an identification code is built,
 * shown in five parts and copyable. The user then picks an edition and an end date, which makes
 * the view model compute the expected complete activation code into `_activationCode`. The user
 * pastes or types the activation code returned for that identification code, and Activate is
 * enabled only when those five parts, joined with dashes, equal the expected code. `RenewAsync`
 * then activates offline, navigates through the mediator, and saves preferences when the edition
 * changed. `LoadingCommand` must run `Initialize` before a license code is set, because validation
 * and renewal read `_currentActivation`, which `Initialize` assigns.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.FailedResultMessage;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.StringService;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSOCRSBusinessEntities;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ZXing;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels
{
    public class OfflineRenewalSingleSeatViewModel : ViewModelBase
    {
        private readonly ILogger _logger;
        private readonly IStringService _stringService;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly ICRSIdentificationCodeService _identificationCodeService;
        private readonly ICRSMediatorService _mediatorService;
        private readonly IClipboardBusinessService _clipboardBusinessService;
        private readonly INotificationDialogService _notificationDialogService;
        /// <summary>
        /// Activation object used only to compute the expected activation code.
        /// `CalculateActivationCodeAsync` replaces it on every run, after passing the previous
        /// instance into `InitialiseActivationObject`.
        /// </summary>
        private CRSActivation _toActivate;

        /// <summary>
        /// Separator used to join the five activation-code parts, and stripped from the
        /// identification code before copying.
        /// </summary>
        private const string _DASH = "-";

        /// <summary>
        /// Edition list bound to the combobox. `Initialize` and `ClearInputfields` rebuild it with
        /// the select-edition placeholder appended after the real products.
        /// </summary>
        private ObservableCollection<Product> _crsEditions = new ObservableCollection<Product>();
        /// <summary>
        /// Expected complete activation code. It is written only by
        /// `CalculateCompleteActivationCode` through an out argument and reset to empty by
        /// `ClearInputfields`. While it is null or empty, no entered code can match it, so Activate
        /// stays disabled.
        /// </summary>
        private string _activationCode;
        public RelayCommand LoadingCommand { get; }
        public RelayCommand ActivateCommand { get; }
        public RelayCommand EditionChangedCommand { get; }
        public RelayCommand EndDateChangedCommand { get; }
        public RelayCommand CopyToClipboardCommand { get; }
        public RelayCommand PasteFromClipboardCommand { get; }
        /// <summary>
        /// Activation being renewed, taken from `_activationHelperFunctions` in `Initialize`. It is
        /// read by license validation, renewal and the renewal-count calculation.
        /// </summary>
        private IActivation _currentActivation;
        private Product _selectedCrsEdition; 
        private System.DateTime _selectedOfflineActivationEndDate;
        private string _identificationCode;
        private bool _isLicenceCodeValid;
        private bool _isActivateButtonEnabled;

        public string ContactHelpdeskText => Resource.ACTIVATION_OFFLINE_CONTACT_HELPDESK ?? "";
        /// <summary>
        /// The office-hours resource is formatted with two empty arguments, so its placeholders
        /// vanish from the displayed text.
        /// </summary>
        public string OfficeHoursText => string.Format(Resource.CONTACT_SOLMEVEL_OFFICE_HOURS, "", "") ?? "";
        public string SupportEmailText => Resource.EMAIL + ": crs.support@vendor.example.";

        private string _licenseCode;
        private string _activationCodePart1;
        private string _activationCodePart2;
        private string _activationCodePart3;
        private string _activationCodePart4;
        private string _activationCodePart5;

        /// <summary>
        /// Display-only parts of the identification code, filled by
        /// `CalculateIdentificationNumber`.
        /// </summary>
        private string _identificatieNumberPart1;
        private string _identificatieNumberPart2;
        private string _identificatieNumberPart3;
        private string _identificatieNumberPart4;
        private string _identificatieNumberPart5;
        /// <summary>
        /// Numeric codes passed to `CRSException.Create`. Each member name records the method and
        /// the kind of failure it wraps, so a reported code points back to the step that threw.
        /// </summary>
        private enum Errors
        {
            SET_SELECTEDCRSEDITION_ARGUMENT_NULL_EXCEPTION = 50301,
            SET_SELECTEDCRSEDITION_INVALID_OPERATION_EXCEPTION = 50302,
            SET_SELECTEDCRSEDITION_GENERAL_EXCEPTION = 50303,
            INITIALIZE_ARGUMENT_NULL_EXCEPTION = 50304,
            INITIALIZE_GENERAL_EXCEPTION = 50305,
            RENEWASYNC_CURRENTACTIVATION_NULL_REFERENCE = 50306,
            RENEWASYNC_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE = 50307,
            ENABLEACTIVATEBUTTON_ARGUMENT_OUT_OF_RANGE_EXCEPTION = 50308,
            ENABLEACTIVATEBUTTON_GENERAL_EXCEPTION = 50309,
            CALCULATEIDENTIFICATIONNUMBER_GENERAL_EXCEPTION = 50310,
            CALCULATEACTIVATIONCODEASYNC_LOADSUBSCRIPTIONINFO_TOACTIVATE_ERROR = 50311,
            CALCULATEACTIVATIONCODEASYNC_LOADSUBSCRIPTIONINFO_CURRENTACTIVATION_ERROR = 50312,
            CALCULATEACTIVATIONCODEASYNC_SELECTEDCRSEDITION_NULL_REFERENCE = 50313,
            CALCULATEACTIVATIONCODEASYNC_CALCULATECOMPLETEACTIVATIONCODE_GENERAL_EXCEPTION = 50314,
        }

        /// <summary>
        /// Every dependency is null-checked at construction. The edition-changed and
        /// end-date-changed commands both run the same recalculation, and the asynchronous work
        /// runs inside async lambdas because `RelayCommand` takes a plain `Action`.
        /// </summary>
        public OfflineRenewalSingleSeatViewModel(ILogger<OfflineRenewalSingleSeatViewModel> logger, IStringService stringService,
            ICRSPreferenceService preferenceService, IActivationHelperFunctions activationHelperFunctions,
            ICRSIdentificationCodeService identificationCodeService, ICRSMediatorService mediatorService, INotificationDialogService notificationDialogService,
            IClipboardBusinessService clipboardBusinessService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _stringService = stringService ?? throw new ArgumentNullException(nameof(stringService));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            _identificationCodeService = identificationCodeService ?? throw new ArgumentNullException(nameof(identificationCodeService));
            _mediatorService = mediatorService ?? throw new ArgumentNullException(nameof(mediatorService));
            _clipboardBusinessService = clipboardBusinessService ?? throw new ArgumentNullException(nameof(clipboardBusinessService));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            LoadingCommand = new RelayCommand(Initialize);
            ActivateCommand = new RelayCommand(async () => await RenewAsync());
            EditionChangedCommand = new RelayCommand(async () => await EditionOrEndDateChangedAsync());
            EndDateChangedCommand = new RelayCommand(async () => await EditionOrEndDateChangedAsync());
            CopyToClipboardCommand = new RelayCommand(CopyIdentificationCodeToClipboard);
            PasteFromClipboardCommand = new RelayCommand(PasteActivationCodeFromClipboard);
        }

        /// <summary>
        /// `Initialize` writes `_currentActivation` directly, so assigning it there raises no
        /// change notification for this property.
        /// </summary>
        public IActivation CurrentActivation
        {
            get => _currentActivation;
            set => Set(ref _currentActivation, value);
        }

        public Product SelectedCrsEdition      
        {
            get { return _selectedCrsEdition; }
            // Setter that also maintains the placeholder: once a real edition replaces the
            // placeholder selection, the placeholder is removed so it cannot be chosen again. A
            // value equal to the current one returns early without notification. Failures are
            // rethrown as `CRSException` with a code matching the exception type. For example,
            // `Single` throws `InvalidOperationException` if more than one placeholder is present;
            // the `Any` check rules out the zero-match case.
            set
            {
                if (value == _selectedCrsEdition)
                {
                    return;
                }

                try
                {
                    // Triggers when unselecting the select (empty value) placeholder, removes the placeholder from the combobox collection
                    if (value != null && value.PRODUCTNAME != Resource.ACTIVATION_SELECT_EDITION && (_selectedCrsEdition == null || _selectedCrsEdition.PRODUCTNAME == Resource.ACTIVATION_SELECT_EDITION)
                        && CRSEditions.Any(e => e.PRODUCTNAME == Resource.ACTIVATION_SELECT_EDITION))
                    {
                        CRSEditions.Remove(CRSEditions.Single(e => e.PRODUCTNAME == Resource.ACTIVATION_SELECT_EDITION));
                    }

                    // The field is assigned only after any placeholder removal, and then the view
                    // is notified.
                    _selectedCrsEdition = value;
                    this.RaisePropertyChanged(nameof(SelectedCrsEdition));
                }
                catch (ArgumentNullException ae)
                {
                    throw CRSException.Create((int)Errors.SET_SELECTEDCRSEDITION_ARGUMENT_NULL_EXCEPTION, ae);
                }
                catch (InvalidOperationException ioe)
                {
                    throw CRSException.Create((int)Errors.SET_SELECTEDCRSEDITION_INVALID_OPERATION_EXCEPTION, ioe);
                }
                catch (Exception ex)
                {
                    throw CRSException.Create((int)Errors.SET_SELECTEDCRSEDITION_GENERAL_EXCEPTION, ex);
                }
            }
        }

        /// <summary>
        /// Defaults to one year from now on first load and on every reset.
        /// `IsEnteredLicenceInformationCorrect` requires it to be no earlier than the current time.
        /// </summary>
        public System.DateTime SelectedOfflineActivationEndDate
        {
            get => _selectedOfflineActivationEndDate;
            set => Set(ref _selectedOfflineActivationEndDate, value);
        }

        public ObservableCollection<Product> CRSEditions
        {
            get => _crsEditions;
            set => Set(ref _crsEditions, value);
        }

        public string IdentificationCode
        {
            get => _identificationCode;
            set => Set(ref _identificationCode, value);
        }

        /// <summary>
        /// True only after an 8-character code has passed `ValidLicenseCode` on the current
        /// activation.
        /// </summary>
        public bool IsLicenceCodeValid
        {
            get => _isLicenceCodeValid;
            set => Set(ref _isLicenceCodeValid, value);
        }

        public bool IsActivateButtonEnabled
        {
            get => _isActivateButtonEnabled;
            set => Set(ref _isActivateButtonEnabled, value);
        }

        public string LicenseCode
        {
            get { return _licenseCode; }
            // A non-numeric value is rejected and the previous license code is kept, but the
            // length and validity checks below still run on that kept value. Any length other than
            // 8 marks the code invalid and clears all other inputs. For example, "1234567" (7
            // characters) resets edition, end date and activation parts. Exceptions, including a
            // null `_currentActivation` or a failure computing the identification code, are logged
            // and shown as a warning dialog rather than rethrown.
            set
            {
                try
                {
                    if (_stringService.IsTextNumericNoError(value))
                    {
                        _licenseCode = value;
                        this.RaisePropertyChanged(nameof(LicenseCode));
                    }

                    if (_licenseCode != null && _licenseCode.Length == 8)
                    {
                        // A valid code produces the identification code the user must pass on to
                        // obtain an activation code.
                        if (_currentActivation.ValidLicenseCode(_licenseCode))
                        {
                            IsLicenceCodeValid = true;
                            //Render identification number on screen
                            CalculateIdentificationNumber();
                        }
                        else
                        {
                            IsLicenceCodeValid = false;
                            // An invalid code wipes the edition, end date and activation code so
                            // that no stale expected code can match.
                            ClearInputfields();
                        }

                    }
                    else
                    {
                        IsLicenceCodeValid = false;
                        ClearInputfields();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.Message, ex);
                    _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING, Resource.LICENCE_ERROR_ON_VALIDATION, true, false, true, false);
                }

            }
        }
        public string ActivationCodePart1
        {
            get { return _activationCodePart1; }
            // Also acts as the paste target for a whole activation code. Text containing '-' is
            // split on dashes; other text is handed to `_stringService.Split` with 5. When exactly
            // five pieces result, part 1 is set directly and parts 2 to 5 go through their
            // setters, which run their own numeric checks and button updates. Example:
            // "11111-22222-33333-44444-55555" fills all five fields. Otherwise the whole value
            // becomes part 1 if numeric, or empty if not. A null value throws inside the try, and
            // the warning dialog is queued through the dispatcher.
            set
            {
                try
                {
                    var parts = value.Contains('-') ? value.Split('-') : _stringService.Split(value, 5).ToArray();
                    if (parts.Length == 5)
                    {
                        // Part 1 uses the field directly to avoid re-entering this splitting
                        // setter.
                        _activationCodePart1 = _stringService.IsTextNumericNoError(parts[0]) ? parts[0] : string.Empty;
                        ActivationCodePart2 = _stringService.IsTextNumericNoError(parts[1]) ? parts[1] : string.Empty;
                        ActivationCodePart3 = _stringService.IsTextNumericNoError(parts[2]) ? parts[2] : string.Empty;
                        ActivationCodePart4 = _stringService.IsTextNumericNoError(parts[3]) ? parts[3] : string.Empty;
                        ActivationCodePart5 = _stringService.IsTextNumericNoError(parts[4]) ? parts[4] : string.Empty;
                    }
                    else
                    {
                        _activationCodePart1 = _stringService.IsTextNumericNoError(value) ? value : string.Empty;
                    }
                    this.RaisePropertyChanged(nameof(ActivationCodePart1));
                    // Runs after notification so the button reflects the value now shown.
                    CheckEnteredCodeAndSetActivateButton();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.Message, ex);
                    Application.Current.Dispatcher.BeginInvoke(() => _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING, Resource.LICENCE_ERROR_ACTIVATION_CODE, true, false, true, false), null);
                }
            }
        }

        public string ActivationCodePart2
        {
            get { return _activationCodePart2; }
            // Non-numeric input is ignored entirely: the field keeps its old value and no
            // notification or button check happens. The same rule applies to parts 3 and 4.
            set
            {
                try
                {
                    if (_stringService.IsTextNumericNoError(value))
                    {
                        _activationCodePart2 = value;
                        this.RaisePropertyChanged(nameof(ActivationCodePart2));
                        CheckEnteredCodeAndSetActivateButton();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.Message, ex);
                    Application.Current.Dispatcher.BeginInvoke(() => _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING, Resource.LICENCE_ERROR_ACTIVATION_CODE, true, false, true, false), null);
                }

            }
        }

        public string ActivationCodePart3
        {
            get { return _activationCodePart3; }
            set
            {
                try
                {
                    if (_stringService.IsTextNumericNoError(value))
                    {
                        _activationCodePart3 = value;
                        this.RaisePropertyChanged(nameof(ActivationCodePart3));
                        CheckEnteredCodeAndSetActivateButton();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.Message, ex);
                    Application.Current.Dispatcher.BeginInvoke(() => _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING, Resource.LICENCE_ERROR_ACTIVATION_CODE, true, false, true, false), null);
                }

            }
        }

        public string ActivationCodePart4
        {
            get { return _activationCodePart4; }
            set
            {
                try
                {
                    if (_stringService.IsTextNumericNoError(value))
                    {
                        _activationCodePart4 = value;
                        this.RaisePropertyChanged(nameof(ActivationCodePart4));
                        CheckEnteredCodeAndSetActivateButton();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.Message, ex);
                    Application.Current.Dispatcher.BeginInvoke(() => _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING, Resource.LICENCE_ERROR_ACTIVATION_CODE, true, false, true, false), null);
                }

            }
        }

        public string ActivationCodePart5
        {
            get { return _activationCodePart5; }
            // The last part is cut to at most five characters and upper-cased, e.g. "1234567"
            // becomes "12345". `Set` already notifies when the value changes. The extra
            // `RaisePropertyChanged` after the button check makes the view re-read the property
            // even when the truncated value equals the old one.
            set
            {
                try
                {
                    if (_stringService.IsTextNumericNoError(value))
                    {
                        if (value.Length > 5)
                        {
                            Set(ref _activationCodePart5, value.Substring(0, 5).ToUpper());
                        }
                        else
                        {
                            Set(ref _activationCodePart5, value.ToUpper());
                        }

                        CheckEnteredCodeAndSetActivateButton();
                        this.RaisePropertyChanged(nameof(ActivationCodePart5));
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.Message, ex);
                    Application.Current.Dispatcher.BeginInvoke(() => _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING, Resource.LICENCE_ERROR_ACTIVATION_CODE, true, false, true, false), null);
                }

            }
        }

        /// <summary>
        /// Plain change-notifying display field; it is only written by
        /// `CalculateIdentificationNumber`.
        /// </summary>
        public string IdentificationNumberPart1
        {
            get { return _identificatieNumberPart1; }
            set
            {
                if (value != _identificatieNumberPart1)
                {
                    _identificatieNumberPart1 = value;
                    this.RaisePropertyChanged(nameof(IdentificationNumberPart1));
                }
            }
        }

        public string IdentificationNumberPart2
        {
            get { return _identificatieNumberPart2; }
            set
            {
                if (value != _identificatieNumberPart2)
                {
                    _identificatieNumberPart2 = value;
                    this.RaisePropertyChanged(nameof(IdentificationNumberPart2));
                }
            }
        }

        public string IdentificationNumberPart3
        {
            get { return _identificatieNumberPart3; }
            set
            {
                if (value != _identificatieNumberPart3)
                {
                    _identificatieNumberPart3 = value;
                    this.RaisePropertyChanged(nameof(IdentificationNumberPart3));
                }
            }
        }

        public string IdentificationNumberPart4
        {
            get { return _identificatieNumberPart4; }
            set
            {
                if (value != _identificatieNumberPart4)
                {
                    _identificatieNumberPart4 = value;
                    this.RaisePropertyChanged(nameof(IdentificationNumberPart4));
                }
            }
        }

        public string IdentificationNumberPart5
        {
            get { return _identificatieNumberPart5; }
            set
            {
                if (value != _identificatieNumberPart5)
                {
                    _identificatieNumberPart5 = value;
                    this.RaisePropertyChanged(nameof(IdentificationNumberPart5));
                }
            }
        }


        /// <summary>
        /// Runs on `LoadingCommand`. The end date is defaulted only while it still holds
        /// `DateTime.MinValue`, so a later load keeps the user's date. The edition list is rebuilt
        /// only while no edition is selected, so a selection made earlier survives reloads.
        /// `_currentActivation` is refreshed on every load.
        /// </summary>
        private void Initialize()
        {
            if (SelectedOfflineActivationEndDate == DateTime.MinValue)
            {
                SelectedOfflineActivationEndDate = DateTime.Now.AddYears(1);
            }

            try
            {
                var selectPlaceHolder = new Product { PRODUCTNAME = Resource.ACTIVATION_SELECT_EDITION };

                if (SelectedCrsEdition == null)
                {
                    // The collection initializer adds the placeholder after the copied product
                    // list, so it ends up last.
                    CRSEditions = new ObservableCollection<Product>(selectPlaceHolder.GetProductList())
                    {
                        selectPlaceHolder
                    };

                    // The backing field is replaced with a blank `Product` before the setter runs.
                    // With the placeholder as the value, the setter then skips removal, stores the
                    // placeholder and raises notification.
                    _selectedCrsEdition = new Product();
                    SelectedCrsEdition = CRSEditions.Where(e => e.PRODUCTNAME == Resource.ACTIVATION_SELECT_EDITION).FirstOrDefault();
                }

                _currentActivation = _activationHelperFunctions.Activation;
            }
            catch (ArgumentNullException ae)
            {
                throw CRSException.Create((int)Errors.INITIALIZE_ARGUMENT_NULL_EXCEPTION, ae);
            }
            catch (Exception ex)
            {
                throw CRSException.Create((int)Errors.INITIALIZE_GENERAL_EXCEPTION, ex);
            }
        }

        private async Task RenewAsync()
        {
            if (_currentActivation == null)
            {
                var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_currentActivation));
                throw CRSException.Create((int)Errors.RENEWASYNC_CURRENTACTIVATION_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
            }
            if (_currentActivation.SubscriptionInfo == null)
            {
                var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(Source));
                throw CRSException.Create((int)Errors.RENEWASYNC_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
            }
            // The identification code is recomputed from the license code rather than read from
            // `IdentificationCode`. The complete code is the five parts joined with dashes, e.g.
            // "11111-22222-33333-44444-55555".
            var actInfo = new ActivationInformation
            {
                LicenseCode = LicenseCode,
                Product = SelectedCrsEdition.PRODUCTID,
                EndDate = SelectedOfflineActivationEndDate,
                IDCode = _identificationCodeService.CreateIdCode(LicenseCode, FPType.UNKNOWN),
                CompleteActivationCode = $"{ActivationCodePart1}{_DASH}{ActivationCodePart2}{_DASH}{ActivationCodePart3}{_DASH}{ActivationCodePart4}{_DASH}{ActivationCodePart5}",
                BuildType = CRSBuildType.Standard
            };

            // The source must be set to offline before `LoadSubscriptionInfo`, which returns 0 on
            // success and a nonzero error code otherwise.
            _currentActivation.Source = Source.OFFLINE;
            var error = await _currentActivation.LoadSubscriptionInfo();

            if (error == 0)
            {
                // The product is captured before activation so it can be compared with the product
                // after activation.
                var currentProduct = CurrentActivation.SubscriptionInfo.Product;

                await _activationHelperFunctions.ActivateOfflineSingleSeatLicenseAsync(_currentActivation, actInfo);

                // Navigation to the success page is requested before preferences are saved.
                _mediatorService.Notify("GoToRenewalSuccessful", null);

                // When renewal switched editions, new preferences are created for the new edition
                // and saved.
                if (IsEditionChanged(currentProduct,
                            CurrentActivation.SubscriptionInfo.Product))
                {
                    var preferences = _preferenceService.CreatePrefences(new CreatePreferenceInfo
                    {
                        Edition = CurrentActivation.SubscriptionInfo.Product
                    });

                    _preferenceService.Save(preferences);
                }

            }
            else
            {
                // The error code and support contact info are formatted into the failure page
                // message, and the error is also logged.
                var errorMessage = string.Format(Resource.ACTIVATION_OFFLINE_ERROR_MESSAGE, error, Environment.NewLine, ContactInfoModel.SupportContactInfo);
                _logger.LogError("Offline Single Seat renew had error {0}", error);
                _mediatorService.Notify("GoToRenewalFailure", new FailedResultMessage
                {
                    Header = Resource.ACTIVATION_RESULT_HEADER_RENEW_FAILED,
                    Message = errorMessage
                });
            }
        }

        /// <summary>
        /// Shared by the edition and end-date commands. The expected code is recalculated only for
        /// an 8-character license code, and the button is then re-evaluated against it. An
        /// exception from the recalculation skips the button update.
        /// </summary>
        private async Task EditionOrEndDateChangedAsync()
        {
            if (LicenseCode != null && LicenseCode.Length == 8)
            {
                await CalculateActivationCodeAsync();
            }

            EnableActivateButton();
        }

        private bool IsEditionChanged(CRSProduct currentEdition, CRSProduct renewEdition)
        {
            // Returns true when the two products differ under `CRSProduct`'s `==`.
            return !(currentEdition == renewEdition);
        }

        /// <summary>
        /// Joins the five parts with dashes and enables Activate only if the result matches the
        /// expected code and the other inputs pass. Any empty or whitespace part disables the
        /// button at once. Unlike `CheckEnteredCodeAndSetActivateButton`, this method does not
        /// check part lengths, because it is also reached from the edition and end-date commands.
        /// </summary>
        private void EnableActivateButton()
        {
            StringBuilder tempString = new StringBuilder();
            if(!string.IsNullOrWhiteSpace(ActivationCodePart1) &&
               !string.IsNullOrWhiteSpace(ActivationCodePart2) &&
               !string.IsNullOrWhiteSpace(ActivationCodePart3) &&
               !string.IsNullOrWhiteSpace(ActivationCodePart4) &&
               !string.IsNullOrWhiteSpace(ActivationCodePart5)
               )
            {
                try
                {
                    
                    tempString.Append(ActivationCodePart1);
                    tempString.Append(_DASH);
                    tempString.Append(ActivationCodePart2);
                    tempString.Append(_DASH);
                    tempString.Append(ActivationCodePart3);
                    tempString.Append(_DASH);
                    tempString.Append(ActivationCodePart4);
                    tempString.Append(_DASH);
                    tempString.Append(ActivationCodePart5);

                    IsActivateButtonEnabled = IsEnteredLicenceInformationCorrect(tempString.ToString());
                }
                catch (ArgumentOutOfRangeException ae)
                {
                    throw CRSException.Create((int)Errors.ENABLEACTIVATEBUTTON_ARGUMENT_OUT_OF_RANGE_EXCEPTION, ae);
                }
                catch (Exception ex)
                {
                    throw CRSException.Create((int)Errors.ENABLEACTIVATEBUTTON_GENERAL_EXCEPTION, ex);
                }
            }
            else
            {
                IsActivateButtonEnabled = false;
            }
        }

        /// <summary>
        /// Entry point used by the part setters. All five parts must be non-empty and exactly five
        /// characters before the full comparison runs. For example, part 3 = "1234" leaves Activate
        /// disabled.
        /// </summary>
        private void CheckEnteredCodeAndSetActivateButton()
        {
            if (!string.IsNullOrEmpty(_activationCodePart1) &&
                !string.IsNullOrEmpty(_activationCodePart2) &&
                !string.IsNullOrEmpty(_activationCodePart3) &&
                !string.IsNullOrEmpty(_activationCodePart4) &&
                !string.IsNullOrEmpty(_activationCodePart5))
            {
                if (_activationCodePart5.Length == 5 && _activationCodePart1.Length == 5 &&  _activationCodePart2.Length == 5 &&  _activationCodePart3.Length == 5 && _activationCodePart4.Length == 5)
                {
                    EnableActivateButton();
                }
                else
                {
                    IsActivateButtonEnabled = false;
                }
            }
            else
            {
                IsActivateButtonEnabled = false;
            }
        }

        /// <summary>
        /// All four conditions must hold. Only a null edition fails the edition check, so the
        /// placeholder `Product` passes it. The end date is compared with the current time
        /// including time of day, so midnight of today is already earlier than `Now`. The entered
        /// code must equal `_activationCode` exactly, case included.
        /// </summary>
        private bool IsEnteredLicenceInformationCorrect(string providedActivationCode)
        {
            bool validCRSEdition = SelectedCrsEdition != null;
            bool validEndDate = SelectedOfflineActivationEndDate >= DateTime.Now;
            bool isNullActivationCode = string.IsNullOrWhiteSpace(providedActivationCode);
            bool validActivationCode = providedActivationCode == _activationCode;

            return validCRSEdition && validEndDate && validActivationCode && !isNullActivationCode;
        }

        /// <summary>
        /// Builds the identification code from the license code with `FPType.UNKNOWN`. The five
        /// display parts are updated only when the code splits on '-' into exactly five pieces. The
        /// whole code is always stored for copying, and any failure is wrapped as a `CRSException`.
        /// </summary>
        private void CalculateIdentificationNumber()
        {
            try
            {
                var identificationCode = _identificationCodeService.CreateIdCode(LicenseCode, FPType.UNKNOWN);

                var parts = identificationCode.Split('-');
                if (parts.Length == 5)
                {
                    IdentificationNumberPart1 = parts[0];
                    IdentificationNumberPart2 = parts[1];
                    IdentificationNumberPart3 = parts[2];
                    IdentificationNumberPart4 = parts[3];
                    IdentificationNumberPart5 = parts[4];
                }
                IdentificationCode = identificationCode;
            }
            catch (Exception ex)
            {
                throw CRSException.Create((int)Errors.CALCULATEIDENTIFICATIONNUMBER_GENERAL_EXCEPTION, ex);
            }
        }

        /// <summary>
        /// Computes the code the user must enter, storing it in `_activationCode`. It builds a
        /// fresh `CRSActivation` from an XML-stored offline activation, copying the gateway only
        /// when one exists. It loads subscription info for both that object and the current
        /// activation; any nonzero error throws.
        /// </summary>
        private async Task CalculateActivationCodeAsync()
        {
            var prefs = _preferenceService.Load();
            var activation = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.OFFLINE, prefs, _toActivate);

            _toActivate = new CRSActivation
            {
                StoreSettings = activation.StoreSettings,
                Source = activation.Source
            };

            if (activation.CRSActivationGateway != null)
            {
                _toActivate.CRSActivationGateway = activation.CRSActivationGateway;
            }

            var error = await _toActivate.LoadSubscriptionInfo();

            if (error != 0)
            {
                var message = $"Loading subscriptioninfo of {nameof(_toActivate)} failed in {nameof(OfflineRenewalSingleSeatViewModel)}, errorcode={error}";
                throw CRSException.Create((int)Errors.CALCULATEACTIVATIONCODEASYNC_LOADSUBSCRIPTIONINFO_TOACTIVATE_ERROR, new Exception(message));
            }

            error = await _currentActivation.LoadSubscriptionInfo();

            if (error != 0)
            {
                var message = $"Loading subscriptioninfo of {nameof(_currentActivation)} failed in {nameof(OfflineRenewalSingleSeatViewModel)}, errorcode={error}";
                throw CRSException.Create((int)Errors.CALCULATEACTIVATIONCODEASYNC_LOADSUBSCRIPTIONINFO_CURRENTACTIVATION_ERROR, new Exception(message));
            }

            var buildType = CRSBuildType.Standard;
            // A null edition throws before activation information is generated; the placeholder
            // edition passes this check.
            if (SelectedCrsEdition == null)
            {
                var exceptionMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(SelectedCrsEdition));
                throw CRSException.Create((int)Errors.CALCULATEACTIVATIONCODEASYNC_SELECTEDCRSEDITION_NULL_REFERENCE, new NullReferenceException(exceptionMessage));
            }
            var actInfo = await _activationHelperFunctions.GenerateActivationInformationAsync(LicenseCode, SelectedCrsEdition.PRODUCTID, SelectedOfflineActivationEndDate, buildType, "");
            

            // The expected code is computed only when both subscription infos exist. Otherwise
            // `_activationCode` keeps its previous value.
            if (_toActivate.SubscriptionInfo != null && _currentActivation.SubscriptionInfo != null)
            {
                _toActivate.SubscriptionInfo.LicenseCode = LicenseCode;
                // The renewal count is one more than the current one, e.g. a current count of 2
                // gives 3.
                actInfo.RenewalCount = _currentActivation.SubscriptionInfo.RenewalCount + 1;

                try
                {
                    if (!string.IsNullOrWhiteSpace(actInfo.LicenseCode))
                    {
                        // `error` is reassigned only here. If the generated license code is blank,
                        // it still holds 0 from the earlier load and nothing is thrown.
                        error = _toActivate.CalculateCompleteActivationCode(out _activationCode, actInfo);
                    }
                }
                catch (CRSException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw CRSException.Create((int)Errors.CALCULATEACTIVATIONCODEASYNC_CALCULATECOMPLETEACTIVATIONCODE_GENERAL_EXCEPTION, ex);
                }

                if (error != 0)
                {
                    var message = $"Calculate activation code failed in {nameof(OfflineRenewalSingleSeatViewModel)}, errorcode={error}";
                    // A nonzero result from the calculation is used itself as the `CRSException`
                    // code.
                    throw CRSException.Create(error, new Exception(message));
                }
            }
        }

        /// <summary>
        /// Resets everything that depends on the license code. It rebuilds the edition list with
        /// the placeholder selected and sets the end date to one year ahead. It routes empty
        /// strings through the activation-part setters, so their button checks run, and empties the
        /// expected code so nothing can match until it is recalculated.
        /// </summary>
        private void ClearInputfields()
        {
            var placeHolder = new Product
            {
                PRODUCTNAME = Resource.ACTIVATION_SELECT_EDITION
            };

            CRSEditions = new ObservableCollection<Product>(placeHolder.GetProductList())
            {
                placeHolder
            };

            // The same blank-`Product` step as in `Initialize`, so selecting the placeholder
            // stores it and notifies the view.
            _selectedCrsEdition = new Product();
            SelectedCrsEdition = CRSEditions.Where(e => e.PRODUCTNAME == Resource.ACTIVATION_SELECT_EDITION).FirstOrDefault();
            SelectedOfflineActivationEndDate = DateTime.Now.AddYears(1);

            ActivationCodePart1 = string.Empty;
            ActivationCodePart2 = string.Empty;
            ActivationCodePart3 = string.Empty;
            ActivationCodePart4 = string.Empty;
            ActivationCodePart5 = string.Empty;
            _activationCode = string.Empty;
        }

        /// <summary>
        /// Copies the identification code with its dashes removed, so five dash-separated groups
        /// become one continuous run of characters.
        /// </summary>
        private void CopyIdentificationCodeToClipboard()
        {
            _clipboardBusinessService.Copy(IdentificationCode.Replace(_DASH, string.Empty));
        }

        private void PasteActivationCodeFromClipboard()
        {
            // Clipboard text is routed through part 1, whose setter splits it across all five
            // activation-code fields.
            var code = _clipboardBusinessService.Paste();
            ActivationCodePart1 = code;
        }
    }
}
