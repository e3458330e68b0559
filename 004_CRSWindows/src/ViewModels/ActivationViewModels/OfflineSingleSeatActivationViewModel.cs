/*
 * Drives the offline single-seat activation screen. The user types an eight-digit numeric license
 * code, and the view model derives from it an identification code for the user to copy. The user
 * then picks an edition and end date and enters a five-part activation code, which must equal one
 * computed locally. The LicenseCode setter validates the code against the current IActivation and
 * either fills the five identification parts or resets every input through ClearInputfields. The
 * edition and end-date commands recompute the expected code into _activationCode, and every
 * activation-code part setter rechecks the entered parts against it to toggle
 * IsActivateButtonEnabled. LoadingCommand has to run Initialize first, because it sets the
 * _currentActivation that the license and activation paths dereference.
 */
using CRS.Fennozo.Resources.Windows;

using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.StringService;

using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants.Enums;

using com.fennozo.CRSSubscription;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels;

/// <summary>
/// View model for the CRS Offline (Single Seat) Activation Process.
/// </summary>
public class OfflineSingleSeatActivationViewModel : ViewModelBase
{
    #region Private Members
    private readonly ILogger _logger;
    private readonly IStringService _stringService;
    private readonly ICRSPreferenceService _preferenceService;
    private readonly IActivationHelperFunctions _activationHelperFunctions;
    private readonly ICRSIdentificationCodeService _identificationCodeService;
    private readonly ICRSMediatorService _mediatorService;
    private readonly IClipboardBusinessService _clipboardBusinessService;
    private readonly INotificationDialogService _notificationDialogService;
    /// <summary>
    /// Rebuilt on every CalculateActivationCodeAsync call; the previous instance is passed into
    /// InitialiseActivationObject before being replaced, so each calculation starts from the last
    /// one.
    /// </summary>
    private CRSActivation _toActivate;
    /// <summary>
    /// Separator between the five code groups, used both to split dashed codes and to rebuild the
    /// entered code for comparison.
    /// </summary>
    private const string _DASH = "-";
    /// <summary>
    /// Expected activation code in dashed form, written by CalculateCompleteActivationCode through
    /// an out parameter. Entered parts are compared to it by plain string equality, so while it is
    /// null or empty no entered code can match.
    /// </summary>
    private string _activationCode;
    /// <summary>
    /// Assigned by Initialize from the helper's Activation; the LicenseCode setter and
    /// CalculateActivationCodeAsync dereference it directly.
    /// </summary>
    private IActivation _currentActivation;
    private Product? _selectedCrsEdition = null;
    /// <summary>
    /// DateTime.MinValue marks a date not yet chosen; Initialize replaces only that value.
    /// </summary>
    private DateTime _selectedOfflineActivationEndDate = DateTime.MinValue;
    private string? _identificationCode = null;
    private bool _isLicenceCodeValid;
    private bool _isActivateButtonEnabled;
    private string? _licenseCode = null;
    private string? _activationCodePart1 = null;
    private string? _activationCodePart2 = null;
    private string? _activationCodePart3 = null;
    private string? _activationCodePart4 = null;
    private string? _activationCodePart5 = null;
    private string? _identificatieNumberPart1 = null;
    private string? _identificatieNumberPart2 = null;
    private string? _identificatieNumberPart3 = null;
    private string? _identificatieNumberPart4 = null;
    private string? _identificatieNumberPart5 = null;
    private ObservableCollection<Product> _crsEditions = [];
    #endregion

