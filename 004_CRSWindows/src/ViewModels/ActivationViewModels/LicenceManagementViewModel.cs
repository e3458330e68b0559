/*
 * Drives the licence management screen: it loads subscription details for display, keeps the reset
 * button in step with network state, and runs renewal and reset flows that end in navigation
 * requests to the mediator service. InitializeAsync, bound to LoadingCommand, fills the display
 * properties and the grace warning and subscribes to network changes. Reset chooses an online or
 * offline path from preferences, connectivity and the stored licence status, keeps a result
 * message in a shared field, and navigates with it after a confirming dialog. Renewal chooses its
 * path by licence type and service reachability and wraps failures in CRSException using codes
 * from the Errors enum.
 */
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.ExtranetInfo;
using com.fennozo.CRS.Windows.Models.FailedResultMessage;
using com.fennozo.CRS.Windows.Models.Messages.ResetResultMessage;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels
{
    using CRS = global::CRS.Fennozo.Resources.Windows.Resource;

    public class LicenceManagementViewModel : ViewModelBase
    {
        private readonly ILogger _logger;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly INetworkStatusHelperFunctions _networkStatusHelperFunctions;
        private readonly ICRSExtranetInfoService _extranetInfoService;
        private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly IConfigServiceHelperFunctions _configServiceHelperFunctions;
        private readonly INotificationDialogService _notificationDialogService;
        private readonly IInterProcessCommunicationService _interProcessCommunicationService;
        /// <summary>
        /// Holds the message handed to the unsubscribe screens; every reset path overwrites it
        /// before the dialog that can lead to navigation, so the navigation helpers send whatever
        /// the latest reset produced.
        /// </summary>
        private IResetResultMessage _resetResultMessage;
        /// <summary>
        /// Current activation used for renewal and the caption; set in the constructor and again
        /// after InitializeAsync reloads subscription info, while the reset paths read the helper's
        /// Activation directly instead.
        /// </summary>
        private IActivation _activation;
        private bool _showNoInternetOnlineActivated;
        private bool _showGracePeriodWarning;
        private bool _showSiteLicenseElement;
        private string _companyName;
        private string _gracePeriodWarning;
        private string _licenseCode;
        private string _deviceID;
        private string _subscriptionEdition;
        private string _subscriptionSoftware;
        private string _subscriptionDatabase;
        private string _subscriptionEndDate;
        /// <summary>
        /// True when the reset command may run; recomputed from licence status and connectivity,
        /// and also cleared for the duration of a reset.
        /// </summary>
        private bool _isResetEnabled;

        public LicenceManagementViewModel(ILogger<LicenceManagementViewModel> logger,
                                          IActivationHelperFunctions activationHelperFunctions,
                                          INetworkStatusHelperFunctions networkStatusHelperFunctions,
                                          ICRSExtranetInfoService extranetInfoService,
                                          ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService,
                                          ICRSMediatorService crsMediatorService,
                                          ICRSPreferenceService preferenceService,
                                          IConfigServiceHelperFunctions configServiceHelperFunctions,
                                          INotificationDialogService notificationDialogService,
                                          IInterProcessCommunicationService interProcessCommunicationService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            _networkStatusHelperFunctions = networkStatusHelperFunctions ?? throw new ArgumentNullException(nameof(networkStatusHelperFunctions));
            _extranetInfoService = extranetInfoService ?? throw new ArgumentNullException(nameof(extranetInfoService));
            _checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _configServiceHelperFunctions = configServiceHelperFunctions ?? throw new ArgumentNullException(nameof(configServiceHelperFunctions));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            _interProcessCommunicationService = interProcessCommunicationService ?? throw new ArgumentNullException(nameof(interProcessCommunicationService));
            // Each command wraps an async lambda, so executing the command starts the task and
            // returns without waiting for it to finish.
            LoadingCommand = new RelayCommand(async () => await InitializeAsync());
            RenewCommand = new RelayCommand(async () => await RenewLicenceAsync());
            ResetCommand = new RelayCommand(async () => await ResetLicenseAsync());
            ViewLicenseAgreementCommand = new RelayCommand(NavigateToViewLicenceAgreement);

            _activation = _activationHelperFunctions.Activation;
            // Starting from the null-object instance means the navigation helpers never pass a
            // null message, even before any reset has run.
            _resetResultMessage = NullResetResultMessage.Instance;
        }

        public IActivation Activation
        {
            get => _activation;
            set => Set(ref _activation, value);
        }
        public bool ShowNoInternetOnlineActivated
        {
            get => _showNoInternetOnlineActivated;
            set => Set(ref _showNoInternetOnlineActivated, value);
        }

        public bool ShowGracePeriodWarning
        {
            get => _showGracePeriodWarning;
            set => Set(ref _showGracePeriodWarning, value);
        }

        public bool ShowSiteLicenseElement
        {
            get => _showSiteLicenseElement;
            set => Set(ref _showSiteLicenseElement, value);
        }

        public string CompanyName
        {
            get => _companyName;
            set => Set(ref _companyName, value);
        }
        public string GracePeriodWarning
        {
            get => _gracePeriodWarning;
            set => Set(ref _gracePeriodWarning, value);
        }
        public string LicenseCode
        {
            get => _licenseCode;
            set => Set(ref _licenseCode, value);
        }
        public string DeviceID
        {
            get => _deviceID;
            set => Set(ref _deviceID, value);
        }
        public string SubscriptionEdition
        {
            get => _subscriptionEdition;
            set => Set(ref _subscriptionEdition, value);
        }
        public string SubscriptionSoftware
        {
            get => _subscriptionSoftware;
            set => Set(ref _subscriptionSoftware, value);
        }
        public string SubscriptionDatabase
        {
            get => _subscriptionDatabase;
            set => Set(ref _subscriptionDatabase, value);
        }
        public string SubscriptionEndDate
        {
            get => _subscriptionEndDate;
            set => Set(ref _subscriptionEndDate, value);
        }
        public bool IsResetEnabled
        {
            get => _isResetEnabled;
            set => Set(ref _isResetEnabled, value);
        }

        /// <summary>
        /// Computed on each read: a SITE licence shows the update caption, and any other type, or a
        /// missing activation or subscription info, shows the renew caption.
        /// </summary>
        public string RenewButtonCaption
        {
            get
            {
                if (_activation?.SubscriptionInfo?.LicenseType == LicenseType.SITE)
                    return CRS.UPDATE;
                else
                    return CRS.RENEW;
            }
        }

        public RelayCommand LoadingCommand { get; }
        public RelayCommand RenewCommand { get; }
        public RelayCommand ResetCommand { get; }
        public RelayCommand ViewLicenseAgreementCommand { get; }

        internal async Task InitializeAsync()
        {

            // Reset is always allowed for a licence that is not stored as online; an online
            // licence needs internet that is not UNAVAILABLE. For example, an online licence with
            // no internet gives false here and shows the no-internet notice.
            IsResetEnabled = !IsOnlineLicence() || _networkStatusHelperFunctions.InternetAvailable != InternetAvailability.UNAVAILABLE;
            ShowNoInternetOnlineActivated = !IsResetEnabled;

            // Every call adds the handler again; nothing in this class removes it, so network
            // changes keep recomputing the reset state while the helper raises them.
            _networkStatusHelperFunctions.NWStatusChanged += new NWStatusChangedEventHandler(NetworkStatusChanged);

            // Refreshes the helper's subscription info before the activation is read back, so the
            // check below runs against current data.
            await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();
            _activation = _activationHelperFunctions.Activation;

            var activationResult = await _activationHelperFunctions.CheckActivationAsync(_activation);
            // The display fields are filled only when the activation check does not succeed and
            // the end date is not DateTime.MaxValue; otherwise they keep their earlier values.
            if (!activationResult.Result && _activation.SubscriptionInfo.EndDate != DateTime.MaxValue)
            {
                // Uses the info returned by this second load rather than the activation object to
                // fill the bound display properties.
                var activationInfo = await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();
                ShowSiteLicenseElement = activationInfo.LicenseType == LicenseType.SITE;
                CompanyName = activationInfo.CompanyName;
                LicenseCode = activationInfo.LicenseCode;
                DeviceID = activationInfo.DeviceID;
                SubscriptionEdition = activationInfo.SubscriptionEdition;
                SubscriptionSoftware = activationInfo.SubscriptionSoftware;
                SubscriptionDatabase = activationInfo.SubscriptionDatabase;
                SubscriptionEndDate = activationInfo.SubscriptionEndDate;
            }

            var licenseValidity = await _activationHelperFunctions.GetLicenseValidity();

            // The assignment both sets the visibility flag and serves as the condition, so the
            // warning text is built only when validity is GRACE.
            if (ShowGracePeriodWarning = licenseValidity.Equals(LicenseValidity.GRACE))
            {
                // Uses LicenseCode and, through GetGracePeriodDaysLeft, SubscriptionEndDate, so
                // the text depends on the properties set in the block above.
                GracePeriodWarning = string.Format(CRS.ACTIVATION_SUBSCRIPTION_GRACE_PERIOD_WARNING, LicenseCode, GetGracePeriodDaysLeft());
            }
        }

        /// <summary>
        /// Raised by the network helper; repeats the rule used in InitializeAsync so the button and
        /// notice follow connectivity changes.
        /// </summary>
        private void NetworkStatusChanged(object? sender, EventArgs e)
        {
            IsResetEnabled = !IsOnlineLicence() || _networkStatusHelperFunctions.InternetAvailable != InternetAvailability.UNAVAILABLE;
            ShowNoInternetOnlineActivated = !IsResetEnabled;
        }

        /// <summary>
        /// Picks one of three paths: online reset, offline reset (trying online first when internet
        /// exists), or a failure dialog when neither online actions nor an offline licence apply.
        /// </summary>
        private async Task ResetLicenseAsync()
        {
            _logger.LogTrace("Executing {ClassName}::{AsyncMethodName}", nameof(LicenceManagementViewModel), nameof(ResetLicenseAsync));

            // Disabling first keeps the bound button from starting a second reset while this one
            // awaits.
            IsResetEnabled = false;

            // Preferences and extranet info are loaded fresh on each reset, so the decision
            // follows the latest stored values.
            var preferences = _preferenceService.Load();
            var extranetInfo = _extranetInfoService.Load();

            // The online path is taken when online services are enabled, internet is available and
            // the licence is online, or when the stored local status equals the enum's default
            // value.
            if (IsLicenceActionsOnlineAllowed(preferences) || extranetInfo.LocalLicenseStatus == default(Models.LicenseStatus))
            {
                _logger.LogInformation(
                    "{AsyncMethodName}:: Online allowed & Online license found, reset online",
                    nameof(ResetLicenseAsync));

                await ResetOnlineAndNavigationAsync();
            }
            else if (IsOfflineLicence())
            {
                _logger.LogInformation(
                    "{AsyncMethodName}:: Offline license found",
                    nameof(ResetLicenseAsync));

                if (IsInternetAvailable())
                {
                    _logger.LogInformation(
                       "{AsyncMethodName}:: Internet available, try online reset",
                       nameof(ResetLicenseAsync));

                    // A false result, from a failed reset or any exception, falls back to the
                    // offline reset so the licence is still removed locally.
                    if (!await TryOnlineUnsubscribeAsync())
                    {
                        _logger.LogInformation(
                            "{AsyncMethodName}:: Online reset of offline license failed, perform offline reset",
                            nameof(ResetLicenseAsync));

                        await ResetOfflineAndNavigationAsync().ConfigureAwait(false);
                    }
                }
                else
                {
                    _logger.LogInformation(
                        "{AsyncMethodName}:: No internet available, perform offline reset",
                        nameof(ResetLicenseAsync));

                    await ResetOfflineAndNavigationAsync().ConfigureAwait(false);
                }
            }
            else
            {
                _logger.LogInformation(
                    "{AsyncMethodName}:: Online license actions not allowed",
                    nameof(ResetLicenseAsync));

                // Only the Yes answer navigates to the main menu; any other answer leaves the user
                // on this screen.
                if (_notificationDialogService.ShowDialog(string.Empty, CRS.ACTIVATION_RESULT_HEADER_RESET_FAILED) == MessageBoxResult.Yes)
                    NavigateToMainMenu();
            }

            // Re-enabled after every path regardless of connectivity; the next network change
            // event recomputes it.
            IsResetEnabled = true;
        }

        /// <summary>
        /// Tries to remove an offline licence through the online service: reload subscription info,
        /// convert the offline licence to an online activation, then reset online. An empty or
        /// whitespace reset result counts as success.
        /// </summary>
        private async Task<bool> TryOnlineUnsubscribeAsync()
        {
            _logger.LogTrace("Executing {ClassName}::{AsyncMethodName}", nameof(LicenceManagementViewModel), nameof(TryOnlineUnsubscribeAsync));

            bool unsubscribedSuccessful = false;
            try
            {

                await _activationHelperFunctions.Activation.LoadSubscriptionInfo();
                await _activationHelperFunctions.ActivateOfflineLicenceOnlineAsync();

                // Loaded before the reset so the licence type is still known afterwards for
                // choosing the success message.
                var activeSubscriptionInfo = await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();
                if (string.IsNullOrWhiteSpace(await _activationHelperFunctions.ResetLicenseAsync(Source.ONLINE)))
                {
                    OnResetOnlineSucces(activeSubscriptionInfo.LicenseType);
                    unsubscribedSuccessful = true;
                }
            }
            catch
            {
                //if anything fails do nothing
            }

            _logger.LogInformation($"{nameof(TryOnlineUnsubscribeAsync)}:: UnsubscribedSuccessful = {unsubscribedSuccessful}");
            return unsubscribedSuccessful;
        }

        /// <summary>
        /// All three conditions must hold; any one false, such as online services switched off in
        /// preferences, rules out the online path.
        /// </summary>
        private bool IsLicenceActionsOnlineAllowed(CRSPreferences preferences)
        {
            return preferences.OnlineServicesEnabled && IsInternetAvailable() && IsOnlineLicence();
        }

        /// <summary>
        /// Resets online and reports the outcome: an empty or whitespace result is success, while
        /// any other text is the error shown on the failure screen.
        /// </summary>
        private async Task ResetOnlineAndNavigationAsync()
        {
            _logger.LogTrace("Executing {ClassName}::{AsyncMethodName}", nameof(LicenceManagementViewModel), nameof(ResetOnlineAndNavigationAsync));

            // Captured before the reset, since the licence type is needed afterwards for the
            // success message.
            var activeSubscriptionInfo = await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();
            var resetResult = await _activationHelperFunctions.ResetLicenseAsync(Source.ONLINE);

            if (string.IsNullOrWhiteSpace(resetResult))
            {
                _logger.LogInformation(
                    "{AsyncMethodName}:: Succesfully reset online",
                    nameof(ResetOnlineAndNavigationAsync));

                OnResetOnlineSucces(activeSubscriptionInfo.LicenseType);
            }
            else
            {
                _logger.LogInformation(
                    "{AsyncMethodName}:: Failed to reset online. Errormessage: {Environment}{ResetResult}",
                    nameof(ResetOnlineAndNavigationAsync),
                    Environment.NewLine,
                    resetResult);

                // Stored in the shared field so NavigateToUnsubscribeFailure carries this header
                // and error text to the next screen.
                _resetResultMessage = new ResetResultMessage()
                {
                    Header = CRS.ACTIVATION_RESULT_HEADER_RESET_FAILED,
                    Message = resetResult
                };

                if (_notificationDialogService.ShowDialog(string.Empty, CRS.ACTIVATION_RESULT_HEADER_RESET_FAILED) == MessageBoxResult.Yes)
                    NavigateToUnsubscribeFailure();
            }
        }

        /// <summary>
        /// Completes a successful online reset: removes the local configuration, stores a message
        /// matching the licence type, and on confirmation stops the IPC server and returns to the
        /// main menu.
        /// </summary>
        private void OnResetOnlineSucces(LicenseType licenseType)
        {
            _logger.LogTrace("Executing {ClassName}::{AsyncMethodName}", nameof(LicenceManagementViewModel), nameof(OnResetOnlineSucces));

            // Local configuration is removed before the dialog, so it is gone whatever the user
            // answers.
            _configServiceHelperFunctions.RemoveLocalConfig();

            // SITE licences get the site-licence removal message; every other type gets the
            // general licence removal message.
            var message = licenseType == LicenseType.SITE
                ? CRS.MESSAGE_CRS_SLC_SUCCESSFULLY_REMOVED_ONLINE
                : CRS.MESSAGE_CRS_LICENSE_SUCCESSFULLY_REMOVED_ONLINE;

            _resetResultMessage = new ResetResultMessage()
            {
                Message = message
            };

            // The IPC server is stopped only when the user confirms, just before navigating away.
            if (_notificationDialogService.ShowDialog(string.Empty, CRS.ACTIVATION_RESULT_HEADER_RESET_SUCCESS) == MessageBoxResult.Yes)
            {
                _interProcessCommunicationService.StopIPCServer();
                NavigateToMainMenu();
            }
        }

        /// <summary>
        /// Resets the licence offline and moves to the unsubscribe screen with a message holding
        /// the reset result, licence type and, for site licences, the device ID.
        /// </summary>
        private async Task ResetOfflineAndNavigationAsync()
        {
            _logger.LogTrace("Executing {ClassName}::{AsyncMethodName}",
                nameof(LicenceManagementViewModel), nameof(ResetOfflineAndNavigationAsync));

            // Subscription info is reloaded and read before the reset so the licence type and
            // device ID describe the licence being removed.
            await _activationHelperFunctions.Activation.LoadSubscriptionInfo();
            var licenseType = _activationHelperFunctions.Activation.SubscriptionInfo.LicenseType;
            string? deviceId = null;
            // Only SITE licences carry a device ID; a null ID becomes an empty string, while other
            // types leave DeviceID null.
            if (licenseType == LicenseType.SITE)
            {
                deviceId = _activationHelperFunctions.Activation.SubscriptionInfo.DeviceID ?? String.Empty;
            }

            // The returned text is stored as the message without checking it, and the local
            // configuration is removed on every outcome of this call.
            var resetResult = await _activationHelperFunctions.ResetLicenseAsync(Source.OFFLINE);
            _resetResultMessage = new ResetResultMessage
            {
                Message = resetResult,
                LicenseType = licenseType,
                DeviceID = deviceId
            };

            _configServiceHelperFunctions.RemoveLocalConfig();

            // Confirming stops the IPC server and navigates with the stored message; any other
            // answer leaves the screen and the stored message in place.
            if (_notificationDialogService.ShowDialog(string.Empty, CRS.MESSAGE_CRS_SUCCESSFULLY_RESET) == MessageBoxResult.Yes)
            {
                _interProcessCommunicationService.StopIPCServer();
                NavigateToUnsubscribe();
            }
        }

        /// <summary>
        /// Any availability value other than UNAVAILABLE counts as connected.
        /// </summary>
        private bool IsInternetAvailable()
        {
            return _networkStatusHelperFunctions.InternetAvailable != InternetAvailability.UNAVAILABLE;
        }

        /// <summary>
        /// Codes passed to CRSException.Create so each renewal failure point can be told apart by
        /// its number.
        /// </summary>
        enum Errors
        {
            RENEWLICENSEASYNC_CURRENTACTIVATION_NULL_REFERENCE               = 50101,
            RENEWLICENSEASYNC_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE   = 50102,

            RENEWLICENSEASYNC_ARGUMENT_NULL_EXCEPTION  = 50103,
            RENEWLICENSEASYNC_FORMAT_EXCEPTION  = 50104,
            RENEWLICENSEASYNC_GENERAL_EXCEPTION                  = 50105
        }

        /// <summary>
        /// Validates the activation, then chooses online or offline renewal from the licence type,
        /// service reachability and stored licence status, asking the user where both are possible.
        /// </summary>
        internal async Task RenewLicenceAsync()
        {
            _logger.LogTrace("Executing {ClassName}::{AsyncMethodName}", nameof(LicenceManagementViewModel), nameof(RenewLicenceAsync));

            // These checks sit outside the try block, so their exceptions carry their own codes
            // and are not rewrapped with the general code.
            if (_activation == null)
            {
                throw CRSException.Create((int)Errors.RENEWLICENSEASYNC_CURRENTACTIVATION_NULL_REFERENCE, new Exception(nameof(_activation)));
            }
            if (_activation.SubscriptionInfo == null)
            {
                throw CRSException.Create((int)Errors.RENEWLICENSEASYNC_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE, new Exception(nameof(_activation.SubscriptionInfo)));
            }

            // Loaded outside the try block, so an exception from this call propagates without
            // being wrapped.
            var activationInfo = await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();
            var isSiteLicense = activationInfo.LicenseType == LicenseType.SITE;
            try
            {
                var isServiceReachable = await _checkFennozoServiceReachabilityBusinessService.ExecuteAsync("Subscription service");
                // Site licences can only renew online: reachable means online renewal, unreachable
                // means a dialog and no renewal.
                if (isSiteLicense)
                {
                    if (isServiceReachable)
                    {
                        _logger.LogInformation(
                            "{AsyncMethodName}:: Site license found, try online renewal",
                            nameof(RenewLicenceAsync));

                        await OnlineRenewAsync();
                    }
                    else
                    {
                        _logger.LogInformation(
                            "{AsyncMethodName}:: Site license found, but no internet. Failed to renew",
                            nameof(RenewLicenceAsync));

                        _notificationDialogService.ShowDialog(CRS.NO_INTERNET_CONNECTION, CRS.INTERNET_CONNECTION_IS_REQUIRED);
                    }
                }
                else if (isServiceReachable)
                {
                    _logger.LogInformation(
                        "{AsyncMethodName}:: Subscriptionservice is reachable",
                        nameof(RenewLicenceAsync));

                    // When the service is reachable and the licence is neither online nor offline,
                    // no branch runs and nothing happens.
                    if (IsOnlineLicence())
                    {
                        _logger.LogInformation(
                            "{AsyncMethodName}:: Online license found, try online renewal",
                            nameof(RenewLicenceAsync));

                        await OnlineRenewAsync();
                    }
                    else if (IsOfflineLicence())
                    {
                        _logger.LogInformation(
                            "{AsyncMethodName}:: Offline license found",
                            nameof(RenewLicenceAsync));

                        // Yes switches the offline licence to online renewal; any other answer
                        // goes to offline renewal.
                        if (MessageBox.Show($"{CRS.CURRENTLY_OFFLINE_ACTIVATED}{Environment.NewLine}{CRS.RENEW_ONLINE_SWITCH_OFFLINE_LICENSE_TO_ONLINE_QUESTION}", CRS.CRS_CAMELCASE, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            _logger.LogInformation(
                                "{AsyncMethodName}:: User selected online renewal of offline license",
                                nameof(RenewLicenceAsync));

                            await OnlineRenewAsync();
                        }
                        else
                        {
                            _logger.LogInformation(
                                "{AsyncMethodName}:: Offline renewal selected for offline license",
                                nameof(RenewLicenceAsync));

                            OfflineRenew();
                        }
                    }

                }
                else if (IsOnlineLicence())
                {
                    _logger.LogInformation(
                        "{AsyncMethodName}:: Subscriptionservice is not reachable, online license found",
                        nameof(RenewLicenceAsync));

                    // Yes renews offline; any other answer ends the method without renewing.
                    if (MessageBox.Show($"{CRS.NO_INTERNET_CONNECTION + Environment.NewLine + CRS.RENEW_OFFLINE_CONFIRM_QUESTION}", CRS.CRS_CAMELCASE, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        _logger.LogInformation(
                            "{AsyncMethodName}:: User selected offline renewal of online license",
                            nameof(RenewLicenceAsync));

                        OfflineRenew();
                    }
                }
                else
                {
                    _logger.LogInformation(
                        "{AsyncMethodName}:: Subscriptionservice is not reachable, offline license found",
                        nameof(RenewLicenceAsync));

                    // Reached when the service is unreachable and the licence is not online, which
                    // includes licences stored as neither online nor offline.
                    OfflineRenew();
                }
            }
            catch (ArgumentNullException argNullEx)
            {
                throw CRSException.Create((int)Errors.RENEWLICENSEASYNC_ARGUMENT_NULL_EXCEPTION, argNullEx);
            }
            catch (FormatException formatEx)
            {
                throw CRSException.Create((int)Errors.RENEWLICENSEASYNC_FORMAT_EXCEPTION, formatEx);
            }
            catch (CRSException)
            {
                throw;
            }catch(Exception ex) {
                throw CRSException.Create((int)Errors.RENEWLICENSEASYNC_GENERAL_EXCEPTION, ex);
            }
        }

        /// <summary>
        /// Marks the activation as offline for every licence type, but only SINGLESEAT licences are
        /// sent on to the offline single seat renewal screen; other types only have their source
        /// changed.
        /// </summary>
        internal void OfflineRenew()
        {
            _logger.LogTrace("Executing {ClassName}::{AsyncMethodName}", nameof(LicenceManagementViewModel), nameof(OfflineRenew));

            _activation.Source = Source.OFFLINE;
            if (_activation.SubscriptionInfo.LicenseType == LicenseType.SINGLESEAT)
            {
                _logger.LogInformation(
                    "{AsyncMethodName}:: Single seat license found, navigate to offline single seat renewal",
                    nameof(OfflineRenew));

                _crsMediatorService.Notify("GoToOfflineRenewalSingleseat", null);
            }
        }

        /// <summary>
        /// Renews through the online service. A null or empty result is success, leading to a
        /// reload, a preference update on edition change and the success screen; any other text,
        /// including whitespace, is passed on as a failure message.
        /// </summary>
        internal async Task OnlineRenewAsync()
        {
            _logger.LogTrace("Executing {ClassName}::{AsyncMethodName}", nameof(LicenceManagementViewModel), nameof(OnlineRenewAsync));

            // Product captured before renewal so it can be compared with the product after the
            // reload.
            var currentEdition = _activation.SubscriptionInfo.Product;
            var renewSubscriptionResult = await _activationHelperFunctions.RenewOnlineAsync();

            if (string.IsNullOrEmpty(renewSubscriptionResult))
            {
                _logger.LogInformation(
                    "{AsyncMethodName}:: Online renewal succesfull",
                    nameof(OnlineRenewAsync));

                // A nonzero return from the reload is turned into a CRSException with that same
                // code, and the success screen is not shown.
                var loadResult = await _activation.LoadSubscriptionInfo();
                if (loadResult != 0)
                {
                    throw CRSException.Create(loadResult);
                }

                if (IsEditionChanged(currentEdition, _activation.SubscriptionInfo.Product))
                {
                    _logger.LogInformation(
                        "{AsyncMethodName}:: Edition change detected",
                        nameof(OnlineRenewAsync));

                    // The new preferences are built from the renewed product alone and saved, so
                    // later loads use the new edition.
                    var preferences = _preferenceService.CreatePrefences(new CreatePreferenceInfo
                    {
                        Edition = _activation.SubscriptionInfo.Product
                    });

                    _preferenceService.Save(preferences);
                }

                _crsMediatorService.Notify("GoToRenewalSuccessful", null);
            }
            else
            {
                _logger.LogInformation(
                    "{AsyncMethodName}:: Online renewal failure. Resultmessage: {Environment}{RenewSubscriptionResult}",
                    nameof(OnlineRenewAsync),
                    Environment.NewLine,
                    renewSubscriptionResult);

                _crsMediatorService.Notify("GoToRenewalFailure", new FailedResultMessage() { Message = renewSubscriptionResult});
            }
        }

        private bool IsOnlineLicence()
        {
            // Reloads extranet info on every call; only the two online statuses count, so a
            // licence can be neither online nor offline.
            var extranetInfo = _extranetInfoService.Load();

            return extranetInfo.LocalLicenseStatus == Models.LicenseStatus.LICENCE_ACTIVATED_ONLINE
                   || extranetInfo.LocalLicenseStatus == Models.LicenseStatus.LICENCE_RENEWED_ONLINE;
        }

        private bool IsOfflineLicence()
        {
            // Mirrors IsOnlineLicence for the two offline statuses, also reloading extranet info
            // on each call.
            var extranetInfo = _extranetInfoService.Load();

            return extranetInfo.LocalLicenseStatus == Models.LicenseStatus.LICENCE_ACTIVATED_OFFLINE
                || extranetInfo.LocalLicenseStatus == Models.LicenseStatus.LICENCE_RENEWED_OFFLINE;
        }

        private bool IsEditionChanged(CRSProduct currentEdition, CRSProduct renewEdition)
        {
            return renewEdition != currentEdition;
        }
        
        /// <summary>
        /// Days left in a 30-day window after SubscriptionEndDate, truncated toward zero. For
        /// example, an end date 10.25 days ago gives 30 - 10.25 = 19.75, returned as 19; a date
        /// past the window gives a negative count.
        /// </summary>
        private int GetGracePeriodDaysLeft()
        {
            DateTime subscription = DateTime.MinValue;
            try {
                // DateTime.Parse reads the text with the current culture; a null or unreadable
                // value throws and is caught below.
                subscription = DateTime.Parse(SubscriptionEndDate);
            }
            catch (Exception) {
                _logger.LogError(
                    "{AsyncMethodName} :: Date can't be parsed, date is null or invalid",
                    nameof(GetGracePeriodDaysLeft));
            }

            // After a failed parse the date stays at DateTime.MinValue, so the result is a large
            // negative number rather than an exception.
            TimeSpan graceDays = (subscription.AddDays(30) - DateTime.Now);
            return (int)graceDays.TotalDays;
        }

        private void NavigateToViewLicenceAgreement()
        {
            // The document type is set before the notification so the viewer finds it when the
            // navigation runs.
            DocumentToOpen.FennozoDocTypeToOpen = FennozoDocType.LICENSE_AGREEMENT;
            _crsMediatorService.Notify("GoToDocumentViewer", null);
        }

        private void NavigateToMainMenu()
        {
            _crsMediatorService.Notify("GoToMainMenu", null);
        }

        private void NavigateToUnsubscribe()
        {
            // Sends the message stored by the most recent reset, or the null-object instance when
            // no reset has stored one.
            _crsMediatorService.Notify("GoToUnsubscribe", _resetResultMessage);
        }

        private void NavigateToUnsubscribeFailure()
        {
            // Carries the failure header and error text stored by ResetOnlineAndNavigationAsync to
            // the failure screen.
            _crsMediatorService.Notify("GoToUnsubscribeFailure", _resetResultMessage);
        }

    }
}
