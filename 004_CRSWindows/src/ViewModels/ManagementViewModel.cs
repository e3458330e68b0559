/*
 * Builds and drives a management menu whose entries depend on saved preferences, the subscription
 * loaded through an online activation object, and whether the user is an administrator.
 * LoadingCommand must run first: until CreateMenuAsync finishes, ManagementMenu stays null. Each
 * menu entry wraps one of the relay commands, and NavigateToPageCommand runs the command of
 * whichever entry is selected. Navigation is requested by sending string messages to the mediator
 * service. Quitting either hides the main window to the tray or shuts the application down, and
 * the update check chains reachability, availability, user confirmation, a bandwidth gate and the
 * download.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using com.fennozo.CRS.Windows.Views;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.BackgroundManagement.BusinessServices;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRS.Windows.Services.Update.Software;
using com.fennozo.CRS.Windows.Services.Update.Software.Models;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.BusinessServices;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using System.Threading;

namespace com.fennozo.CRS.Windows.ViewModels;

public class ManagementViewModel : ViewModelBase
{
    private readonly ILogger _logger;
    private readonly IDeviceHelperFunctions _deviceHelperFunctions;
    private readonly IActivationHelperFunctions _activationHelperFunctions;
    private readonly ICRSPreferenceService _preferenceService;
    private readonly ICRSMediatorService _crsMediatorService;
    private readonly INotificationDialogService _notificationDialogService;
    private readonly ICheckPreconditionNotifyIconBusinessService _checkPreconditionNotifyIconBusinessService;
    private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
    private readonly IAvailableSoftwareUpdateService _availableSoftwareUpdateService;
    private readonly IProcessDownloadDataBusinessService _processDownloadDataBusinessService;
    private readonly INetworkStatusHelperFunctions _networkStatusHelperFunctions;

    /// <summary>
    /// Stays null until the first CreateMenuAsync run, which replaces it with a fresh collection on
    /// every load.
    /// </summary>
    private ObservableCollection<ManagementItem> _managementMenu;

    public ObservableCollection<ManagementItem> ManagementMenu
    {
        get { return _managementMenu; }
        set { _ = Set(ref _managementMenu, value); }
    }

    public ManagementViewModel(
        ILogger<ManagementViewModel> logger,
        IDeviceHelperFunctions deviceHelperFunctions,
        IActivationHelperFunctions activationHelperFunctions,
        ICRSPreferenceService preferenceService,
        ICRSMediatorService crsMediatorService,
        INotificationDialogService notificationDialogService,
        ICheckPreconditionNotifyIconBusinessService checkPreconditionNotifyIconBusinessService,
        ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService,
        IAvailableSoftwareUpdateService availableSoftwareUpdateService,
        IProcessDownloadDataBusinessService processDownloadDataBusinessService,
        INetworkStatusHelperFunctions networkStatusHelperFunctions)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
        _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
        _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
        _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
        _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
        _checkPreconditionNotifyIconBusinessService = checkPreconditionNotifyIconBusinessService ?? throw new ArgumentNullException(nameof(checkPreconditionNotifyIconBusinessService));
        _checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
        _availableSoftwareUpdateService = availableSoftwareUpdateService ?? throw new ArgumentNullException(nameof(availableSoftwareUpdateService));
        _processDownloadDataBusinessService = processDownloadDataBusinessService ?? throw new ArgumentNullException(nameof(processDownloadDataBusinessService));
        _networkStatusHelperFunctions = networkStatusHelperFunctions ?? throw new ArgumentNullException(nameof(networkStatusHelperFunctions));

        // RelayCommand takes an Action, so these async lambdas run fire-and-forget: Execute
        // returns at the first await, and the caller never awaits the rest.
        LoadingCommand = new RelayCommand(async () => { await OnLoadedAsync(); });
        PreferencesCommand = new RelayCommand(NavigateToSettings);
        UpdateManagementCommand = new RelayCommand(NavigateToUpdateManagement);
        LicenseManagementCommand = new RelayCommand(async () => { await NavigateToActivationAsync(); });
        ContactCommand = new RelayCommand(NavigateToContact);
        PrivacyStatementCommand = new RelayCommand(NavigateToPrivacyStatement);
        QuitApplicationCommand = new RelayCommand(QuitApplication);
        CheckForSoftwareUpdateCommand = new RelayCommand(async () => { await CheckForSoftwareUpdate(); });
        // Runs the command of the selected menu entry, so the view can bind one command for every
        // entry; with no selection, or when that command reports it cannot execute, nothing
        // happens.
        NavigateToPageCommand = new RelayCommand(() =>
        {
            if (SelectedMenuItem != null && SelectedMenuItem.Command.CanExecute(null))
            {
                SelectedMenuItem.Command.Execute(null);
            }
        });
    }

    public double LogoImageHeight => 100;
    public string LogoSourceString { get => Constants.LOGOIMAGESOURCE_OEM; }

    public RelayCommand LoadingCommand { get; set; }
    public RelayCommand PreferencesCommand { get; private set; }
    public RelayCommand UpdateManagementCommand { get; private set; }
    public RelayCommand CheckForSoftwareUpdateCommand { get; private set; }
    public RelayCommand LicenseManagementCommand { get; private set; }
    public RelayCommand ContactCommand { get; private set; }
    public RelayCommand PrivacyStatementCommand { get; private set; }
    public RelayCommand QuitApplicationCommand { get; private set; }
    public RelayCommand NavigateToPageCommand { get; private set; }

    private ManagementItem _selectedMenuItem;

    public ManagementItem SelectedMenuItem
    {
        get { return _selectedMenuItem; }
        set { _ = Set(ref _selectedMenuItem, value); }
    }

    #region private

    private async Task OnLoadedAsync()
    {
        _logger.LogTrace("Executing {ClassName}::{MethodName}", nameof(ManagementViewModel), nameof(OnLoadedAsync));

        _logger.LogInformation("Loading management view");

        await CreateMenuAsync();
    }

    private async Task CreateMenuAsync()
    {
        _logger.LogTrace("Executing {ClassName}::{MethodName}", nameof(ManagementViewModel), nameof(CreateMenuAsync));

        _logger.LogInformation("Creating management menu");

        try
        {
            // The preferences loaded here feed all three visibility decisions below, so the menu
            // reflects the saved settings at load time.
            var preferences = _preferenceService.Load();

            // Builds a new activation object from the XML store with an online source; its
            // subscription info must load before the full-mode check can read it.
            var activation = _activationHelperFunctions.InitialiseActivationObject(
                ActivationInformationStoreType.XML,
                Source.ONLINE,
                preferences);
            if (activation != null)
            {
                int result = await activation.LoadSubscriptionInfo();
                // A non-zero result from LoadSubscriptionInfo is raised as a CRSException carrying
                // that same code, and the menu is not built.
                if (result != 0)
                {
                    throw CRSException.Create(result);
                }
            }
            else
            {
                throw CRSException.Create((int)Errors.CREATEMENUASYNC_ACTIVATION_NULL, new InvalidOperationException(nameof(activation)));
            }

            // All three flags are computed before the collection is replaced, so a failure in any
            // check leaves the previous menu in place.
            bool shouldAddPreferencesToMenu = ShouldAddPreferencesToMenu(preferences);

            bool shouldAddUpdateManagementToMenu = ShouldAddUpdateManagementToMenu(activation.SubscriptionInfo, preferences);

            bool shouldAddLicenceManagementToMenu = ShouldAddLicenceManagementToMenu(activation.SubscriptionInfo);

            // Assigning a new collection raises one property change for the swap; the Add calls
            // that follow are reported through the collection's own change events.
            ManagementMenu = new ObservableCollection<ManagementItem>();

            if (shouldAddPreferencesToMenu)
            {
                ManagementMenu.Add(
                    new ManagementItem
                    {
                        Title = Resource.CRSMNGT_MENU_ITEM_PREFERENCES,
                        Command = PreferencesCommand
                    });
            }

            // Exactly one update entry is always added: full update management when the check
            // passes, otherwise a plain check-for-updates entry.
            if (shouldAddUpdateManagementToMenu)
            {
                ManagementMenu.Add(
                    new ManagementItem
                    {
                        Title = Resource.CRSMNGT_MENU_ITEM_UPDATEMANAGEMENT,
                        Command = UpdateManagementCommand
                    });
            }
            else
            {
                ManagementMenu.Add(
                    new ManagementItem
                    {
                        Title = Resource.CHECK_FOR_UPDATES,
                        Command = CheckForSoftwareUpdateCommand
                    });
            }

            if(shouldAddLicenceManagementToMenu)
            {
                ManagementMenu.Add(
                    new ManagementItem
                    {
                        Title = Resource.CRSMNGT_MENU_ITEM_LICENCEMANAGEMENT,
                        Command = LicenseManagementCommand
                    });
            }

            // Privacy statement, contact and quit are added unconditionally, after the conditional
            // entries, so they always end the menu in this order.
            ManagementMenu.Add(
                new ManagementItem
                {
                    Title = Resource.PRIVACY_STATEMENT,
                    Command = PrivacyStatementCommand
                }); 

            ManagementMenu.Add(
                new ManagementItem
                {
                    Title = Resource.CRSMNGT_MENU_ITEM_CONTACT,
                    Command = ContactCommand
                }); 

            ManagementMenu.Add(
                new ManagementItem
                {
                    Title = Resource.CRS_MGMT_QUIT,
                    Command = QuitApplicationCommand
                });
        }
        catch (CRSException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.CREATEMENUASYNC_GENERAL_EXCEPTION, ex);
        }
    }

    private bool ShouldAddPreferencesToMenu(CRSPreferences preferences)
    {
        _logger.LogTrace("Executing {ClassName}::{MethodName}", nameof(ManagementViewModel), nameof(ShouldAddPreferencesToMenu));

        _logger.LogInformation("Check preferences should be added to menu");
        // Shown unless preferences are hidden, but an elevated administrator always sees it.
        // Example: PreferencesHidden true and the user not elevated gives false; the same setting
        // with an elevated administrator gives true.
        bool isAddedToMenu = preferences.PreferencesHidden == false || _deviceHelperFunctions.IsUserAdministratorAndIsElevated;
        _logger.LogInformation($"Add to menu: {isAddedToMenu}");
        return isAddedToMenu;
    }

    private bool ShouldAddUpdateManagementToMenu(SubscriptionInfo subscriptionInfo, CRSPreferences preferences)
    {
        _logger.LogTrace("Executing {ClassName}::{MethodName}", nameof(ManagementViewModel), nameof(ShouldAddUpdateManagementToMenu));

        _logger.LogInformation("Check updatemanagement should be added to menu");
        // Requires both full mode and a local database source; an online database source hides
        // update management even in full mode.
        bool isAddedToMenu = subscriptionInfo.InFullMode()
            && preferences.DatabaseSource == DatabaseSource.Local;
        _logger.LogInformation($"Add to menu: {isAddedToMenu}");
        return isAddedToMenu;
    }

    private bool ShouldAddLicenceManagementToMenu(SubscriptionInfo subscriptionInfo)
    {
        _logger.LogTrace("Executing {ClassName}::{MethodName}", nameof(ManagementViewModel), nameof(ShouldAddLicenceManagementToMenu));

        _logger.LogInformation("Check licencemanagement should be added to menu");
        bool isAddedToMenu = true;
        // Visibility depends only on administrator membership; the subscription argument does not
        // affect the result.
        isAddedToMenu = _deviceHelperFunctions.IsUserAdministrator();
        _logger.LogInformation($"Add to menu: {isAddedToMenu}");
        return isAddedToMenu;
    }

    private async Task NavigateToActivationAsync()
    {
        _logger.LogTrace("Executing {ClassName}::{MethodName}", nameof(ManagementViewModel), nameof(NavigateToActivationAsync));

        _logger.LogInformation("Navigate to Activation");

        // Uses the helper's shared Activation object rather than the one built for the menu, and
        // loads its subscription info only when it has none yet.
        var activation = _activationHelperFunctions.Activation;
        if (_activationHelperFunctions.Activation.SubscriptionInfo == null)
        {
            int result = await activation.LoadSubscriptionInfo();
            if (result != 0)
            {
                throw CRSException.Create(result);
            }
        }
        var validationResult = await _activationHelperFunctions.CheckActivationAsync(activation);
        // Licence management is chosen only when validation fails and the end date is finite.
        // Example: a failed check with end date DateTime.MaxValue still goes to appmode selection,
        // as does any passing check.
        bool useActivation = validationResult.Result == false && activation.SubscriptionInfo.EndDate != DateTime.MaxValue;
        _crsMediatorService.Notify(useActivation ? "GoToLicenceManagement" : "GoToAppmodeSelection", null);
    }

    private void NavigateToSettings()
    {
        _logger.LogTrace("Executing {ClassName}::{MethodName}", nameof(ManagementViewModel), nameof(NavigateToSettings));

        // Acts only while an entry is selected, and clears the selection before notifying.
        if (SelectedMenuItem != null)
        {
            _logger.LogInformation("Navigate to Settings");
            SelectedMenuItem = null;
            _crsMediatorService.Notify("GoToSettings", null);
        }
    }

    private void NavigateToUpdateManagement()
    {
        _logger.LogTrace("Executing {ClassName}::{MethodName}", nameof(ManagementViewModel), nameof(NavigateToUpdateManagement));

        _logger.LogInformation("Navigate to UpdateManagement");
        _crsMediatorService.Notify("GoToUpdateManagement", null);
    }

    private void NavigateToContact()
    {
        _logger.LogTrace("Executing {ClassName}::{MethodName}", nameof(ManagementViewModel), nameof(NavigateToContact));

        _logger.LogInformation("Navigate to Contact");
        _crsMediatorService.Notify("GoToContact", null);
    }

    private void NavigateToPrivacyStatement()
    {
        _logger.LogTrace("Executing {ClassName}::{MethodName}", nameof(ManagementViewModel), nameof(NavigateToPrivacyStatement));

        _logger.LogInformation("Navigate to Privacy Statement");
        // The document type is stored in shared static state before the navigation message, so it
        // must be set first for the viewer to know which document to show.
        DocumentToOpen.FennozoDocTypeToOpen = FennozoDocType.PRIVACY_STATEMENT;
        _crsMediatorService.Notify("GoToDocumentViewer", null);
    }

    private void QuitApplication()
    {
        _logger.LogTrace("Executing {ClassName}::{MethodName}", nameof(ManagementViewModel), nameof(QuitApplication));

        _logger.LogInformation("Window is preparing to be closed");

        // When this precondition holds, the window is only hidden and the process keeps running;
        // otherwise the application is shut down, possibly after a confirmation.
        var checkPreconditionNotifyIcon = _checkPreconditionNotifyIconBusinessService.Execute();

        if (checkPreconditionNotifyIcon)
        {
            _logger.LogInformation("Windows is being hidden in systemtray");
            // First() throws if no MainWindow instance is open at this point.
            var mainWindow = Application.Current.Windows.OfType<MainWindow>().First();
            mainWindow.Hide();
        }
        else
        {
            var showConfirmation = _preferenceService.Load().ShowShutdownConfirmation;
            if (showConfirmation)
            {
                // Only a Yes answer shuts down; any other result leaves the application running.
                var messageBoxResult = _notificationDialogService.ShowDialog(Resource.MESSAGE_QUIT_CRS, Resource.MESSAGE_QUIT_CRS, true, true, false, false);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    _logger.LogInformation("Application is being closed");
                    Application.Current.Shutdown();
                }
            }
            else
            {
                _logger.LogInformation("Application is being closed");
                Application.Current.Shutdown();
            }
        }

        // The selection is cleared in every branch, including when the window is merely hidden or
        // the user declines to quit.
        SelectedMenuItem = null;
    }

    private async Task CheckForSoftwareUpdate()
    {
        // Expects SelectedMenuItem to be the entry that triggered this command; its IsLoading flag
        // serves as the busy indicator and is reset on every exit path below.
        SelectedMenuItem.IsLoading = true;

        // Stops early with a no-connection dialog when the named service cannot be reached.
        if (!await _checkFennozoServiceReachabilityBusinessService.ExecuteAsync("Update + KB service"))
        {
            InvokeDialog(Resource.CRS_CAMELCASE, Resource.NO_INTERNET_CONNECTION, false, true);
            SelectedMenuItem.IsLoading = false;
            return;
        }

        // A single token source is shared by the availability query and the download; nothing in
        // this method cancels it.
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        var updateResult = await _availableSoftwareUpdateService.GetAvailableSoftwareUpdate(cancellationTokenSource);

        // The null-conditional comparison treats a null result, a null flag and false alike as no
        // update available.
        if (updateResult?.SoftwareUpdateAvailable != true)
        {
            InvokeDialog(Resource.CRS_CAMELCASE, Resource.NO_UPDATES_AVAILABLE, true, false);
            SelectedMenuItem.IsLoading = false;
            return;
        }
        else if (ShowSoftwareUpdateMessage(updateResult.SoftwareRelease) != MessageBoxResult.Yes)
        {
            SelectedMenuItem.IsLoading = false;
            return;
        }

        // Downloads only on a high-bandwidth connection or when the saved preferences allow mobile
        // data; otherwise a warning points the user to the preferences.
        if (_networkStatusHelperFunctions.BandWidth == ConnectivityLevel.HIGH_BANDWIDTH || _preferenceService.Load().MobileDataEnabled)
        {
            // The Progress instance has no handler attached, so download progress reports are not
            // shown here.
            await _processDownloadDataBusinessService.ExecuteAsync(
                [updateResult.SoftwareUpdateFile],
                updateResult.SoftwareRelease, cancellationTokenSource, new Progress<DownloadStatusReport>());
        }
        else
        {
            InvokeDialog(Resource.CRS_CAMELCASE, $"{Resource.DOWNLOAD_NOT_ALLOWED_MOBILE_CONNECTION:G}" + Environment.NewLine + $"{Resource.CHECK_CRS_PREFERENCES:G}", false, true, showAsWarning: true);
        }
        // Reached after the download completes or after the mobile-data warning, so the busy flag
        // stays on for the whole download.
        SelectedMenuItem.IsLoading = false;
    }

    /// <summary>
    /// Shows a notification dialog on the UI thread, so it can be called after awaits that may
    /// resume elsewhere. Dispatcher.Invoke is synchronous, so the captured result is filled in
    /// before it is returned.
    /// </summary>
    private MessageBoxResult InvokeDialog(string title, string message, bool okButton = true, bool denyButton = true, bool showAsWarning = false)
    {
        var messageBoxResult = MessageBoxResult.No;
        Application.Current.Dispatcher.Invoke(() =>
        {
            messageBoxResult = _notificationDialogService.ShowDialog(title, message, okButton, denyButton, showAsWarning, false);
        });
        return messageBoxResult;
    }

    /// <summary>
    /// Both branches show the same version line. Non-administrators get the update message with
    /// only the deny button, while administrators get the download-now prompt with the default
    /// buttons.
    /// </summary>
    private MessageBoxResult ShowSoftwareUpdateMessage(string softwareRelease)
    {
        if (!_deviceHelperFunctions.IsUserAdministrator())
        {
            return InvokeDialog(Resource.CRS_CAMELCASE, string.Concat(string.Format(Resource.SW_UPDATE_VERSION_AVAILABLE, softwareRelease),
                Environment.NewLine, string.Format(Resource.MESSAGE_NEW_SOFTWARE_UPDATE, softwareRelease)), false, true);
        }
        else
        {
            return InvokeDialog(Resource.CRS_CAMELCASE, string.Concat(string.Format(Resource.SW_UPDATE_VERSION_AVAILABLE, softwareRelease),
                 Environment.NewLine, Resource.DOWNLOAD_UPDATES_NOW));
        }
    }

    #endregion
    /// <summary>
    /// Codes passed to CRSException.Create by CreateMenuAsync: 46401 when no activation object
    /// could be built, 46402 for any other non-CRS failure.
    /// </summary>
    enum Errors
    {
        CREATEMENUASYNC_ACTIVATION_NULL = 46401,
        CREATEMENUASYNC_GENERAL_EXCEPTION = 46402
    }
}
