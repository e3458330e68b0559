/*
 * Fills the success screen after activation. LoadingCommand reads the active subscription's
 * license data into bindable properties, loads subscription info on the activation captured at
 * construction, and checks the data files to choose the button caption. ContinueCommand starts the
 * inter-process communication server, checks the data files again, and sends the user through the
 * mediator to the main menu or to startup. Both commands wrap async methods in lambdas that
 * RelayCommand runs as async void, so Execute returns at the first await.
 */
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels;

public class ActivationSuccessfulViewModel : ViewModelBase
{
    
    // Constructors

    public ActivationSuccessfulViewModel(
        ILogger<ActivationSuccessfulViewModel> logger,
        IActivationHelperFunctions activationFunctions,
        IDataInfoHelperFunctions dataInfoHelperFunctions,
        ICRSMediatorService crsMediatorService,
        IInterProcessCommunicationService interProcessCommunicationService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _activationHelperFunctions = activationFunctions ?? throw new ArgumentNullException(nameof(activationFunctions));
        _dataInfoHelperFunctions = dataInfoHelperFunctions ?? throw new ArgumentNullException(nameof(dataInfoHelperFunctions));
        _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
        _interProcessCommunicationService = interProcessCommunicationService ?? throw new ArgumentNullException(nameof(interProcessCommunicationService));
        
        // The activation is read only once, here, so later changes to the helper's Activation are
        // not seen unless CurrentActivation is set again.
        _currentActivation = _activationHelperFunctions.Activation;
        
        LoadingCommand = new RelayCommand(async () => await Initialize());
        ContinueCommand = new RelayCommand( async () => await OnContinueAsync());
    }


    // Properties

    enum Errors
    {
        /// <summary>
        /// Each code is passed to CRSException.Create by exactly one check in Initialize, so a
        /// thrown error points back to the step that failed.
        /// </summary>
        INITIALIZE_CURRENTACTIVATION_NULL_REFERENCE = 49701,
        INITIALIZE_LOADSUBSCRIPTIONINFO_ERROR = 49702,
        INITIALIZE_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE = 49703
    }

    private IActivation _currentActivation;
    public IActivation CurrentActivation
    {
        get => _currentActivation;
        set => Set(ref _currentActivation, value);
    }

    private readonly ILogger _logger;

    private readonly IActivationHelperFunctions _activationHelperFunctions;

    private readonly IDataInfoHelperFunctions _dataInfoHelperFunctions;

    private readonly ICRSMediatorService _crsMediatorService;
    
    private readonly IInterProcessCommunicationService _interProcessCommunicationService;
    
    private string _licenseCode;
    public string LicenseCode
    {
        get => _licenseCode;
        set => Set(ref _licenseCode, value);
    }

    private string _companyName;
    public string CompanyName
    {
        get => _companyName;
        set => Set(ref _companyName, value);
    }

    private string _deviceID;
    public string DeviceID
    {
        get => _deviceID;
        set => Set(ref _deviceID, value);
    }

    private string _crsSubscriptionEdition;
    public string CrsSubscriptionEdition
    {
        get => _crsSubscriptionEdition;
        set => Set(ref _crsSubscriptionEdition, value);
    }

    private string _crsSubscriptionSoftware;
    public string CrsSubscriptionSoftware
    {
        get => _crsSubscriptionSoftware;
        set => Set(ref _crsSubscriptionSoftware, value);
    }

    private string _crsSubscriptionDatabase;
    public string CrsSubscriptionDatabase
    {
        get => _crsSubscriptionDatabase;
        set => Set(ref _crsSubscriptionDatabase, value);
    }

    private string _crsSubscriptionEndDate;
    public string CrsSubscriptionEndDate
    {
        get => _crsSubscriptionEndDate;
        set => Set(ref _crsSubscriptionEndDate, value);
    }
    
    private bool _showSiteLicenseElement;
    public bool ShowSiteLicenseElement
    {
        get => _showSiteLicenseElement;
        set => Set(ref _showSiteLicenseElement, value);
    }

