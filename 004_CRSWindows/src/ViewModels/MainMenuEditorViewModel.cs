/*
 * Edits which main menu tiles are Primary and saves that choice to preferences. Loading reads the
 * preferences and the subscription's product, builds tile view models through MenuTilesService and
 * fills MainMenuTileConfigs. Each tile reports its rank changes back, so the Save command
 * re-checks whether the tiles differ from the stored preferences. Saving is refused when no tile
 * is Primary; otherwise the whole tile list is written back. Before navigating away, unsaved
 * changes bring up a save prompt, and the answer decides whether navigation goes ahead.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Configurations;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services.BackgroundManagement.BusinessServices;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRSGlobals.Constants.Enums;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using DynamicData;
using com.fennozo.CRS.Windows.Services;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public class MainMenuEditorViewModel : ViewModelBase, IPreNavigateCallback
    {
        private readonly ILogger _logger;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly INotificationDialogService _notificationDialogService;
        private readonly ICheckPreconditionNotifyIconBusinessService _checkPreconditionNotifyIconBusinessService;

        private MainMenuTileConfigViewModel _selectedMenuItem;


        private ObservableCollection<MainMenuTileConfigViewModel> _mainMenuTileConfigs = new();

        public MainMenuEditorViewModel(
            ILogger<MainMenuEditorViewModel> logger,
            IDeviceHelperFunctions? deviceHelperFunctions,
            IActivationHelperFunctions? activationHelperFunctions,
            ICRSPreferenceService preferenceService,
            ICRSMediatorService crsMediatorService,
            INotificationDialogService notificationDialogService,
            ICheckPreconditionNotifyIconBusinessService? checkPreconditionNotifyIconBusinessService
        ) {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            _checkPreconditionNotifyIconBusinessService = checkPreconditionNotifyIconBusinessService ?? throw new ArgumentNullException(nameof(checkPreconditionNotifyIconBusinessService));
            
            // The async load is started by a synchronous RelayCommand, so Execute may return
            // before the tiles are filled in.
            LoadingCommand = new RelayCommand(async () => await OnLoadedAsync());
            // Save is enabled only while AreSettingsModified finds a difference, and the handler
            // attached below runs that check again on every RaiseCanExecuteChanged.
            SaveCommand = new RelayCommand(SavePreferences, AreSettingsModified);
            SaveCommand.CanExecuteChanged += SaveCommand_CanExecuteChanged;
        }

        /// <summary>
        /// Broadcasts the current save state through the MvvmLight messenger under the name
        /// "CanExecuteChanged". The old value is always sent as false, so receivers should read
        /// only the new value.
        /// </summary>
        private void SaveCommand_CanExecuteChanged(object sender, EventArgs e) {
            var canExecute = AreSettingsModified();
            MessengerInstance.Send(new PropertyChangedMessage<bool>(false, canExecute, "CanExecuteChanged"));
        }

        public ObservableCollection<MainMenuTileConfigViewModel> MainMenuTileConfigs {
            get => _mainMenuTileConfigs;
            set => Set( ref _mainMenuTileConfigs, value);
        }

        public RelayCommand LoadingCommand { get; set; }
        public RelayCommand SaveCommand { get; }

        public MainMenuTileConfigViewModel SelectedMenuItem {
            get => _selectedMenuItem;
            set => Set(ref _selectedMenuItem, value);
        }

        private void SavePreferences() {
            // All is true for an empty list, so an empty collection also reaches this warning, and
            // in every such case nothing is saved.
            if (MainMenuTileConfigs.Select(ToMainMenuTileConfiguration).ToList().All(IsNotDefaultRank)) {
                _notificationDialogService.ShowDialog(
                    Resource.MSG_TITLE_WARNING,
                    Resource.NOT_ALLOWED_TO_HIDE_ALL_BUTTONS,
                    okButton: true,
                    denyButton: false,
                    showAsWarning: true,
                    cancelButton: false
                );
                return;
            }
            
            // Only MainMenuTiles is replaced on the object returned by CRSPreferences; the rest of
            // it is passed to Save as it was read.
            var fennozoCrsPreferences = _preferenceService.CRSPreferences;

            fennozoCrsPreferences.MainMenuTiles = MainMenuTileConfigs.Select(ToMainMenuTileConfiguration).ToList();

            _preferenceService.Save(fennozoCrsPreferences);
            
            // Re-runs AreSettingsModified against the tiles just saved and sends the result
            // through the messenger handler.
            SaveCommand.RaiseCanExecuteChanged();
        }
        
        /// <summary>
        /// True for any rank other than Primary. It is used both to collect non-Primary tiles and
        /// to detect that no tile is Primary.
        /// </summary>
        private static bool IsNotDefaultRank(MainMenuTileConfiguration tileConfig) =>
            tileConfig.MainMenuTileRank != MainMenuTileRank.Primary;

        /// <summary>
        /// Compares only non-Primary tiles, each list sorted by item id, so screen order and
        /// Primary tiles are ignored. For example, stored non-Primary ids {3, 1} and edited {1, 3}
        /// both become 1, 3 and count as unchanged, while making tile 2 non-Primary makes the
        /// sequences differ. Missing preferences count as an empty list. Element equality is
        /// whatever MainMenuTileConfiguration defines.
        /// </summary>
        private bool AreSettingsModified() {
            var initialTiles = (_preferenceService.CRSPreferences?.MainMenuTiles ?? new())
                .Where(IsNotDefaultRank)
                .OrderBy(tileConfig => tileConfig.MainMenuItemId
                );
            var updatedTiles = MainMenuTileConfigs
                .Select(ToMainMenuTileConfiguration)
                .Where(IsNotDefaultRank)
                .OrderBy(tileConfig => tileConfig.MainMenuItemId
                );
            
            return !initialTiles.SequenceEqual(updatedTiles);
        }

        private static MainMenuTileConfiguration ToMainMenuTileConfiguration(MainMenuTileConfigViewModel configViewModel) =>
            new(configViewModel.MainMenuItemId, configViewModel.Rank);

        /// <summary>
        /// Codes passed to CRSException.Create for the two failures OnLoadedAsync raises itself; a
        /// failed subscription load uses the code returned by LoadSubscriptionInfo instead.
        /// </summary>
        enum Errors {
            CREATEMENUASYNC_ACTIVATION_NULL = 46401,
            CREATEMENUASYNC_GENERAL_EXCEPTION = 46402,
        }

        // ### METHODS ### 
        async Task OnLoadedAsync() {
            _logger.LogTrace($"Executing {nameof(MainMenuEditorViewModel)}::{nameof(OnLoadedAsync)}");

            _logger.LogInformation("Loading management view");

            try {
                // The same loaded preferences feed both the activation setup and the tile building
                // below.
                var crsPreferences = _preferenceService.Load();

                var activation = _activationHelperFunctions.InitialiseActivationObject(
                    storeType: CRSSubscription.ActivationInformationStoreType.XML,
                    sourceType: CRSSubscription.Source.OFFLINE,
                    preferences: crsPreferences);

                if (activation == null) {
                    throw CRS.Windows.Models.Exceptions.CRSException.Create((int)Errors.CREATEMENUASYNC_ACTIVATION_NULL, new InvalidOperationException(nameof(activation)));
                }

                // A nonzero result is treated as an error code and raised as a CRSException
                // carrying that code.
                var loadActivationResult = await activation.LoadSubscriptionInfo();
                if (loadActivationResult != 0) {
                    throw CRS.Windows.Models.Exceptions.CRSException.Create(loadActivationResult);
                }

                // Every tile gets this callback, so toggling any tile re-checks Save and
                // broadcasts the new state.
                var onRankChange = new Action<MainMenuTileConfigViewModel>(_ => SaveCommand.RaiseCanExecuteChanged());
                var subscriptionProduct = activation.SubscriptionInfo.Product;
                var tiles = MenuTilesService.GetTiles(preferences: crsPreferences, subscriptionProduct, onRankChange);
                
                // Clear and AddRange keep the same collection instance, so bindings to
                // MainMenuTileConfigs stay attached and repeated loads don't duplicate tiles.
                MainMenuTileConfigs.Clear();
                MainMenuTileConfigs.AddRange(tiles);
            } catch (CRSException) {
                throw;
            } catch (Exception e) {
                throw CRS.Windows.Models.Exceptions.CRSException.Create((int)Errors.CREATEMENUASYNC_GENERAL_EXCEPTION, e);
            }
        }

        /// <summary>
        /// Returns whether navigation may continue: true at once when nothing changed, otherwise
        /// the result depends on the answer to a save prompt.
        /// </summary>
        public Task<bool> PreNavigateCallback() {
            if (AreSettingsModified()) {
                var messageBoxResult = _notificationDialogService.ShowDialog(title: Resource.SAVE, 
                    message: $"{Resource.SAVE_CHANGES_LABEL}?", 
                    okButton: true,
                    denyButton: true,
                    showAsWarning: false,
                    cancelButton: true);
                
                // Yes or OK saves through SaveCommand, which goes through the same no-Primary
                // check as a button press.
                if (messageBoxResult is 
                    System.Windows.MessageBoxResult.Yes or 
                    System.Windows.MessageBoxResult.OK) {
                    SaveCommand.Execute(null);
                }
                
                // Workaround for disabling cancel on Cross close action
                var value = messageBoxResult is 
                                System.Windows.MessageBoxResult.Yes or
                                System.Windows.MessageBoxResult.OK or
                                System.Windows.MessageBoxResult.No;
                
                // Yes, OK and No let navigation continue, with No leaving without saving. Any
                // other result, such as Cancel, gives false and keeps the editor open.
                return Task.FromResult(value);
                
            }

            return Task.FromResult(true);
        }
    }
}
