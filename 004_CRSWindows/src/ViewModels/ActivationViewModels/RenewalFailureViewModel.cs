/*
 * Drives the screen shown after a renewal or site-license update fails. SetResultMessage must run
 * before LoadingCommand, because Initialize reads _resultMessage without a null check. Initialize
 * fills FailedResultMessage from the stored message and chooses a header. The header is the
 * message's own header, otherwise site-license "updating failed" text, otherwise "renew failed"
 * text. BackCommand sends "GoBack" to the mediator.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRSSubscription;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Models.FailedResultMessage;
using com.fennozo.CRS.Windows.HelperFunctions;
using Resource = CRS.Fennozo.Resources.Windows.Resource;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels
{
    public class RenewalFailureViewModel : ViewModelBase
    {
        #region Constructor
        public RenewalFailureViewModel(ICRSMediatorService crsMediatorService, IActivationHelperFunctions activationHelperFunctions)
        {
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            // The second argument is keepTargetAlive, passed as false for both commands.
            LoadingCommand = new RelayCommand(Initialize, false);
            BackCommand = new RelayCommand(NavigateBack, false);
        }
        #endregion

        #region Properties
        public string FailedHeaderContent
        {
            get => _failedHeaderContent;
            set => Set(ref _failedHeaderContent, value);
        }

        public string FailedResultMessage
        {
            get => _failedResultMessage;
            set => Set(ref _failedResultMessage, value);
        }
        #endregion

        #region Commands
        public RelayCommand LoadingCommand { get; }
        public RelayCommand BackCommand { get; }
        #endregion

        #region Methods
        private void Initialize()
        {
            _currentActivation = _activationHelperFunctions.Activation;
            // The returned task is not awaited, so SetFailedHeaderContent reads whatever
            // SubscriptionInfo holds at that moment.
            _currentActivation.LoadSubscriptionInfo();
            SetFailedHeaderContent();
            FailedResultMessage = _resultMessage.Message;
        }

        private void SetFailedHeaderContent()
        {
            // An explicit header always wins. Otherwise the null-conditional chain picks the
            // site-license text only when activation, SubscriptionInfo and LicenseType SITE are
            // all present.
            if (!string.IsNullOrWhiteSpace(_resultMessage.Header))
            {
                FailedHeaderContent = _resultMessage.Header;
            }
            else if (_currentActivation?.SubscriptionInfo?.LicenseType == LicenseType.SITE)
            {
                FailedHeaderContent = Resource.ACTIVATION_RESULT_HEADER_UPDATING_FAILED;
            }
            else
            {
                FailedHeaderContent = Resource.ACTIVATION_RESULT_HEADER_RENEW_FAILED;
            }
        }

        public void SetResultMessage(object resultMessage)
        {
            if (resultMessage != null)
            {
                // A non-null argument that does not implement IFailedResultMessage throws
                // InvalidCastException here.
                _resultMessage = (IFailedResultMessage)resultMessage;                
            }
            else
            {
                // A null argument is replaced by a shared null object, so later reads of Header
                // and Message need no null check.
                _resultMessage = NullFailedResultMessage.Instance;
            }
        }
        #endregion

        #region Private Methods
        private void NavigateBack()
        {
            _crsMediatorService.Notify("GoBack", null);
        }
        #endregion

        #region Fields
        private IFailedResultMessage _resultMessage;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private IActivation _currentActivation;
        private string _failedHeaderContent;
        private string _failedResultMessage;
        #endregion

    }
}