    #region Constructor
    /// <summary>
    /// Default Constructor of the Offline Single Seat Activation View Model.
    /// </summary>
    /// <param name="logger">Service that is used to log Exceptions.</param>
    /// <remarks>Initializes all Commands.</remarks>
    public OfflineSingleSeatActivationViewModel(
        ILogger<OfflineSingleSeatActivationViewModel> logger,
        IStringService stringService,
        ICRSPreferenceService preferenceService,
        IActivationHelperFunctions activationHelperFunctions,
        ICRSIdentificationCodeService identificationCodeService,
        INotificationDialogService notificationDialogService,
        ICRSMediatorService mediatorService,
        IClipboardBusinessService clipboardBusinessService)
    {
        // Every dependency is required; a null argument throws here rather than later inside a
        // command or binding.
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _stringService = stringService ?? throw new ArgumentNullException(nameof(stringService));
        _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
        _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
        _identificationCodeService = identificationCodeService ?? throw new ArgumentNullException(nameof(identificationCodeService));
        _mediatorService = mediatorService ?? throw new ArgumentNullException(nameof(mediatorService));
        _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
        _clipboardBusinessService = clipboardBusinessService ?? throw new ArgumentNullException(nameof(clipboardBusinessService));

        // Loads the Offline Single Seat Activation view.
        LoadingCommand = new RelayCommand(Initialize);
        // Loads the Offline Single Seat Activation view.
        LoadingCommand = new RelayCommand(Initialize);
        // Activates the CRS for Offline single seat license.
        ActivateCommand = new RelayCommand(async () => await ActivationAsync());

        // Updates the ActivationInformation object whenever the Edition changes
        EditionChangedCommand = new RelayCommand(async () => await EditionOrEndDateChangedAsync());

        // Updates the ActivationInformation object whenever the EndDate changes
        EndDateChangedCommand = new RelayCommand(async () => await EditionOrEndDateChangedAsync());
        // Both clipboard commands are synchronous; paste routes through ActivationCodePart1 so a
        // full dashed code is spread over all five parts.
        CopyToClipboardCommand = new RelayCommand(CopyIdentificationCodeToClipboard);
        PasteFromClipboardCommand = new RelayCommand(PasteActivationCodeFromClipboard);
    }
    #endregion

    #region Properties
    public string ContactHelpdeskText => Resource.ACTIVATION_OFFLINE_CONTACT_HELPDESK ?? "";

    /// <summary>
    /// The office-hours resource is formatted with two empty arguments, so any placeholders in it
    /// render blank.
    /// </summary>
    public string OfficeHoursText => string.Format(
        Resource.CONTACT_SOLMEVEL_OFFICE_HOURS,
        "",
        ""
    ) ?? "";

    public string SupportEmailText => Resource.EMAIL + ": support@helpdesk.example.";

    /// <summary>
    /// Initialize writes the backing field directly, so that assignment raises no PropertyChanged
    /// for this property.
    /// </summary>
    public IActivation CurrentActivation
    {
        get => _currentActivation;
        set => Set(ref _currentActivation, value);
    }

    public Product? SelectedCrsEdition
    {
        get { return _selectedCrsEdition; }
        set
        {
            // Assigning the current value again does nothing and raises no notification.
            if (value == _selectedCrsEdition)
            {
                return;
            }
            try
            {
                // The first time a real edition replaces a null or placeholder selection, the
                // placeholder entry is removed so it cannot be picked again. Example: list [A, B,
                // placeholder] with the placeholder selected, value A, leaves the list as [A, B].
                if (
                    value != null &&
                    value.PRODUCTNAME != Resource.ACTIVATION_SELECT_EDITION)
                {
                    if (
                        _selectedCrsEdition == null ||
                        _selectedCrsEdition.PRODUCTNAME == Resource.ACTIVATION_SELECT_EDITION)
                    {
                        if (CRSEditions.Any(e => e.PRODUCTNAME == Resource.ACTIVATION_SELECT_EDITION))
                        {
                            // Any guarantees at least one match, but Single throws
                            // InvalidOperationException when there is more than one; that lands in
                            // the matching catch below.
                            CRSEditions.Remove(CRSEditions.Single(e => e.PRODUCTNAME == Resource.ACTIVATION_SELECT_EDITION));
                        }
                    }
                }
                // Reached for null and for the placeholder too; only the list cleanup above is
                // conditional.
                _selectedCrsEdition = value;
                RaisePropertyChanged(nameof(SelectedCrsEdition));
            }
            catch (ArgumentNullException exc)
            {
                // Each exception type is wrapped in a CRSException with its own Errors code, so
                // callers only ever see CRSException from this setter.
                throw CRSException.Create((int)Errors.SET_SELECTEDCRSEDITION_ARGUMENT_NULL_EXCEPTION, exc);
            }
            catch (InvalidOperationException exc)
            {
                throw CRSException.Create((int)Errors.SET_SELECTEDCRSEDITION_INVALID_OPERATION_EXCEPTION, exc);
            }
            catch (Exception exc)
            {
                throw CRSException.Create((int)Errors.SET_SELECTEDCRSEDITION_GENERAL_EXCEPTION, exc);
            }
        }
    }

    public DateTime SelectedOfflineActivationEndDate
    {
        get => _selectedOfflineActivationEndDate;
        set => Set(ref _selectedOfflineActivationEndDate, value);
    }

    public ObservableCollection<Product> CRSEditions
    {
        get => _crsEditions;
        set => Set(ref _crsEditions, value);
    }

    /// <summary>
    /// Fully calculated Identification Code.
    /// </summary>
    public string? IdentificationCode
    {
        get => _identificationCode;
        set => Set(ref _identificationCode, value);
    }

