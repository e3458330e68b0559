/*
 * Shows a failed-activation screen. A caller hands in a failure message through SetResultMessage,
 * LoadingCommand copies its header and text into bindable properties, and BackCommand asks the
 * mediator to go back. SetResultMessage has to run before LoadingCommand executes, because
 * Initialize reads _resultMessage without a null check.
 */
using com.fennozo.CRS.Windows.Models.FailedResultMessage;
using com.fennozo.CRS.Windows.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels;

public class ActivationFailureViewModel : ViewModelBase
{

    // Constructors
    
    public ActivationFailureViewModel(ICRSMediatorService crsMediatorService)
    {
        _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));

        LoadingCommand = new RelayCommand(Initialize);
        BackCommand = new RelayCommand(NavigateBack);
    }


    // Properties

    private IFailedResultMessage _resultMessage;

    private readonly ICRSMediatorService _crsMediatorService;

    private string _failedHeader;
    public string FailedHeader
    {
        get => _failedHeader;
        set => Set(ref _failedHeader, value);
    }

    private string _failedResultMessage;
    public string FailedResultMessage
    {
        get => _failedResultMessage;
        set => Set(ref _failedResultMessage, value);
    }


    // Commands

    public RelayCommand LoadingCommand { get; }
    public RelayCommand BackCommand { get; }


    // Public methods

    /**
     * Initialize the View.
     */
    private void Initialize()
    {
        // A null, empty or whitespace-only header falls back to the localized
        // ACTIVATION_RESULT_HEADER_FAILED text, while the message text is copied as is.
        FailedHeader = !string.IsNullOrWhiteSpace(_resultMessage.Header) ? _resultMessage.Header :
            global::CRS.Fennozo.Resources.Windows.Resource.ACTIVATION_RESULT_HEADER_FAILED;
        FailedResultMessage = _resultMessage.Message;
    }

    public void SetResultMessage(Object? resultMessage)
    {
        if (resultMessage is not null)
        {
            // A non-null argument that does not implement IFailedResultMessage throws
            // InvalidCastException here.
            _resultMessage = ((IFailedResultMessage)resultMessage);
        }
        else
        {
            // Null input gets the shared null-object instance, so Initialize still has a message
            // to read.
            _resultMessage = NullFailedResultMessage.Instance;
        }
    }


    // Private methods
    
    private void NavigateBack()
    {
        _crsMediatorService.Notify("GoBack", null);
    }
}
