using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Models.StartArguments;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.BusinessServices;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRS.Windows.Services.Schedulers;
using com.fennozo.CRS.Windows.Services.Update.Software;
using com.fennozo.CRS.Windows.Services.Update.Software.Models;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using com.fennozo.DrasaZo.Models;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public class StartupViewModel : ViewModelBase
    {
        private enum Errors
        {
            /// <summary>
            /// These values are the codes passed to CRSException.Create by
            /// HasFullDatabaseInstalledAsync.
            /// </summary>
            HASFULLDATABASEINSTALLEDASYNC_SUBSCRIPTIONINFO_NULL_ARG = 38801,
            HASFULLDATABASEINSTALLEDASYNC_GENERAL_EXCEPTION = 38802,
        }

        readonly ILogger<StartupViewModel> _logger;
        readonly IActivationHelperFunctions _activationHelperFunctions;
        readonly IDataInfoHelperFunctions _dataInfoHelperFunctions;
        readonly IConfigServiceHelperFunctions _configServiceHelperFunctions;
        readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
        readonly IBackgroundDataSchedulerBusinessService _backgroundDataSchedulerBusinessService;
        readonly ICRSIdentificationCodeService _identificationCodeService;
        readonly IProcessDownloadDataBusinessService _processDownloadDataBusinessService;
        readonly INetworkStatusHelperFunctions _networkStatusHelperFunctions;
        readonly ICheckDownloadDataBusinessService _checkDownloadDataBusinessService;
        readonly ICRSMediatorService _crsMediatorService;
        readonly ICRSPreferenceService _preferenceService;
        readonly INotificationDialogService _notificationDialogService;
        readonly IStartupUriService _startupUriService;
        readonly IDeviceHelperFunctions _deviceHelperFunctions;
        readonly IDeviceInfo _deviceInfo;
        readonly IDataAccessServiceRouter _dataAccessService;
        readonly IAvailableSoftwareUpdateService _availableSoftwareUpdateService;
        private string _status;
        private bool _firstLoadAfterActivation;
        private string _logoImageSource;
        private double _logoImageHeight;
        private bool _showProgress = true;
        private CRSPreferences _preferences;
        private Progress<string> _progressStatus;
        private bool _ignoreStartupArguments;
        private ResourceDictionary _startUpStyles;
        private ResourceDictionary _startUpImages;

        public StartupViewModel(ILogger<StartupViewModel> logger,
            ICRSPreferenceService preferenceService,
            IActivationHelperFunctions activationFunctions,
            IDataInfoHelperFunctions dataInfoHelperFunctions,
            IConfigServiceHelperFunctions configServiceHelperFunctions,
            ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService,
            IBackgroundDataSchedulerBusinessService backgroundDataSchedulerBusinessService,
            ICRSIdentificationCodeService identificationCodeService,
            IProcessDownloadDataBusinessService processDownloadDataBusinessService,
            INetworkStatusHelperFunctions networkStatusHelperFunctions,
            ICheckDownloadDataBusinessService checkDownloadDataBusinessService,
            ICRSMediatorService crsMediatorService,
            INotificationDialogService notificationDialogService,
            IStartupUriService startupUriService,
            IDeviceHelperFunctions deviceHelperFunctions,
            IDeviceInfo deviceInfo,
            IDataAccessServiceRouter dataAccessService,
            IAvailableSoftwareUpdateService availableSoftwareUpdateService)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
            this._dataInfoHelperFunctions = dataInfoHelperFunctions ?? throw new ArgumentNullException(nameof(dataInfoHelperFunctions));
            this._preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            this._configServiceHelperFunctions = configServiceHelperFunctions ?? throw new ArgumentNullException(nameof(configServiceHelperFunctions));
            this._checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
            this._backgroundDataSchedulerBusinessService = backgroundDataSchedulerBusinessService ?? throw new ArgumentNullException(nameof(backgroundDataSchedulerBusinessService));
            this._identificationCodeService = identificationCodeService ?? throw new ArgumentNullException(nameof(identificationCodeService));
            this._processDownloadDataBusinessService = processDownloadDataBusinessService ?? throw new ArgumentNullException(nameof(processDownloadDataBusinessService));
            this._networkStatusHelperFunctions = networkStatusHelperFunctions ?? throw new ArgumentNullException(nameof(networkStatusHelperFunctions));
            this._checkDownloadDataBusinessService = checkDownloadDataBusinessService ?? throw new ArgumentNullException(nameof(checkDownloadDataBusinessService));
            this._crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            this._notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            this._startupUriService = startupUriService ?? throw new ArgumentNullException(nameof(startupUriService));
            this._deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            this._deviceInfo = deviceInfo ?? throw new ArgumentNullException(nameof(deviceInfo));
            this._dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
            this._availableSoftwareUpdateService = availableSoftwareUpdateService ?? throw new ArgumentNullException(nameof(availableSoftwareUpdateService));

            // RelayCommand takes an Action, so this async lambda runs as async void. An exception
            // escaping loadDataAsync is not returned to the command. It is rethrown on the
            // synchronization context that was current when the command executed.
            this.LoadingCommand = new RelayCommand(async () => await this.loadDataAsync());
            double mediumLogo = 1.5;
            this.LogoImageSource = Constants.LOGOIMAGESOURCE_OEM;
            // A medium logo is 100 × 1.5 = 150 units high.
            this.LogoImageHeight = 100 * mediumLogo;
        }

        /// <summary>
        /// Gets or sets whether the first load is after the acivation screen
        /// </summary>
        public bool FirstLoadAfterActivation
        {
            get { return _firstLoadAfterActivation; }
            set { this.Set(ref _firstLoadAfterActivation, value); }
        }
        /// <summary>
        /// Gets or sets the current status of loading process
        /// </summary>
        public string Status
        {
            get { return _status; }
            set { this.Set(ref _status, value); }
        }
        /// <summary>
        /// Gets or sets the logo image source
        /// </summary>
        public string LogoImageSource
        {
            get { return _logoImageSource; }
            set { Set(ref _logoImageSource, value); }
        }
        /// <summary>
        /// Gets or sets the logo image height
        /// </summary>
        public double LogoImageHeight
        {
            get { return _logoImageHeight; }
            set { Set(ref _logoImageHeight, value); }
        }
        /// <summary>
        /// Gets or sets wether the progress display should be shown
        /// </summary>
        public bool ShowProgress
        {
            get { return _showProgress; }
            set { Set(ref _showProgress, value); }
        }
        public RelayCommand LoadingCommand { get; set; }
        /// <summary>
        /// Gets or sets whether the application was maximized last time it was open.
        /// </summary>
        public bool Maximized { get; set; }

        /// <summary>
        /// Begins the sequence to load CRS
        /// </summary>
        /// <remarks>
        /// Note: The sequence here is strict as some aspects of it use data that is set in previous operations.
        /// Feel free to change with caution.
        /// </remarks>
        /// <returns>An awaitable task</returns>
        private async Task loadDataAsync()
        {
            // The whole sequence runs off the UI thread. Anything that creates or shows a UI
            // element must therefore go through Application.Current.Dispatcher.Invoke, as setTheme
            // and the dialog calls do.
            await Task.Run(async () =>
            {
                this.Status = Resource.STATUS_STARTING;
                this._progressStatus = new Progress<string>();
                // Progress<T> captures the synchronization context current when it is constructed.
                // Inside Task.Run there is none, so this handler runs on thread-pool threads.
                // Reports may therefore arrive out of order or after the awaited call has
                // returned.
                this._progressStatus.ProgressChanged += this.onProgressStatusUpdated;
                // Preferences must be loaded first, because theme, window state and language all
                // read them.
                this._preferences = this._preferenceService.Load();
                this.setTheme();
                this.Maximized = this._preferences.StartupMaximized;
                // first operation: loads data files into the application so the remainder of the operations have a data source to work with
                await this._dataInfoHelperFunctions.LoadDataAsync(this._progressStatus);
                this.setApplicationLanguage();
                this.Status = Resource.LOADING_CRS_SUBSCRIPTION_DATA;
                await this._activationHelperFunctions.TryAutoRenewOnlineAsync();
                // load the current activation: this will set whether the required mode to start CRS is set to setup.
                await this._activationHelperFunctions.LoadActivationAsync(this._preferences);
                // This must follow LoadActivationAsync, which fills the SubscriptionInfo used to
                // scope error reports.
                SentryService.SetScope(this._activationHelperFunctions.Activation.SubscriptionInfo);

                LicenseValidity currentLicenseValidity = await this._activationHelperFunctions.GetLicenseValidity();

                // An expired licence goes straight to licence management. Pre-config, activation,
                // update checks and startup URI processing are all skipped, and AppInitialized is
                // not set.
                if (currentLicenseValidity == LicenseValidity.EXPIRED)
                {
                    this.showLicenceManagement();
                }
                else
                {

                    bool hasUpdatedPreconfigAvailable = await this._activationHelperFunctions.UpdatedHasPreConfigAsync();
                    // A pre-config update is attempted only when the current subscription has a
                    // pre-config and the service reports an updated one.
                    if ((bool)this._activationHelperFunctions.Activation.SubscriptionInfo?.HasPreConfig == true &&
                        hasUpdatedPreconfigAvailable)
                    {
                        await this.TryUpdatePreConfigAsync();
                    }

                    // Preferences are reloaded because a pre-config update may have changed them.
                    // Theme, window state and language are then applied again from the new values.
                    this._preferences = this._preferenceService.Load();
                    this.setTheme();
                    // The old value is the state read at the start and the new value is the
                    // reloaded preference. Listeners can therefore react to a change made by the
                    // pre-config.
                    this.MessengerInstance.Send(new PropertyChangedMessage<bool>(this.Maximized, this._preferences.StartupMaximized, nameof(this.Maximized)));
                    this.setApplicationLanguage();

                    // the following two steps will be required to call headless CRS as the activation will always be checked in the setup or if the environemnt config is set to OEM in the environment.
                    // triggers activation and pre-configs
                    await this.CheckProductActivationAsync();
                    MainViewModel.AppInitialized = true; // MainViewModel should only use Commands if is initialised (in order to avoid the application being perma-locked due to a commmand in the BusyIndicator.IsBusy property)
                                                         // once activation & pre-configs are complete, we can check if we need to show activation (activation mode setpup)
                    if (this._activationHelperFunctions.RequireActivation)
                    {
                        // This stops a later run of the sequence from processing command-line URIs
                        // while activation is still pending.
                        this._ignoreStartupArguments = true;
                        this.showAppModeSelection();
                    }
                    else
                    {
                        bool navigateToMainMenu = true;
                        // With an online database source only the software update is checked.
                        // There is no local data to update. If the update service is unreachable,
                        // startup continues to the main menu.
                        if (this._preferences.DatabaseSource == DatabaseSource.Online && this._preferences.DataUpdateMode == DataUpdateMode.Startup)
                        {
                            if (await this.isUpdateServiceReachableAsync())
                            {
                                this.Status = Resource.CHECK_FOR_UPDATES;
                                navigateToMainMenu = await this.CheckAndUpdateCrsSoftwareAsync();
                            }
                        }
                        else if (this._preferences.DataUpdateMode == DataUpdateMode.Startup && await this.HasFullDatabaseInstalledAsync(this._activationHelperFunctions.Activation.SubscriptionInfo))
                        {
                            this.Status = Resource.CHECK_FOR_UPDATES;
                            try
                            {
                                navigateToMainMenu = await this.HandleOnlineUpdatesAsync();
                            }
                            catch (Exception ex)
                            {
                                // Update errors are logged and swallowed. navigateToMainMenu then
                                // stays true, so startup still reaches the main menu.
                                this._logger.LogError(ex.Message, ex);
                            }
                            this.Status = Resource.NO_UPDATES_AVAILABLE;
                        }
                        else if (this._preferences.DataUpdateMode == DataUpdateMode.Scheduled && this._preferences.DatabaseSource != DatabaseSource.Online)
                        {
                            // The scheduler is started only for scheduled updates against a
                            // non-online database source.
                            this._backgroundDataSchedulerBusinessService.StartScheduler();
                        }

                        // This runs on every non-expired, already-activated path, before any
                        // navigation.
                        await this._activationHelperFunctions.UpdateClientInfoExtranet();

                        if (navigateToMainMenu)
                        {
                            // Moved up to here so application allows PService to start up the first Bridge device code on first start up.
                            // if require activation is false (user was activated and already has subscription info, but config may need to be renewed).
                            if (!this._ignoreStartupArguments && this.TryGetStartupUri(Environment.GetCommandLineArgs(), out Uri startupUri))
                            {
                                string errorMessage = string.Empty;
                                // Validation fills errorMessage and checks the URI against the
                                // activated product. An invalid URI reports the message and then
                                // falls back to the main menu.
                                if (CRSGlobals.Constants.StartupUri.ValidateStartupUri(startupUri.ToString(), out errorMessage, this._activationHelperFunctions.Activation.SubscriptionInfo.Product))
                                {
                                    await this._startupUriService.ProcessStartUpUriAsync(startupUri);
                                }
                                else
                                {
                                    // The dialog is created on the UI thread because this code
                                    // runs on a pool thread.
                                    Application.Current.Dispatcher.Invoke(() => this._notificationDialogService.ShowDialog(Resource.ERROR_INFORMATION, errorMessage + Environment.NewLine + Resource.CONTACT_SYS_ADMIN_IF_ERROR_PERSISTS, false, true, true, false));
                                    this.showMainMenu();
                                }
                                // This marks the URI as consumed whether it was processed or
                                // rejected.
                                this._ignoreStartupArguments = true;
                            }
                            else
                            {
                                this.showMainMenu();
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Sets whether the activation finished succesfully
        /// </summary>
        public void SetActivationFinishedSuccessfully(object args)
        {
            // A null or non-bool argument is ignored, and FirstLoadAfterActivation keeps its
            // value.
            if (args is bool)
            {
                bool firstLoadAfterActivation = (bool)args;
                this.FirstLoadAfterActivation = firstLoadAfterActivation;
            }
        }

        /// <summary>
        /// Tries to update the pre-config from the service
        /// </summary>
        /// <returns>Awaitable task</returns>
        private async Task TryUpdatePreConfigAsync()
        {
            bool configInstalled = false;
            try
            {
                // Any exception is logged and leaves configInstalled false, so this method never
                // throws from the check.
                configInstalled = await this._configServiceHelperFunctions.CheckConfigurationAsync(this._activationHelperFunctions.Activation, this._activationHelperFunctions.RequireActivation, this._progressStatus, false);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex.Message, ex);
            }

            // No dialog is shown when an earlier config file exists locally. That file is used
            // silently, even if the download failed or threw.
            if (!configInstalled && !this._configServiceHelperFunctions.LocalConfigFileExist())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this._notificationDialogService.ShowDialog(Resource.MSG_NO_PRECONFIG_FOUND, Resource.PRECONFIG_DOWNLOAD_FAILURE, true, false, true, false);
                });
            }
        }

        /// <summary>
        /// Currently used arguments only apply to downloading a db, but this can be expanded in the future as more args have been predicted (like running CRS silently).
        /// </summary>
        /// <param name="arguments">Arguments passed by the installer application.</param>
        /// <param name="startupUri">An URI that is created from the argument string.</param>
        /// <returns>True if the arguments are valid, false otherwise.</returns>
        private bool TryGetStartupUri(string[] arguments, out Uri startupUri)
        {
            bool WellFormedUriString(string arg)
            {
                return Uri.IsWellFormedUriString(arg, UriKind.Absolute);
            }

            // see if our argument is included in the string
            string filteredStringArg = arguments.FirstOrDefault(WellFormedUriString);
            
            // An empty array or no matching argument returns false with a null startupUri.
            bool hasValidStartupUri = filteredStringArg != null;
            startupUri = hasValidStartupUri ? new Uri(filteredStringArg, UriKind.Absolute) : null;

            return hasValidStartupUri;
        }
        
        /// <summary>
        /// Handles updates
        /// </summary>
        /// <returns>Task that can be awaited with whether to navigate to main menu as result</returns>
        private async Task<bool> HandleOnlineUpdatesAsync()
        {
            bool navigateToMainMenu = true;
            // update check for both checks
            if (await this.isUpdateServiceReachableAsync())
            {
                navigateToMainMenu = await this.CheckAndUpdateCrsSoftwareAsync();
                // This short-circuits. Once a software update download has taken over navigation,
                // the data update check is skipped.
                navigateToMainMenu = navigateToMainMenu && await this.CheckAndInstallDataUpdatesAsync();
            }
            return navigateToMainMenu;
        }
        /// <summary>
        /// Checks whether there are data updates, and prompts the user to install them
        /// </summary>
        /// <returns>Task that can be awaited with whether to navigate to main menu as result</returns>
        private async Task<bool> CheckAndInstallDataUpdatesAsync()
        {
            // since we can't show this message before going into the main menu, we'll have to redirect it here.
            if (!await this.isUpdateServiceReachableAsync())
            {
                this.showDownload();
                return false;
            }

            return await this.CheckForDataUpdatesAsync();
        }

        /// <summary>
        /// Checks if the software can be updated
        /// </summary>
        /// <returns>Task that can be awaited with whether to navigate to main menu as result</returns>
        private async Task<bool> CheckAndUpdateCrsSoftwareAsync()
        {
            bool navigateToMainMenu = true;
            // When app updates are disabled, no check is made and the result is true.
            if (this._preferences.AppUpdatesEnabled)
            {
                (IProgress<DownloadStatusReport> statusReportProgress, CancellationTokenSource cancellationTokenSource) = this.InitialiseProgressReporting();
                // The same token source and progress reporter are used for both the update lookup
                // and the download.
                navigateToMainMenu = await this.CheckAndDownloadSoftwareUpdateAsync(cancellationTokenSource, statusReportProgress);
            }

            return navigateToMainMenu;
        }

        /// <summary>
        /// Checks if there are any updates available, and asks the user to commence the download if necessary.
        /// </summary>
        /// <returns>Task that can be awaited with whether to navigate to main menu as result</returns>
        private async Task<bool> CheckForDataUpdatesAsync()
        {
            bool navigateToMainMenu = true;

            // get the update type available
            DataUpdateType dataUpdateType = await this.GetDataUpdateTypeAsync();

            // handle message and type of update
            if (dataUpdateType != DataUpdateType.NoUpdate)
            {
                // A fresh activation is read from the offline XML store with freshly loaded
                // preferences. It does not reuse the in-memory activation held by
                // _activationHelperFunctions.
                IActivation currentActivation = this._activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.OFFLINE, this._preferenceService.Load());
                await currentActivation.LoadSubscriptionInfo();

                MessageBoxResult response = MessageBoxResult.No;
                // With an unknown licence type on the first startup day and no valid data files,
                // the prompt is skipped and the download is forced.
                if (currentActivation.SubscriptionInfo.LicenseType == LicenseType.UNKNOWN && HelperFunctions.ActivationHelperFunctions.IsFirstStartupDay(DateTime.Now.Date) && !this._dataInfoHelperFunctions.ValidDataFiles)
                {
                    response = MessageBoxResult.Yes;
                }
                else
                {
                    response = this.ShowDataUpdateMessage(dataUpdateType);
                }

                if (response == MessageBoxResult.Yes)
                {
                    navigateToMainMenu = false;
                    showDownload();
                }
            }

            return navigateToMainMenu;
        }

        /// <summary>
        /// Checks and downloads software update if available
        /// </summary>
        private async Task<bool> CheckAndDownloadSoftwareUpdateAsync(CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReportProgress)
        {
            bool navigateToMainMenu = true;
            CheckSoftwareUpdateResult softwareUpdateResult = await this._availableSoftwareUpdateService.GetAvailableSoftwareUpdate(cancellationTokenSource);
            // A null result is treated as no update available.
            if (softwareUpdateResult?.SoftwareUpdateAvailable == true)
            {
                if (this.showSoftwareUpdateMessage(softwareUpdateResult.SoftwareRelease) == MessageBoxResult.Yes)
                {
                    // The download proceeds only on a high-bandwidth connection or when mobile
                    // data is allowed. Otherwise a warning is shown and startup continues to the
                    // main menu.
                    if(_networkStatusHelperFunctions.BandWidth == ConnectivityLevel.HIGH_BANDWIDTH || _preferences.MobileDataEnabled)
                    {
                        // After a software download starts, startup no longer navigates to the
                        // main menu.
                        navigateToMainMenu = false;
                        await this._processDownloadDataBusinessService.ExecuteAsync([softwareUpdateResult.SoftwareUpdateFile], softwareUpdateResult.SoftwareRelease, cancellationTokenSource, statusReportProgress);
                        // The configuration is checked again after the download, this time with
                        // the last argument true.
                        await this._configServiceHelperFunctions.CheckConfigurationAsync(this._activationHelperFunctions.Activation, this._activationHelperFunctions.RequireActivation, this._progressStatus, true);
                    }
                    else
                    {
                        MessageBox.Show($"{Resource.DOWNLOAD_NOT_ALLOWED_MOBILE_CONNECTION:G}{Environment.NewLine:G}{Resource.CHECK_CRS_PREFERENCES:G}", Resource.AVAILABLE_UPDATES, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }

            return navigateToMainMenu;
        }
        /// <summary>
        /// Inistialsie the objects for reporting progress
        /// </summary>
        /// <return>Progress object and cancellation token source object</return>
        private (IProgress<DownloadStatusReport>, CancellationTokenSource) InitialiseProgressReporting()
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            return (new Progress<DownloadStatusReport>((DownloadStatusReport p) =>
            {
                // Each report replaces Status. Error details are only logged here, unlike
                // GetDataUpdateTypeAsync, which also shows them.
                this.Status = p.Report;
                if (p.IsErrorInfoAvailable)
                {
                    this._logger.LogError(p.ErrorInfo.ToString());
                }
            }), cancellationTokenSource);
        }

        /// <summary>
        /// Shows the message depending on different types of update that have taken place.
        /// </summary>
        /// <param name="dataUpdateType"></param>
        /// <returns>The message result from their selection</returns>
        private MessageBoxResult ShowDataUpdateMessage(DataUpdateType dataUpdateType)
        {
            MessageBoxResult messageBoxResult = MessageBoxResult.No;
            // The decision table works as follows. A FullRelease prompts an administrator. An
            // Update prompts unless the startup message is suppressed. A FullRelease for a
            // non-administrator shows information only and returns No. A suppressed Update returns
            // Yes without a prompt, so the download starts silently.
            if ((dataUpdateType == DataUpdateType.FullRelease && this._deviceHelperFunctions.IsUserAdministrator()) ||
                        (dataUpdateType == DataUpdateType.Update && !this._preferences.SuppressStartupDataUpdateMessage))
            {
                string message = Resource.ONE_OR_MORE_UPDATES_AVAILABLE + Environment.NewLine + Resource.DOWNLOAD_UPDATES_NOW;
                //have to put this in ui thread because it comes from here - creating a UI component from a different thread in initialising CRS doesn't always successfully create and perform
                Application.Current.Dispatcher.Invoke(() =>
                {
                    messageBoxResult = this._notificationDialogService.ShowDialog(Resource.CRS_CAMELCASE, message, true, true, false, false);
                });
            }
            else if ((dataUpdateType == DataUpdateType.FullRelease && !this._deviceHelperFunctions.IsUserAdministrator()))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this._notificationDialogService.ShowDialog(Resource.AVAILABLE_UPDATES, Resource.MESSAGE_NEW_FULL_DATABASE, denyButton: false);
                });
            }
            else if (dataUpdateType == DataUpdateType.Update && this._preferences.SuppressStartupDataUpdateMessage)
            {
                messageBoxResult = MessageBoxResult.Yes;
            }
            return messageBoxResult;
        }

        /// <summary>
        /// Tell navigator to show main menu
        /// </summary>
        private void showMainMenu()
        {
            this._crsMediatorService.Notify("GoToMainMenu", FirstLoadAfterActivation);
        }
        /// <summary>
        /// Tell navigator to show app mode selection screen
        /// </summary>
        private void showAppModeSelection()
        {
            this._crsMediatorService.Notify("GoToAppmodeSelection", null);
        }
        /// <summary>
        /// Tell navigator to show download screen
        /// </summary>
        private void showDownload()
        {
            this._crsMediatorService.Notify("GoToDownload", new DownloadViewModelStartArguments() { CheckedForUpdatesOnStartup = true });
        }
        /// <summary>
        /// Tell navigator to show LicenseManagement
        /// </summary>
        private void showLicenceManagement()
        {
            this._crsMediatorService.Notify("GoToLicenceManagement", null);
        }
        /// <summary>
        /// Checks whether download service is reachable
        /// </summary>
        private async Task<bool> isUpdateServiceReachableAsync()
        {
            // The same service name is used for every update reachability check in this class.
            return await this._checkFennozoServiceReachabilityBusinessService.ExecuteAsync("Update + KB service");
        }
        /// <summary>
        /// Displays the message if there are available software updates.
        /// </summary>
        /// <param name="softwareVersion">softwareVersion</param>
        /// <returns>MessageBoxResult.Yes for yes and MessageBoxResult.No for no</returns>
        private MessageBoxResult showSoftwareUpdateMessage(string softwareVersion)
        {
            MessageBoxResult result = MessageBoxResult.No;
            if (this._deviceHelperFunctions.IsUserAdministrator())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    result = this._notificationDialogService.ShowDialog(Resource.CRS_CAMELCASE, string.Format(Resource.SW_UPDATE_VERSION_AVAILABLE, softwareVersion) + Environment.NewLine + Resource.DOWNLOAD_UPDATES_NOW, true, true, false, false);
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    result = this._notificationDialogService.ShowDialog(Resource.CRS_CAMELCASE,
                        string.Format(Resource.SW_UPDATE_VERSION_AVAILABLE, softwareVersion) + Environment.NewLine +
                        string.Format(Resource.MESSAGE_NEW_SOFTWARE_UPDATE, softwareVersion),
                        denyButton: false);
                });
            }

            return result;
        }

        /// <summary>
        /// This asks the download check service which kind of data update is available. The default
        /// is NoUpdate.
        /// </summary>
        private async Task<DataUpdateType> GetDataUpdateTypeAsync()
        {
            CancellationTokenSource tokenSource = null;
            ICheckDatabaseUpdateResultModel checkResult = null;
            DataUpdateType dataUpdateType = DataUpdateType.NoUpdate;
            Progress<DownloadStatusReport> progress = new Progress<DownloadStatusReport>((DownloadStatusReport p) =>
            {
                this.Status = p.Report;
                if (p.IsErrorInfoAvailable)
                {
                    string errorMessage = p.ErrorInfo.ToString();
                    _logger.LogError(errorMessage);
                    // The error text replaces the report text, so the user sees the failure rather
                    // than the last progress message.
                    this.Status = errorMessage;
                }
            });

            tokenSource = new CancellationTokenSource();
            checkResult = await this._checkDownloadDataBusinessService.ExecuteAsync(tokenSource, progress);

            // A full release takes precedence when both a full release and a database update are
            // flagged.
            if (checkResult.FullReleaseUpdateAvailable)
            {
                dataUpdateType = DataUpdateType.FullRelease;
            }
            else if (checkResult.DatabaseUpdateAvailable)
            {
                dataUpdateType = DataUpdateType.Update;
            }

            return dataUpdateType;
        }

        /// <summary>
        /// A null subscription raises a CRSException with its own code before any data file check
        /// runs.
        /// </summary>
        private async Task<bool> HasFullDatabaseInstalledAsync(SubscriptionInfo subscriptionInfo)
        {
            if (subscriptionInfo == null)
                throw CRSException.Create((int)Errors.HASFULLDATABASEINSTALLEDASYNC_SUBSCRIPTIONINFO_NULL_ARG);

            bool mustInstallFullDatabase = false;
            try
            {

                await _dataInfoHelperFunctions.CheckDataFilesAsync(subscriptionInfo);
                // The result follows ValidDataFiles after the check. It is true when the data
                // files for this subscription are valid, whatever the local variable name
                // suggests.
                if (this._dataInfoHelperFunctions.ValidDataFiles)
                {
                    mustInstallFullDatabase = true;
                }
            }
            catch (CRSException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw CRSException.Create((int)Errors.HASFULLDATABASEINSTALLEDASYNC_GENERAL_EXCEPTION, e);
            }

            return mustInstallFullDatabase;
        }

        private void setApplicationLanguage()
        {
            // The CultureInfo constructor throws for an unrecognised culture name.
            // Resource.Culture is set first so the translation service receives the same culture.
            Resource.Culture = new System.Globalization.CultureInfo(this._preferenceService.ConvertCRSLocaleToCultureInfoString(this._preferences.CRS_Language));
            TranslationService.GetInstance(Resource.Culture).UpdateCulture(Resource.Culture);
        }

        /// <summary>
        /// Triggers activation based on offline or online state
        /// </summary>
        /// <returns></returns>
        private async Task CheckProductActivationAsync()
        {
            // when activation is needed, load the existing config files to be used by the steps that follow, as we don't start at bridge
            if (this.IsActivationNeeded())
            {
                // A blank licence code means no activation is attempted and no failure is shown.
                string licenseCode = this._configServiceHelperFunctions.LicenseCode;

                if (!string.IsNullOrWhiteSpace(licenseCode))
                {
                    bool serviceIsReachable = await this._checkFennozoServiceReachabilityBusinessService.ExecuteAsync("Subscription service");
                    // Online activation needs both the preference and a reachable service.
                    // Otherwise the offline path uses the config values.
                    bool canActivateOnline = this._preferences.OnlineServicesEnabled && serviceIsReachable;

                    if (canActivateOnline)
                    {
                        await this.ActivateOnlineAsync(licenseCode);
                    }
                    else
                    {
                        await this.ActivateOfflineAsync(licenseCode);
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether activation is required.
        /// </summary>
        /// <returns>True if activation is required, false otherwise.</returns>
        private bool IsActivationNeeded()
        {
            // A missing SubscriptionInfo or AppMode means no activation.
            if (this._activationHelperFunctions.Activation.SubscriptionInfo?.AppMode == null)
                return false;

            SubscriptionInfo info = this._activationHelperFunctions.Activation.SubscriptionInfo;
            // This switch has side effects as well as a result. Both activation cases call
            // LoadConfigFiles, which loads the local config that later supplies LicenseCode,
            // Organisation and OfflineActivationCode. A FULL app mode needs activation only when
            // RequireActivation is set.
            return info.AppMode switch
            {
                // Create Activation for Initial Setup
                AppMode.APPMODE_CRS_UNKNOWN => this.LoadConfigFiles(),

                // Create Activation for OEM Layer 6
                AppMode.APPMODE_CRS_FULL when this._activationHelperFunctions.RequireActivation => this.LoadConfigFiles(),

                // Default: No Activation Needed
                _ => false,
            };
        }

        private bool LoadConfigFiles()
        {
            // The && short-circuits, so LoadLocalConfig is called only when the file exists. The
            // result is false when the file is missing or fails to load.
            return this._configServiceHelperFunctions.LocalConfigFileExist() && this._configServiceHelperFunctions.LoadLocalConfig();
        }

        private async Task ActivateOnlineAsync(string licenseCode)
        {
            this.Status = Resource.ACTIVATION_HEADER_ACTIVATE_ONLINE + "...";

            // Create the activation code to start activation.
            ActivationInformation activationInformation = await this._activationHelperFunctions.GenerateActivationInformationAsync(licenseCode, CRSProduct.CRS_PRODUCTID_UKNOWN, DateTime.MinValue, buildType: GetCrsBuildType(), string.Empty);
            // A null or empty result from online activation means success. Any other text counts
            // as failure.
            if (string.IsNullOrEmpty(await this._activationHelperFunctions.ActivateOnlineLicenseAsync(this._activationHelperFunctions.Activation, activationInformation, this._preferences)))
            {
                await this.CheckSoftwareConfigurationsAsync();
            }
            else
            {
                await this.ShowFailedActivationAsync();
            }
        }

        private async Task ActivateOfflineAsync(string licenseCode)
        {
            string organizationName = this._configServiceHelperFunctions.Organisation;
            string offlineActivationCode = this._configServiceHelperFunctions.OfflineActivationCode;

            // Offline activation needs both the code and the organisation. If either is blank, the
            // failure is shown without calling the activation service.
            if (string.IsNullOrWhiteSpace(offlineActivationCode) || string.IsNullOrWhiteSpace(organizationName))
            {
                await this.ShowFailedActivationAsync();
                return;
            }

            ActivationInformation activationInformation = new()
            {
                Organisation = organizationName,
                CompleteActivationCode = offlineActivationCode,
                BuildType = GetCrsBuildType(),
                IDCode = this._identificationCodeService.CreateIdCode(licenseCode, FPType.UNKNOWN)
            };

            // The source is set to offline before the activation call that uses this object.
            this._activationHelperFunctions.Activation.Source = Source.OFFLINE;

            // A return value of 0 means the offline activation succeeded.
            if (await this._activationHelperFunctions.ActivateOfflineSiteLicenseAsync(this._activationHelperFunctions.Activation, activationInformation) == 0)
            {
                await CheckSoftwareConfigurationsAsync();
            }
            else
            {
                await ShowFailedActivationAsync();
            }
        }

        private CRSBuildType GetCrsBuildType()
        {
            return CRSBuildType.Standard;
        }

        /// <summary>
        /// Sets the theme for the window background, base style and logo
        /// </summary>
        private void setTheme()
        {
            // Resource dictionaries are UI objects, and this method is called from the background
            // sequence.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The dictionaries added by the previous call are removed first. setTheme runs
                // twice during startup (before and after a pre-config update), and without the
                // removal the themes would stack in MergedDictionaries.
                if (this._startUpStyles != null)
                    Application.Current.Resources.MergedDictionaries.Remove(this._startUpStyles);
                if (this._startUpImages != null)
                    Application.Current.Resources.MergedDictionaries.Remove(this._startUpImages);
                ResourceDictionary startUpStyles = Application.LoadComponent(new Uri(this._preferences.DarkMode ? "\\Styles\\Styles.Dark.xaml" : "\\Styles\\Styles.White.xaml", UriKind.Relative)) as ResourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(startUpStyles);
                ResourceDictionary startUpImages = Application.LoadComponent(new Uri(this._preferences.DarkMode ? "\\Images\\Images.Dark.xaml" : "\\Images\\Images.xaml", UriKind.Relative)) as ResourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(startUpImages);
                this._startUpStyles = startUpStyles;
                this._startUpImages = startUpImages;
                // The static constant is overwritten. Its value, including the one the constructor
                // reads, reflects the last theme applied in this process.
                Constants.LOGOIMAGESOURCE_OEM = this._preferences.DarkMode ? "/Images/logowhiteLarge.png" : "/Images/logoLarge.png";
                this.LogoImageSource = Constants.LOGOIMAGESOURCE_OEM;
            });
        }

        /// <summary>
        /// Sets the status message from a progress update
        /// </summary>
        /// <param name="o">Unused sender object</param>
        /// <param name="report">The progress report message</param>
        private void onProgressStatusUpdated(object o, string report)
        {
            this.Status = report;
        }

        private async Task CheckSoftwareConfigurationsAsync()
        {
            this.Status = Resource.ACTIVATION_RESULT_HEADER_SUCCESS;
            // The delays keep each message visible: 1 s for success, then 2 s for the end date,
            // and 2 s more after a successful config check.
            await Task.Delay(1000);
            this.Status = string.Format(Resource.ACTIVATION_RESULT_SUBSCRIPTION_END_DATE, this._activationHelperFunctions.Activation.SubscriptionInfo.EndDate);
            await Task.Delay(2000);

            // Data files are checked against the newly activated subscription before the
            // configuration is checked.
            await this._dataInfoHelperFunctions.CheckDataFilesAsync(this._activationHelperFunctions.Activation.SubscriptionInfo, this._progressStatus);

            if (await this._configServiceHelperFunctions.CheckConfigurationAsync(this._activationHelperFunctions.Activation, this._activationHelperFunctions.RequireActivation, this._progressStatus, false))
            {
                // Preferences are reloaded because installing the config may change them,
                // including the language.
                this._preferences = this._preferenceService.Load();
                Resource.Culture = new System.Globalization.CultureInfo(this._preferenceService.ConvertCRSLocaleToCultureInfoString(this._preferences.CRS_Language));

                await Task.Delay(2000);
            }
        }

        /// <summary>
        /// A failure only shows the status for 2 s. It does not throw, and the caller's sequence
        /// continues.
        /// </summary>
        private async Task ShowFailedActivationAsync()
        {
            this.Status = Resource.ACTIVATION_RESULT_HEADER_FAILED;

            await Task.Delay(2000);
        }

        private void ShowVMWarning()
        {
            if (this._notificationDialogService.ShowDialog(Resource.QUIT, Resource.APP_RUNNING_ON_VM_WARNING, true, false, true, false) == MessageBoxResult.Yes)
            {
                this._logger.LogInformation("Application is being closed due to the application running on a VM");
                Application.Current.Shutdown();
            }
        }
    }
}