    /// <summary>
    /// True only after an eight-character license code passes ValidLicenseCode; every other outcome
    /// of the LicenseCode setter sets it false.
    /// </summary>
    public bool IsLicenceCodeValid
    {
        get => _isLicenceCodeValid;
        set => Set(ref _isLicenceCodeValid, value);
    }

    public bool IsActivateButtonEnabled
    {
        get { return _isActivateButtonEnabled; }
        set
        {
            Set(ref _isActivateButtonEnabled, value);
        }
    }

    public string? LicenseCode
    {
        get => _licenseCode;
        set
        {
            try
            {
                // Non-numeric input is not stored: the field keeps its previous value, and the
                // length check below still runs against that previous value.
                if (_stringService.IsTextNumericNoError(value) == true)
                {
                    _licenseCode = value;
                    RaisePropertyChanged(nameof(LicenseCode));
                }

                // Only an eight-character code is validated. Any other length, for example while
                // the seventh digit is being typed, marks the code invalid and resets edition, end
                // date and activation parts.
                if (_licenseCode?.Length == 8)
                {
                    // A null _currentActivation throws here, which the catch below turns into a
                    // validation warning.
                    if (_currentActivation.ValidLicenseCode(_licenseCode) == true)
                    {
                        IsLicenceCodeValid = true;
                        // A valid code at once derives the identification code the user has to
                        // copy.
                        CalculateIdentificationNumber();
                    }
                    else
                    {
                        IsLicenceCodeValid = false;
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
                // Failures are logged and shown as a warning dialog instead of propagating out of
                // the binding.
                _logger.LogError(ex.Message, ex);
                _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING, Resource.LICENCE_ERROR_ON_VALIDATION,
                    showAsWarning: true);
            }
        }
    }

    /// <summary>
    /// First Part of locally calculated Activation Code.
    /// </summary>
    public string? ActivationCodePart1
    {
        get => _activationCodePart1;
        set
        {
            try
            {
                string[] activationCodeElements;
                // A null value makes Contains throw, which the catch below turns into a warning
                // dialog.
                if (value!.Contains(_DASH))
                {
                    // Dashed input, such as a pasted full code, is split on the dash; anything
                    // else is handed to the string service's split with a size of 5.
                    activationCodeElements = value.Split(_DASH);
                }
                else
                {
                    activationCodeElements = [.. _stringService.Split(value, 5)];
                }

                // With exactly five elements, each element is checked on its own and a non-numeric
                // one becomes empty. Part 1 goes straight into its field, while parts 2 to 5 go
                // through their own setters, so their validation, notifications and button check
                // apply.
                if (activationCodeElements.Length == 5)
                {
                    _activationCodePart1 = _stringService.IsTextNumericNoError(activationCodeElements[0]) == true
                        ? activationCodeElements[0] : string.Empty;
                    ActivationCodePart2 = _stringService.IsTextNumericNoError(activationCodeElements[1]) == true
                        ? activationCodeElements[1] : string.Empty;
                    ActivationCodePart3 = _stringService.IsTextNumericNoError(activationCodeElements[2]) == true
                        ? activationCodeElements[2] : string.Empty;
                    ActivationCodePart4 = _stringService.IsTextNumericNoError(activationCodeElements[3]) == true
                        ? activationCodeElements[3] : string.Empty;
                    ActivationCodePart5 = _stringService.IsTextNumericNoError(activationCodeElements[4]) == true
                        ? activationCodeElements[4] : string.Empty;
                }
                else
                {
                    // For any other element count the whole value is treated as part 1 only;
                    // unlike parts 2 to 4, non-numeric input here clears the part to empty instead
                    // of keeping the old value.
                    _activationCodePart1 = _stringService.IsTextNumericNoError(value) == true
                        ? value : string.Empty;
                }

                RaisePropertyChanged(nameof(ActivationCodePart1));
                CheckEnteredCodeAndSetActivateButton();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                // BeginInvoke queues the dialog on the UI dispatcher, so it appears after the
                // current setter returns rather than inside the binding update.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING,
                        Resource.LICENCE_ERROR_ACTIVATION_CODE, showAsWarning: true);
                });
            }
        }
    }

    /// <summary>
    /// Second Part of locally calculated Activation Code.
    /// </summary>
    public string? ActivationCodePart2
    {
        get => _activationCodePart2;
        set
        {
            try
            {
                // Non-numeric input is ignored: the old value stays, and neither a notification
                // nor a button check runs.
                if (_stringService.IsTextNumericNoError(value) == true)
                {
                    _activationCodePart2 = value;
                    RaisePropertyChanged(nameof(ActivationCodePart2));
                    CheckEnteredCodeAndSetActivateButton();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING,
                        Resource.LICENCE_ERROR_ACTIVATION_CODE, showAsWarning: true);
                });
            }
        }
    }

    /// <summary>
    /// Third Part of locally calculated Activation Code.
    /// </summary>
    public string? ActivationCodePart3
    {
        get => _activationCodePart3;
        set
        {
            try
            {
                // Same rule as part 2: only numeric text is stored and triggers the button check.
                if (_stringService.IsTextNumericNoError(value) == true)
                {
                    _activationCodePart3 = value;
                    RaisePropertyChanged(nameof(ActivationCodePart3));
                    CheckEnteredCodeAndSetActivateButton();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING,
                        Resource.LICENCE_ERROR_ACTIVATION_CODE, showAsWarning: true);
                });
            }
        }
    }

    /// <summary>
    /// Fourth Part of locally calculated Activation Code.
    /// </summary>
    public string? ActivationCodePart4
    {
        get => _activationCodePart4;
        set
        {
            try
            {
                // Same rule as parts 2 and 3.
                if (_stringService.IsTextNumericNoError(value) == true)
                {
                    _activationCodePart4 = value;
                    RaisePropertyChanged(nameof(ActivationCodePart4));
                    CheckEnteredCodeAndSetActivateButton();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING,
                        Resource.LICENCE_ERROR_ACTIVATION_CODE, showAsWarning: true);
                });
            }
        }
    }

    /// <summary>
    /// Fifth Part of locally calculated Activation Code.
    /// </summary>
    public string? ActivationCodePart5
    {
        get => _activationCodePart5;
        set
        {
            try
            {
                if (_stringService.IsTextNumericNoError(value) == true)
                {
                    // Longer input is cut to its first five characters, e.g. '1234567' is stored
                    // as '12345'; the stored text is upper-cased.
                    if (value!.Length > 5)
                    {
                        Set(ref _activationCodePart5, value.Substring(0, 5).ToUpper());
                    }
                    else
                    {
                        Set(ref _activationCodePart5, value.ToUpper());
                    }

                    // Set already notifies when the value changes; the explicit raise below fires
                    // even when the value did not change.
                    CheckEnteredCodeAndSetActivateButton();
                    RaisePropertyChanged(nameof(ActivationCodePart5));
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    _notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING,
                        Resource.LICENCE_ERROR_ACTIVATION_CODE, showAsWarning: true);
                });
            }
        }
    }

    /// <summary>
    /// First Part of Identification Number.
    /// </summary>
    public string? IdentificationNumberPart1
    {
        get => _identificatieNumberPart1;
        set
        {
            // Display-only part filled by CalculateIdentificationNumber; notification fires only
            // on an actual change.
            if (value != _identificatieNumberPart1)
            {
                _identificatieNumberPart1 = value;
                RaisePropertyChanged(nameof(IdentificationNumberPart1));
            }
        }
    }

    /// <summary>
    /// Second Part of Identification Number.
    /// </summary>
    public string? IdentificationNumberPart2
    {
        get => _identificatieNumberPart2;
        set
        {
            if (value != _identificatieNumberPart2)
            {
                _identificatieNumberPart2 = value;
                RaisePropertyChanged(nameof(IdentificationNumberPart2));
            }
        }
    }

    /// <summary>
    /// Third Part of Identification Number.
    /// </summary>
    public string? IdentificationNumberPart3
    {
        get => _identificatieNumberPart3;
        set
        {
            if (value != _identificatieNumberPart3)
            {
                _identificatieNumberPart3 = value;
                RaisePropertyChanged(nameof(IdentificationNumberPart3));
            }
        }
    }
    /// <summary>
    /// Fourth Part of Identification Number.
    /// </summary>
    public string? IdentificationNumberPart4
    {
        get => _identificatieNumberPart4;
        set
        {
            if (value != _identificatieNumberPart4)
            {
                _identificatieNumberPart4 = value;
                RaisePropertyChanged(nameof(IdentificationNumberPart4));
            }
        }
    }

    /// <summary>
    /// Fifth Part of Identification Number.
    /// </summary>
    public string? IdentificationNumberPart5
    {
        get => _identificatieNumberPart5;
        set
        {
            if (value != _identificatieNumberPart5)
            {
                _identificatieNumberPart5 = value;
                RaisePropertyChanged(nameof(IdentificationNumberPart5));
            }
        }
    }
    #endregion

    #region Methods
    private void Initialize()
    {
        // An end date chosen earlier survives reloading the view; only the MinValue default is
        // replaced with one year from now.
        if (SelectedOfflineActivationEndDate == DateTime.MinValue)
        {
            SelectedOfflineActivationEndDate = DateTime.Now.AddYears(1);
        }

        try
        {
            // Placeholder product named after the select-edition resource, appended after the real
            // products so it can be the initial selection.
            var selectEdition = new Product() { PRODUCTNAME = Resource.ACTIVATION_SELECT_EDITION };

            // The edition list is built only when nothing is selected yet; a later reload keeps
            // the existing list and selection.
            if (SelectedCrsEdition == null)
            {
                CRSEditions =
                [
                    .. selectEdition.GetProductList(),
                    selectEdition
                ];

                // Replacing the field with a blank Product ensures the setter sees a different
                // value and raises PropertyChanged. Because the value assigned next is the
                // placeholder itself, the setter leaves it in the list.
                _selectedCrsEdition = new();
                SelectedCrsEdition = CRSEditions.FirstOrDefault(e => e.PRODUCTNAME == Resource.ACTIVATION_SELECT_EDITION);
            }
            // Captures the helper's activation object that license validation, code calculation
            // and activation all read.
            _currentActivation = _activationHelperFunctions.Activation;
        }
        catch (ArgumentNullException exc)
        {
            // Both exception kinds are rethrown as CRSException with Initialize-specific codes.
            throw CRSException.Create((int)Errors.INITIALIZE_ARGUMENT_NULL_EXCEPTION, exc);
        }
        catch (Exception exc)
        {
            throw CRSException.Create((int)Errors.INITIALIZE_GENERAL_EXCEPTION, exc);
        }
    }

    private async Task ActivationAsync()
    {
        // The button stays disabled while activation runs, so a second click cannot start another
        // one. It is re-enabled at the end only when no exception escapes.
        IsActivateButtonEnabled = false;

        // Missing activation or subscription info throws before anything is activated, and the
        // button stays disabled.
        if (_currentActivation == null)
        {
            var sMsg = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_currentActivation));

            throw CRSException.Create((int)Errors.ACTIVATIONASYNC_CURRENTACTIVATION_NULL_REFERENCE,
                new NullReferenceException(sMsg));
        }
        if (_currentActivation.SubscriptionInfo == null)
        {
            var sMsg = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(Source));

            throw CRSException.Create((int)Errors.ACTIVATIONASYNC_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE,
                new NullReferenceException(sMsg));
        }

        int error = 0;

        // Built from the current inputs: the ID code is recomputed from the license code, and the
        // five parts are joined with dashes in the same shape as _activationCode.
        var actInfo = new ActivationInformation
        {
            LicenseCode = LicenseCode,
            Product = SelectedCrsEdition!.PRODUCTID,
            EndDate = SelectedOfflineActivationEndDate,
            IDCode = _identificationCodeService.CreateIdCode(LicenseCode!, FPType.UNKNOWN),
            CompleteActivationCode = string.Format("{0}-{1}-{2}-{3}-{4}",
                ActivationCodePart1, ActivationCodePart2, ActivationCodePart3, ActivationCodePart4, ActivationCodePart5),
            BuildType = CRSBuildType.Standard
        };

        //Laod the subscriptionInfo
        _currentActivation.Source = Source.OFFLINE;
        // Source is switched to OFFLINE before loading; a non-zero return is an error code that is
        // shown to the user below.
        error = await _currentActivation.LoadSubscriptionInfo();

        if (error == 0)
        {
            // On success the license is activated first, then the view switches, and preferences
            // are saved with the edition taken from the loaded subscription info.
            await _activationHelperFunctions.ActivateOfflineSingleSeatLicenseAsync(_currentActivation, actInfo);
            _mediatorService.Notify("GoToActivationSuccessful");

            var prefs = _preferenceService.CreatePrefences(new CreatePreferenceInfo() { Edition = CurrentActivation.SubscriptionInfo.Product});
            _preferenceService.Save(prefs);
        }
        else
        {
            // Format arguments are the error code, a newline and the support contact text, in that
            // order.
            var msg = string.Format(Resource.ACTIVATION_OFFLINE_ERROR_MESSAGE, error,
                           Environment.NewLine, ContactInfoModel.SupportContactInfo);

            _logger.LogError("Offline Single Seat activation had error {0}", error);

            // Failure is reported by navigating through the mediator with a header and message,
            // not by throwing.
            _mediatorService.Notify(
                "GoToActivationFailure",
                new Models.FailedResultMessage.FailedResultMessage()
                {
                    Header = Resource.ACTIVATION_OFFLINE_SINGLE_SEAT_ACT_FAILED,
                    Message = msg
                });
        }

        IsActivateButtonEnabled = true;
    }

    private async Task EditionOrEndDateChangedAsync()
    {
        // The expected code is recomputed only for a full eight-character license code. The button
        // is re-evaluated either way; after a reset the expected code is empty and cannot match.
        if (LicenseCode?.Length == 8)
        {
            await CalculateActivationCodeAsync();
        }

        EnableActivateButton();
    }

    private void EnableActivateButton()
    {
        var providedActivationCode = new System.Text.StringBuilder();

        // Whitespace-only parts count as missing. When all five are present they are joined as
        // 'p1-p2-p3-p4-p5', e.g. '11111-22222-33333-44444-55555', and compared with the expected
        // code.
        if (!string.IsNullOrWhiteSpace(ActivationCodePart1) &&
            !string.IsNullOrWhiteSpace(ActivationCodePart2) &&
            !string.IsNullOrWhiteSpace(ActivationCodePart3) &&
            !string.IsNullOrWhiteSpace(ActivationCodePart4) &&
            !string.IsNullOrWhiteSpace(ActivationCodePart5))
        {
            try
            {
                providedActivationCode.Append(ActivationCodePart1);
                providedActivationCode.Append(_DASH);
                providedActivationCode.Append(ActivationCodePart2);
                providedActivationCode.Append(_DASH);
                providedActivationCode.Append(ActivationCodePart3);
                providedActivationCode.Append(_DASH);
                providedActivationCode.Append(ActivationCodePart4);
                providedActivationCode.Append(_DASH);
                providedActivationCode.Append(ActivationCodePart5);

                IsActivateButtonEnabled = IsEnteredLicenceInformationCorrect(providedActivationCode.ToString());
            }
            catch (ArgumentOutOfRangeException exc)
            {
                // Failures while building or comparing are wrapped with this method's own codes.
                throw CRSException.Create((int)Errors.ENABLEACTIVATEBUTTON_ARGUMENT_OUT_OF_RANGE_EXCEPTION, exc);
            }
            catch (Exception exc)
            {
                throw CRSException.Create((int)Errors.ENABLEACTIVATEBUTTON_GENERAL_EXCEPTION, exc);
            }
        }
        else
        {
            IsActivateButtonEnabled = false;
        }
    }

    private void CheckEnteredCodeAndSetActivateButton()
    {
        // Called by every part setter; reads the backing fields and requires each part to be
        // exactly five characters before the full comparison runs. Example: lengths 5, 5, 5, 5, 4
        // disable the button without any comparison.
        if (!string.IsNullOrEmpty(_activationCodePart1) &&
            !string.IsNullOrEmpty(_activationCodePart2) &&
            !string.IsNullOrEmpty(_activationCodePart3) &&
            !string.IsNullOrEmpty(_activationCodePart4) &&
            !string.IsNullOrEmpty(_activationCodePart5))
        {
            if (_activationCodePart5.Length == 5 &&
                _activationCodePart1.Length == 5 &&
                _activationCodePart2.Length == 5 &&
                _activationCodePart3.Length == 5 &&
                _activationCodePart4.Length == 5)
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

    private bool IsEnteredLicenceInformationCorrect(string providedActivationCode)
    {
        // Any non-null edition passes, including the placeholder entry.
        var isCrsEditionSelected = SelectedCrsEdition != null;
        // The end date is compared with the current moment, so a date-only value for today, at
        // midnight, already fails.
        var isEndDateValid = SelectedOfflineActivationEndDate >= DateTime.Now;
        var isProvidedActivationCodeMissing = string.IsNullOrWhiteSpace(providedActivationCode);
        // Exact, case-sensitive equality with the code computed in CalculateActivationCodeAsync;
        // part 5 is stored upper-cased.
        var isProvidedActivationCodeValid = providedActivationCode == _activationCode;
        return isCrsEditionSelected && isEndDateValid && isProvidedActivationCodeValid && !isProvidedActivationCodeMissing;
    }

    private void CalculateIdentificationNumber()
    {
        try
        {
            // Derived from the license code with an unknown fingerprint type, and split into
            // dash-separated groups for display.
            string tempId = _identificationCodeService.CreateIdCode(LicenseCode!, FPType.UNKNOWN);
            string[] partOfTheFingerprint = tempId.Split(_DASH);
            // Only a five-group code fills the display parts; any other shape leaves them as they
            // were, while IdentificationCode still receives the full string.
            if (partOfTheFingerprint.Length == 5)
            {
                IdentificationNumberPart1 = partOfTheFingerprint[0];
                IdentificationNumberPart2 = partOfTheFingerprint[1];
                IdentificationNumberPart3 = partOfTheFingerprint[2];
                IdentificationNumberPart4 = partOfTheFingerprint[3];
                IdentificationNumberPart5 = partOfTheFingerprint[4];
            }
            IdentificationCode = tempId;
        }
        catch (Exception exc)
        {
            throw CRSException.Create((int)Errors.CALCULATEIDENTIFICATIONNUMBER_GENERAL_EXCEPTION, exc);
        }
    }

    private async Task CalculateActivationCodeAsync()
    {
        // Builds a fresh activation object from saved preferences and the previous _toActivate,
        // copying only its store settings, source and, when present, gateway.
        var prefs = _preferenceService.Load();
        var _lastLoadedLicense = _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML,
                                    Source.OFFLINE, prefs, _toActivate);
        _toActivate = new CRSActivation()
        {
            StoreSettings = _lastLoadedLicense.StoreSettings,
            Source = _lastLoadedLicense.Source
        };
        // The gateway is copied only when non-null, so otherwise the new object keeps its own
        // default.
        if (_lastLoadedLicense.CRSActivationGateway != null)
        {
            _toActivate.CRSActivationGateway = _lastLoadedLicense.CRSActivationGateway;
        }
        // Both activation objects must load their subscription info; any non-zero result aborts
        // with a CRSException naming which one failed.
        int error = await _toActivate.LoadSubscriptionInfo();
        if (error != 0)
        {
            string msg = $"Loading subscriptioninfo of {nameof(_toActivate)} failed in {nameof(OfflineSingleSeatActivationViewModel)}, errorcode={error}";
            throw CRSException.Create((int)Errors.CALCULATEACTIVATIONCODEASYNC_LOADSUBSCRIPTIONINFO_TOACTIVATE_ERROR, new Exception(msg));
        }

        error = await _currentActivation.LoadSubscriptionInfo();
        if (error != 0)
        {
            string msg = $"Loading subscriptioninfo of {nameof(_currentActivation)} failed in {nameof(OfflineSingleSeatActivationViewModel)}, errorcode={error}";
            throw CRSException.Create((int)Errors.CALCULATEACTIVATIONCODEASYNC_LOADSUBSCRIPTIONINFO_CURRENTACTIVATION_ERROR, new Exception(msg));
        }

        var buildType = CRSBuildType.Standard;

        // Guards the PRODUCTID read below.
        if (SelectedCrsEdition == null)
        {
            var sMsg = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT,
                nameof(SelectedCrsEdition));

            throw CRSException.Create((int)Errors.CALCULATEACTIVATIONCODEASYNC_SELECTEDCRSEDITION_NULL_REFERENCE,
                new NullReferenceException(sMsg));
        }
        // Activation info is generated from the license code, edition ID, end date and standard
        // build type.
        var actInfo = await _activationHelperFunctions.GenerateActivationInformationAsync(
            LicenseCode!, SelectedCrsEdition.PRODUCTID, SelectedOfflineActivationEndDate, buildType, "");

        // When either subscription info is missing, nothing is computed and _activationCode keeps
        // its previous value.
        if (_toActivate.SubscriptionInfo != null &&
            _currentActivation.SubscriptionInfo != null)
        {
            _toActivate.SubscriptionInfo.LicenseCode = LicenseCode;
            // The renewal count is one more than the current subscription's, e.g. 2 becomes 3, so
            // the expected code is for the next renewal.
            actInfo.RenewalCount = _currentActivation.SubscriptionInfo.RenewalCount + 1;

            try
            {
                if (!string.IsNullOrWhiteSpace(actInfo.LicenseCode))
                {
                    // Writes the expected code straight into _activationCode, and only when the
                    // generated info carries a license code.
                    error = _toActivate.CalculateCompleteActivationCode(out _activationCode, actInfo);
                }
            }
            catch (CRSException)
            {
                // CRSExceptions pass through unchanged; any other exception is wrapped with this
                // method's own code.
                throw;
            }
            catch (Exception exc)
            {
                throw CRSException.Create((int)Errors.CALCULATEACTIVATIONCODEASYNC_CALCULATECOMPLETEACTIVATIONCODE_GENERAL_EXCEPTION, exc);
            }

            if (error != 0)
            {
                string msg = $"Calculate activation code failed in {nameof(OfflineSingleSeatActivationViewModel)}, errorcode={error}";
                // Here the returned error number itself becomes the CRSException code, not an
                // Errors value.
                throw CRSException.Create(error, new Exception(msg));
            }
        }
    }

    private void ClearInputfields()
    {
        // CRS Edition
        var selectEdition = new Product() { PRODUCTNAME = Resource.ACTIVATION_SELECT_EDITION };

        // Rebuilds the edition list with the placeholder last and reselects it, the same way
        // Initialize does on first load.
        CRSEditions =
        [
            .. selectEdition.GetProductList(),
            selectEdition
        ];

        _selectedCrsEdition = new();
        SelectedCrsEdition = CRSEditions
                                .Where(e => e.PRODUCTNAME == Resource.ACTIVATION_SELECT_EDITION)
                                .FirstOrDefault();

        // End Date
        SelectedOfflineActivationEndDate = DateTime.Now.AddYears(1);

        // Activation Code
        ActivationCodePart1 = string.Empty;
        ActivationCodePart2 = string.Empty;
        ActivationCodePart3 = string.Empty;
        ActivationCodePart4 = string.Empty;
        ActivationCodePart5 = string.Empty;

        // Clearing the expected code keeps the button off until the code is recalculated from a
        // valid license code.
        _activationCode = string.Empty;
    }

    private void CopyIdentificationCodeToClipboard()
    {
        // The copied text is the identification code with its dashes removed.
        _clipboardBusinessService.Copy(IdentificationCode!.Replace(_DASH, string.Empty));
    }

    private IEnumerable<string> Split(string str, int chunkSize)
    {
        // Cuts the string into consecutive chunks of chunkSize and drops a shorter remainder, e.g.
        // 'abcdefg' with 3 yields 'abc' and 'def'; a chunkSize of zero throws
        // DivideByZeroException.
        return [.. Enumerable.Range(0, str.Length / chunkSize).Select(i => str.Substring(i * chunkSize, chunkSize))];
    }

    private void PasteActivationCodeFromClipboard()
    {
        // The pasted text goes through ActivationCodePart1's setter, which splits a full code
        // across all five parts.
        ActivationCodePart1 = _clipboardBusinessService.Paste();
    }
    #endregion

    #region Commands
    /// <summary>
    /// Command that initializes the associated view.
    /// </summary>
    public RelayCommand LoadingCommand { get; }

    /// <summary>
    /// Command that activates the CRS for Offline single seat use.
    /// </summary>
    public RelayCommand ActivateCommand { get; }

    /// <summary>
    /// Command that is called when the Edition is changed.
    /// </summary>
    public RelayCommand EditionChangedCommand { get; }

    /// <summary>
    /// Command that is called when the End Date is changed.
    /// </summary>
    public RelayCommand EndDateChangedCommand { get; }

    /// <summary>
    /// Command to copy ID code to clipboard.
    /// </summary>
    public RelayCommand CopyToClipboardCommand { get; }

    /// <summary>
    /// Command to paste into using the clipboard.
    /// </summary>
    public RelayCommand PasteFromClipboardCommand { get; }
    #endregion


  /// <summary>
  /// Codes passed to CRSException.Create, numbered consecutively; each failure site in this class
  /// uses its own value.
  /// </summary>
  private enum Errors
    {
        SET_SELECTEDCRSEDITION_ARGUMENT_NULL_EXCEPTION = 50501,
        SET_SELECTEDCRSEDITION_INVALID_OPERATION_EXCEPTION = 50502,
        SET_SELECTEDCRSEDITION_GENERAL_EXCEPTION = 50503,

        INITIALIZE_ARGUMENT_NULL_EXCEPTION = 50504,
        INITIALIZE_GENERAL_EXCEPTION = 50505,

        ACTIVATIONASYNC_CURRENTACTIVATION_NULL_REFERENCE = 50506,
        ACTIVATIONASYNC_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE = 50507,

        ENABLEACTIVATEBUTTON_ARGUMENT_OUT_OF_RANGE_EXCEPTION = 50508,
        ENABLEACTIVATEBUTTON_GENERAL_EXCEPTION = 50509,

        CALCULATEIDENTIFICATIONNUMBER_GENERAL_EXCEPTION = 50510,

        CALCULATEACTIVATIONCODEASYNC_SELECTEDCRSEDITION_NULL_REFERENCE = 50511,
        CALCULATEACTIVATIONCODEASYNC_LOADSUBSCRIPTIONINFO_TOACTIVATE_ERROR = 50512,
        CALCULATEACTIVATIONCODEASYNC_LOADSUBSCRIPTIONINFO_CURRENTACTIVATION_ERROR = 50513,
        CALCULATEACTIVATIONCODEASYNC_CALCULATECOMPLETEACTIVATIONCODE_GENERAL_EXCEPTION = 50514,
    };
}
