/*
 * Backs the activation screen where the user chooses between online activation and a licence-type
 * path. When the view runs the loading command, Initialize shows an internet warning if the
 * network helper reports no connection. It also subscribes to the helper's status-change event,
 * whose handler repeats the same check on every change. The two navigation commands only send a
 * constant to the mediator, which decides which screen follows.
 */
using System;
using com.fennozo.CRS.Windows.ViewModels;
using GalaSoft.MvvmLight;
using Microsoft.Extensions.Configuration;
using System.Net.Http;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using com.fennozo.CRS.Windows.Services;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.Models;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels
{
    public class ConnectionStateSelectionViewModel : ViewModelBase
    {
        private readonly ILogger _logger;
        private readonly INetworkStatusHelperFunctions _networkStatusHelperFunctions;
        private readonly ICRSMediatorService _crsMediatorService;
        private bool _showInternetWarning;

        public ConnectionStateSelectionViewModel(
            ILogger<ConnectionStateSelectionViewModel> logger,
            INetworkStatusHelperFunctions networkStatusHelperFunctions,
            ICRSMediatorService crsMediatorService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _networkStatusHelperFunctions = networkStatusHelperFunctions ?? throw new ArgumentNullException(nameof(networkStatusHelperFunctions));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));

            // The commands are created once and exposed get-only, so the view always binds to the
            // same instances.
            LoadingCommand = new RelayCommand(Initialize);
            OnlineActivationCommand = new RelayCommand(NavigateToOnlineActivationPage);
            LicenceTypeCommand = new RelayCommand(NavigateToLicenceTypePage);
        }

        #region PROPERTIES INTERFACE
        public bool ShowInternetWarning { get => _showInternetWarning; set => Set(ref _showInternetWarning, value); }

        public RelayCommand LoadingCommand { get; }
        
        public RelayCommand OnlineActivationCommand { get; }

        public RelayCommand LicenceTypeCommand { get; }
        #endregion

        #region COMMANDS
        internal void Initialize()
        {
            // The warning is true only when availability is exactly UNAVAILABLE, and any other
            // value hides it.
            ShowInternetWarning = _networkStatusHelperFunctions.InternetAvailable == InternetAvailability.UNAVAILABLE;
            // Subscribing after the first check lets later network changes update the flag. The
            // handler ignores its arguments and re-reads the helper's current state.
            _networkStatusHelperFunctions.NWStatusChanged += NetworkStatusChanged;
        }

        private void NetworkStatusChanged(object sender, EventArgs e)
        {
            // This is the same comparison as in Initialize, so the initial check and later updates
            // always agree.
            ShowInternetWarning = _networkStatusHelperFunctions.InternetAvailable == InternetAvailability.UNAVAILABLE;
        }
        #endregion

        #region FUNCTIONS
        private void NavigateToOnlineActivationPage()
        {
            // The mediator does the navigation, so this view model holds no reference to the next
            // page.
            _crsMediatorService.Notify(Constants.GO_TO_ONLINE_ACTIVATION);
        }
        private void NavigateToLicenceTypePage()
        {
            // This follows the same pattern and hands the licence-type choice to the mediator
            // under its own constant.
            _crsMediatorService.Notify(Constants.GO_TO_LICENCE_TYPE_SELECTION);
        }
        #endregion
    }
}
