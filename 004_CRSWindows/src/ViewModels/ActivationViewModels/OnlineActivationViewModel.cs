/*
 * Drives the online license activation screen. The constructor takes one activation object from
 * the activation helper, and both commands work on that object. LoadingCommand runs Initialize,
 * which sets the activate-button state and loads subscription info. Initialize throws a
 * CRSException if it cannot load a usable subscription. The LicenseCode setter accepts only
 * numeric text and enables the button only for an 8-character code that the activation accepts.
 * LicenseActivateCommand runs OnlineActivationAsync, which activates online, may refresh the
 * site-license configuration, settles preferences and the UI language, and then tells the mediator
 * to show the success or failure screen.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRSGlobals.Constants;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using System;
using System.Globalization;
using System.Threading.Tasks;

using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.StringService;
using com.fennozo.CRS.Windows.HelperFunctions;
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.FailedResultMessage;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels
{
    public class OnlineActivationViewModel : ViewModelBase
    {
        #region Constructor
        /// <summary>
        /// Every dependency is required, and a null one throws ArgumentNullException. The async
        /// lambdas passed to RelayCommand become async void actions, so an exception from
        /// Initialize or OnlineActivationAsync is not stored in a task the command could observe.
        /// </summary>
        public OnlineActivationViewModel(ILogger<OnlineActivationViewModel> logger,
            ICRSPreferenceService preferenceService,
            IActivationHelperFunctions activationFunctions,
            IConfigServiceHelperFunctions configServiceHelperFunctions,
            ICRSMediatorService crsMediatorService,
            IStringService stringService,
            INotificationDialogService notificationDialogService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
            _configServiceHelperFunctions = configServiceHelperFunctions ?? throw new ArgumentNullException(nameof(configServiceHelperFunctions));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _stringService = stringService ?? throw new ArgumentNullException(nameof(stringService));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));

            // The activation is captured once here. Initialize, the LicenseCode setter and
            // OnlineActivationAsync all use this instance, while CheckInitialConfigurationAsync
            // later reads _activationHelperFunctions.Activation directly.
            _currentActivation = _activationHelperFunctions.Activation;
            // Register commands
            LoadingCommand = new RelayCommand(async () => await Initialize(), keepTargetAlive: false);
            // The can-execute predicate reads IsBusy, which OnlineActivationAsync sets at its
            // start and clears at its end.
            LicenseActivateCommand = new RelayCommand(
                async () => await OnlineActivationAsync(),
                () => !IsBusy,
                keepTargetAlive: false);
        }
        #endregion

        #region Properties
        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        public IActivation CurrentActivation
        {
            get => _currentActivation;
            set => Set(ref _currentActivation, value);
        }

        public string LicenseCode
        {
            get => _licenseCode;
            set
            {
                // Text the string service rejects as non-numeric is ignored, so _licenseCode keeps
                // its previous value. The button state below is still recomputed from that stored
                // value.
                if (_stringService.IsTextNumericNoError(value))
                {
                    Set(ref _licenseCode, value);
                }

                // Only a code of exactly 8 characters is checked with ValidLicenseCode. For
                // example, "1234567" or null disables the button, while "12345678" enables it only
                // if the activation accepts it.
                if (_licenseCode != null && _licenseCode.Length == 8)
                {
                    IsActivateButtonEnabled = _currentActivation.ValidLicenseCode(_licenseCode);
                }
                else
                {
                    IsActivateButtonEnabled = false;
                }
            }
        }

        public bool IsActivateButtonEnabled
        {
            get => _isActivateButtonEnabled;
            set
            {
                Set(ref _isActivateButtonEnabled, value);
            }
        }

        public RelayCommand LicenseActivateCommand { get; set; }

        public RelayCommand LoadingCommand { get; set; }
        #endregion


        #region Methods
        /// <summary>
        /// Uses the same length-8 rule as the LicenseCode setter, so a code entered before the
        /// screen loaded yields the correct button state.
        /// </summary>
        internal async Task Initialize()
        {
            // Make sure we are allowed to continue activation
            if (_licenseCode != null && _licenseCode.Length == 8)
            {
                IsActivateButtonEnabled = _currentActivation.ValidLicenseCode(_licenseCode);
            }
            else
            {
                IsActivateButtonEnabled = false;
            }

            // Make sure we have a valid Activation
            if (CurrentActivation == null)
            {
                throw CRSException.Create((int)Errors.ONLOADINGACTIVATIONASYNC_CURRENTACTIVATION_NULL_REFERENCE, new Exception(nameof(CurrentActivation)));
            }

            // LoadSubscriptionInfo reports failure through an error code rather than an exception.
            // Any value other than CModiErr_None is wrapped with its code in the exception detail.
            var errorCode = await CurrentActivation.LoadSubscriptionInfo();
            if (errorCode != ErrorCodes.CModiErr_None)
            {
                string exceptionDetailMessage = $"LoadSubscriptionInfo failed, " +
                                $"LoadSubscriptionInfoErrorCode={errorCode}";

                throw CRSException.Create((int)Errors.ONLOADINGACTIVATIONASYNC_LOADSUBSCRIPTIONINFO_ERROR, new Exception(exceptionDetailMessage));
            }

            // Make sure we have a valid Activation after loading the subscription info
            if (CurrentActivation.SubscriptionInfo == null)
            {
                throw CRSException.Create((int)Errors.ONLOADINGACTIVATIONASYNC_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE, new Exception(nameof(CurrentActivation)));
            }
        }

        /// <summary>
        /// Runs these steps in order: validate the activation, build the activation information,
        /// activate online, then on success choose configuration and preferences, apply the
        /// language and navigate. An empty or null error message from ActivateOnlineLicenseAsync
        /// counts as success.
        /// </summary>
        internal async Task OnlineActivationAsync()
        {
            IsBusy = true;

            // Disable the activate button while checking the license
            IsActivateButtonEnabled = false;
            // The build type is fixed to Standard for every online activation from this screen.
            CRSBuildType buildType = CRSBuildType.Standard;
            // Make sure we have a valid Activation
            if (_currentActivation == null)
            {
                string exceptionDetailMessage = string.Format(Services.ExceptionManagement.Resources.ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_currentActivation));
                throw CRSException.Create((int)Errors.ONLINEACTIVATIONASYNC_CURRENTACTIVATION_NULL_REFERENCE, new NullReferenceException(exceptionDetailMessage));
            }

            // Make sure we have a subscription info
            if (_currentActivation.SubscriptionInfo == null)
            {
                string exceptionDetailMessage = string.Format(Services.ExceptionManagement.Resources.ExceptionStrings.NULL_REFERENCE_DEFAULT, "Source");
                throw CRSException.Create((int)Errors.ONLINEACTIVATIONASYNC_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE, new NullReferenceException(exceptionDetailMessage));
            }

            // The only caller-specific input is LicenseCode. Product ID, date, build type and the
            // last string are passed as the fixed values shown.
            var activationInfo = await _activationHelperFunctions.GenerateActivationInformationAsync(
                    LicenseCode,
                    CRSProduct.CRS_PRODUCTID_UKNOWN,
                    DateTime.MinValue,
                    buildType,
                    string.Empty);

            // These preferences are handed to the activation call and are then either replaced by
            // reloaded ones or rebuilt below.
            var preferences = _preferenceService.Load();

            var errorMessage = await _activationHelperFunctions.ActivateOnlineLicenseAsync(_currentActivation, activationInfo, preferences);

            if (string.IsNullOrEmpty(errorMessage))
            {
                // The license type comes from freshly loaded active subscription info, not from
                // _currentActivation.SubscriptionInfo.
                var info = await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();
                var licenseType = info.LicenseType;
                bool configurationModified = false;
                // only for site license subscription
                if (licenseType == LicenseType.SITE)
                {
                    // For every site license the local configuration is removed first, before any
                    // pre-configuration check.
                    _configServiceHelperFunctions.RemoveLocalConfig();
                    // check activate and download initial configuration first
                    if (_currentActivation.SubscriptionInfo.HasPreConfig)
                    {
                        // A CRSException is logged and swallowed, which leaves
                        // configurationModified false and leads to the dialog-and-shutdown branch.
                        // Exceptions of other types propagate.
                        try
                        {
                            configurationModified = await _configServiceHelperFunctions.CheckInitialConfigurationAsync(
                                _activationHelperFunctions.Activation, _activationHelperFunctions.RequireActivation);
                        }
                        catch (CRSException ex)
                        {
                            _logger.LogError(ex.Message, ex);
                        }
                        if (configurationModified)
                        {
                            // Reloaded so the language applied below comes from the downloaded
                            // configuration.
                            preferences = _preferenceService.Load(); // reload preference
                        }
                        else
                        {
                            // Dispatcher.Invoke runs the dialog on the UI thread and waits for
                            // that call to return before the shutdown request.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                _notificationDialogService.ShowDialog(Resource.MSG_NO_PRECONFIG_FOUND, Resource.PRECONFIG_DOWNLOAD_FAILURE, true, false, true, false);
                            });
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                }

                // reset to default language only during original activation
                if (!configurationModified)
                {
                    // This branch runs whenever no configuration was downloaded, which covers
                    // non-site licenses, site licenses without pre-config and a failed download.
                    // It resets preferences to localized defaults, rebuilds them for the
                    // subscription's product edition and saves them.
                    _preferenceService.ResetToLocalizedDefaultPreferences();
                    preferences = _preferenceService.CreatePrefences(new CreatePreferenceInfo { Edition = _currentActivation.SubscriptionInfo.Product });
                    _preferenceService.Save(preferences);
                }

                // Load the language
                Resource.Culture = new CultureInfo(_preferenceService.ConvertCRSLocaleToCultureInfoString(preferences.CRS_Language));
                TranslationService.GetInstance(Resource.Culture).UpdateCulture(Resource.Culture);

                NavigateToSuccess();
            }
            else
            {
                NavigateToFailure(errorMessage);
            }
            // These resets run after both navigation paths, as long as nothing above threw. The
            // button is re-enabled without checking LicenseCode again.
            IsBusy = false;
            IsActivateButtonEnabled = true;
        }
        #endregion

        #region Private Methods

        private void NavigateToSuccess()
        {
            _crsMediatorService.Notify("GoToActivationSuccessful", null);
        }

        /// <summary>
        /// The failure screen receives the activation error text wrapped in a FailedResultMessage.
        /// </summary>
        private void NavigateToFailure(string message)
        {
            var resultMessage = new FailedResultMessage
            {
                Message = message
            };
            _crsMediatorService.Notify("GoToActivationFailure", resultMessage);
        }
        #endregion

        #region Fields
        private readonly ILogger _logger;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly IConfigServiceHelperFunctions _configServiceHelperFunctions;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly IStringService _stringService;
        private readonly INotificationDialogService _notificationDialogService;
        private bool _isBusy;
        private IActivation _currentActivation;
        private string _licenseCode;
        private bool _isActivateButtonEnabled;
        #endregion
        /// <summary>
        /// These values are cast to int and passed to CRSException.Create to identify where a
        /// failure happened.
        /// </summary>
        enum Errors
        {
            ISTEXTNUMERIC_ISMATCH_ARGUMENT_NULL_ERROR = 50701,
            ISTEXTNUMERIC_ISMATCH_REGEX_MATCH_TIMEOUT_ERROR = 50702,
            ONLINEACTIVATIONASYNC_CURRENTACTIVATION_NULL_REFERENCE = 50703,
            ONLINEACTIVATIONASYNC_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE = 50704,
            ONLOADINGACTIVATIONASYNC_CURRENTACTIVATION_NULL_REFERENCE = 50705,
            ONLOADINGACTIVATIONASYNC_LOADSUBSCRIPTIONINFO_ERROR = 50706,
            ONLOADINGACTIVATIONASYNC_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE = 50707,
        }
    }
}
