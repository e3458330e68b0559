/*
 * Drives the screen shown after a successful renewal or site-license update. Initialize loads the
 * active subscription details into bindable properties. It then loads subscription info on the
 * helper's activation and throws a CRSException with this class's codes if that fails. Finally it
 * checks the data files to pick the continue-button text. OnContinueAsync checks the data files
 * again and sends "GoToMainMenu" if they are valid, otherwise "GoToStartup".
 * RenewalSuccessLabelCaption depends on _currentActivation, which only Initialize sets.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.ExceptionManagement;
using com.fennozo.CRS.Windows.HelperFunctions;
using Resource = CRS.Fennozo.Resources.Windows.Resource;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels
{
    public class RenewalSuccessfulViewModel : ViewModelBase
    {
        /// <summary>
        /// Cast to int for CRSException.Create, so each Initialize failure has its own code in the
        /// 50901–50903 range.
        /// </summary>
        private enum Errors
        {
            INITIALIZE_CURRENTACTIVATION_NULL_REFERENCE = 50901,
            INITIALIZE_LOADSUBSCRIPTIONINFO_ERROR = 50902,
            INITIALIZE_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE = 50903,
        }

        #region Constructor
        public RenewalSuccessfulViewModel(ILogger<RenewalSuccessfulViewModel> logger,
            IActivationHelperFunctions activationHelperFunctions,
            IDataInfoHelperFunctions dataInfoHelperFunctions,
            ICRSMediatorService crsMediatorService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            _dataInfoHelperFunctions = dataInfoHelperFunctions ?? throw new ArgumentNullException(nameof(dataInfoHelperFunctions));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            // Register commands
            LoadingCommand = new RelayCommand(async () => await Initialize(), keepTargetAlive: false);
            ContinueCommand = new RelayCommand(async () => await OnContinueAsync(), keepTargetAlive: false);
        }
        #endregion

        #region Properties
        public string LicenseCode
        {
            get => _licenseCode;
            set => Set(ref _licenseCode, value);
        }

        public string CompanyName
        {
            get => _companyName;
            set => Set(ref _companyName, value);
        }

        public string DeviceID
        {
            get => _deviceID;
            set => Set(ref _deviceID, value);
        }

        public string CrsSubscriptionEdition
        {
            get => _crsSubscriptionEdition;
            set => Set(ref _crsSubscriptionEdition, value);
        }

        public string CrsSubscriptionSoftware
        {
            get => _crsSubscriptionSoftware;
            set => Set(ref _crsSubscriptionSoftware, value);
        }

        public string CrsSubscriptionDatabase
        {
            get => _crsSubscriptionDatabase;
            set => Set(ref _crsSubscriptionDatabase, value);
        }

        public string CrsSubscriptionEndDate
        {
            get => _crsSubscriptionEndDate;
            set => Set(ref _crsSubscriptionEndDate, value);
        }
        public bool ShowSiteLicenseElement
        {
            get => _showSiteLicenseElement;
            set => Set(ref _showSiteLicenseElement, value);
        }
        public string ContinueText
        {
            get => _continueText;
            set => Set(ref _continueText, value);
        }

        /// <summary>
        /// Computed on each read, with no change notification of its own. Until Initialize sets
        /// _currentActivation, the null-conditional result is not SITE, so the renewal text is
        /// returned.
        /// </summary>
        public string RenewalSuccessLabelCaption
        {
            get
            {
                if (_currentActivation?.SubscriptionInfo?.LicenseType == LicenseType.SITE)
                {
                    return Resource.ACTIVATION_RESULT_HEADER_UPDATING_SUCCESS;
                }
                else
                {
                    return Resource.ACTIVATION_RESULT_HEADER_RENEWAL_SUCCESS;
                }
            }
        }
        #endregion

        #region Commands
        public RelayCommand ContinueCommand { get; set; }
        public RelayCommand LoadingCommand { get; set; }
        #endregion

        #region Methods
        private async Task Initialize()
        {
            // The display fields are filled before the activation is checked, so they stay
            // populated even if a later check throws.
            ActiveSubscriptionInfoModel info = await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();
            LicenseCode = info.LicenseCode;
            CompanyName = info.CompanyName;
            DeviceID = info.DeviceID;
            CrsSubscriptionEdition = info.SubscriptionEdition;
            CrsSubscriptionDatabase = info.SubscriptionDatabase;
            CrsSubscriptionSoftware = info.SubscriptionSoftware;
            CrsSubscriptionEndDate = info.SubscriptionEndDate;
            // This flag comes from the active subscription info, while RenewalSuccessLabelCaption
            // reads the license type from _currentActivation.SubscriptionInfo.
            ShowSiteLicenseElement = info.LicenseType == LicenseType.SITE;

            _currentActivation =_activationHelperFunctions.Activation;
            // Make sure we have a valid Activation
            if (_currentActivation == null)
            {
                throw CRSException.Create((int)Errors.INITIALIZE_CURRENTACTIVATION_NULL_REFERENCE, new Exception(nameof(_currentActivation)));
            }

            // A non-success error code is turned into an exception whose detail names this method
            // and carries the code.
            var errorCode = await _currentActivation.LoadSubscriptionInfo();
            if (errorCode != CRSGlobals.Constants.ErrorCodes.CModiErr_None)
            {
                string exceptionDetailMessage = $"LoadSubscriptionInfo failed, {nameof(Initialize)}, " +
                                $"LoadSubscriptionInfoErrorCode={errorCode}";
                throw CRSException.Create((int)Errors.INITIALIZE_LOADSUBSCRIPTIONINFO_ERROR, new Exception(exceptionDetailMessage));
            }

            // Make sure we have a valid Activation after loading the subscription info
            if (_currentActivation.SubscriptionInfo == null)
            {
                throw CRSException.Create((int)Errors.INITIALIZE_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE, new Exception(nameof(_currentActivation)));
            }

            // Load the valid data files
            await _dataInfoHelperFunctions.CheckDataFilesAsync(_currentActivation.SubscriptionInfo, null);

            // Valid data files lead to the home-screen label, and otherwise a plain continue
            // label. OnContinueAsync makes the matching navigation choice.
            if (_dataInfoHelperFunctions.ValidDataFiles)
            {
                ContinueText = Resource.GO_TO_HOME_SCREEN;
            }
            else
            {
                ContinueText = Resource.CONTINUE;
            }
        }

        /// <summary>
        /// Checks the data files again instead of reusing the result from Initialize, so navigation
        /// follows their state at the time of the click. It relies on Initialize having set
        /// _currentActivation.
        /// </summary>
        private async Task OnContinueAsync()
        {
            // Load the valid data files
            await _dataInfoHelperFunctions.CheckDataFilesAsync(_currentActivation.SubscriptionInfo, null);

            if (_dataInfoHelperFunctions.ValidDataFiles)
            {
                NavigateToMainMenu();
            }
            else
            {
                NavigateToStartup();
            }
        }
        #endregion

        #region Private Methods
        private void NavigateToMainMenu()
        {
            _crsMediatorService.Notify("GoToMainMenu", null);
        }

        private void NavigateToStartup()
        {
            _crsMediatorService.Notify("GoToStartup", null);
        }
        #endregion

        #region Fields
        private readonly ILogger _logger;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly IDataInfoHelperFunctions _dataInfoHelperFunctions;
        private readonly ICRSMediatorService _crsMediatorService;
        private IActivation _currentActivation;
        private string _licenseCode;
        private string _companyName;
        private string _deviceID;
        private string _crsSubscriptionEdition;
        private string _crsSubscriptionSoftware;
        private string _crsSubscriptionDatabase;
        private string _crsSubscriptionEndDate;
        private bool _showSiteLicenseElement;
        private string _continueText;
        #endregion
    }

}
