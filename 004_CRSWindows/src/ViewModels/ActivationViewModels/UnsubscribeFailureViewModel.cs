/*
 * Drives the unsubscribe failure screen. SetResultMessage must run before LoadingCommand, since
 * Initialize reads the stored message's header, and a null message is replaced by a null-object
 * instance. Initialize copies that header in upper case into Header. ContinueCommand sends
 * "GoToMainMenu" to the mediator.
 */
using System;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using com.fennozo.CRS.Windows.Models.Messages.ResetResultMessage;
using com.fennozo.CRS.Windows.Services;
using Microsoft.Extensions.Logging;
using System.ComponentModel.Design;
using System.Windows;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels
{

    public class UnsubscribeFailureViewModel : ViewModelBase
    {
        #region Constructor
        public UnsubscribeFailureViewModel(ILogger<UnsubscribeFailureViewModel> logger,
            ICRSMediatorService crsMediatorService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            ContinueCommand = new RelayCommand(NavigateToMainMenu, keepTargetAlive: false);

            LoadingCommand = new RelayCommand(Initialize, keepTargetAlive: false);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Shares its backing field with SetResultMessage, so either path replaces the message that
        /// Initialize reads.
        /// </summary>
        public IResetResultMessage ResultMessage
        {
            get => _resultMessage;
            set => Set(ref _resultMessage, value);
        }

        public string Header
        {
            get => _header;
            set => Set(ref _header, value);
        }
        #endregion

        #region Commands
        public RelayCommand ContinueCommand { get; }
        public RelayCommand LoadingCommand { get; }
        #endregion

        #region Methods
        private void Initialize()
        {
            // ToUpper uses the current culture, so the casing follows the active UI culture.
            Header = _resultMessage.Header.ToUpper();
        }

        public void SetResultMessage(object resultMessage)
        {
            if (resultMessage != null)
            {
                // A non-null argument that does not implement IResetResultMessage throws
                // InvalidCastException.
                _resultMessage = (IResetResultMessage)resultMessage;
            }
            else
            {
                _resultMessage = NullResetResultMessage.Instance;
            }
        }
        #endregion

        #region Private Methods
        private void NavigateToMainMenu()
        {
            _crsMediatorService.Notify("GoToMainMenu", null);
        }
        #endregion
        #region Fields
        private readonly ILogger _logger;
        private readonly ICRSMediatorService _crsMediatorService;
        private IResetResultMessage _resultMessage;
        private string _header;
        #endregion
    }
}