    private string _continueText;
    public string ContinueText
    {
        get => _continueText;
        set => Set(ref _continueText, value);
    }

    public RelayCommand ContinueCommand { get; set; }

    public RelayCommand LoadingCommand { get; set; }


    // Public methods
    
    private async Task Initialize()
    {
        // The license fields are assigned before any of the checks below, so they stay on screen
        // even when a later check throws.
        var activeSubscriptionInfo = await _activationHelperFunctions.LoadActiveSubscriptionInfoAsync();

        LicenseCode = activeSubscriptionInfo.LicenseCode;
        CompanyName = activeSubscriptionInfo.CompanyName;
        DeviceID = activeSubscriptionInfo.DeviceID;
        CrsSubscriptionEdition = activeSubscriptionInfo.SubscriptionEdition;
        CrsSubscriptionDatabase = activeSubscriptionInfo.SubscriptionDatabase;
        CrsSubscriptionSoftware = activeSubscriptionInfo.SubscriptionSoftware;
        CrsSubscriptionEndDate = activeSubscriptionInfo.SubscriptionEndDate;
        // Only a SITE license shows the site-license element; any other LicenseType hides it.
        ShowSiteLicenseElement = activeSubscriptionInfo.LicenseType == LicenseType.SITE;

        if (CurrentActivation is null)
        {
            throw Models.Exceptions.CRSException.Create((int)Errors.INITIALIZE_CURRENTACTIVATION_NULL_REFERENCE, new Exception(nameof(CurrentActivation)));
        }
        
        // LoadSubscriptionInfo reports failure as a non-zero code. For example, a return of 3
        // throws with the INITIALIZE_LOADSUBSCRIPTIONINFO_ERROR code and
        // "LoadSubscriptionInfoErrorCode=3" in the inner message.
        int loadSubscriptionInfoErrorCode = await CurrentActivation.LoadSubscriptionInfo();
        if (loadSubscriptionInfoErrorCode != 0)
        {
            string errorMessage = $"LoadSubscriptionInfo failed, {nameof(Initialize)}, LoadSubscriptionInfoErrorCode={loadSubscriptionInfoErrorCode}";
            throw Models.Exceptions.CRSException.Create((int)Errors.INITIALIZE_LOADSUBSCRIPTIONINFO_ERROR, new Exception(errorMessage));
        }

        // SubscriptionInfo is checked only after a successful load, because CheckDataFilesAsync
        // needs it next.
        if (CurrentActivation.SubscriptionInfo is null) 
        {
            throw Models.Exceptions.CRSException.Create((int)Errors.INITIALIZE_CURRENTACTIVATION_SUBSCRIPTIONINFO_NULL_REFERENCE, new Exception(nameof(CurrentActivation)));
        }

        // CheckDataFilesAsync sets ValidDataFiles, which is read right after, so the await must
        // finish before the caption is chosen.
        await _dataInfoHelperFunctions.CheckDataFilesAsync(_currentActivation.SubscriptionInfo, null);
        // Valid files mean Continue will lead to the main menu, so the caption names the home
        // screen; otherwise the generic CONTINUE text is shown.
        if (_dataInfoHelperFunctions.ValidDataFiles)
        {
            ContinueText = global::CRS.Fennozo.Resources.Windows.Resource.GO_TO_HOME_SCREEN;
        }
        else
        {
            ContinueText = global::CRS.Fennozo.Resources.Windows.Resource.CONTINUE;
        }
    }
    
    // Private methods

    private async Task OnContinueAsync()
    {
        // The IPC server is started before navigation, whichever screen follows.
        await _interProcessCommunicationService.StartIPCServerAsync();
        // The files are checked again instead of reusing the result from Initialize, so the target
        // follows their state at the moment of the click.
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

    private void NavigateToMainMenu()
    {
        _crsMediatorService.Notify("GoToMainMenu", null);
    }

    private void NavigateToStartup()
    {
        // Unlike GoToMainMenu, this key passes true as its argument to the mediator.
        _crsMediatorService.Notify("GoToStartup", true);
    }
}
