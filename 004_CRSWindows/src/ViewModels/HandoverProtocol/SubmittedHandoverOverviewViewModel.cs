/*
 * Lists submitted handovers, newest first. LoadingCommand fetches statuses from the protocol
 * service and replaces Forms with a sorted list. Selecting an entry passes its status to the
 * mediator under the key GoToHandoverSubmittedFrom.
 */
using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.HandoverProtocol;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;

public class SubmittedHandoverOverviewViewModel : ViewModelBase
{
    private readonly IHandoverProtocolService _handoverProtocolService;
    private readonly ICRSMediatorService _crsMediatorService;
    private bool _isBusy;

    private List<HandoverStatus> _forms;
    public RelayCommand LoadingCommand { get; }
    public RelayCommand<HandoverStatus> SelectedItemCommand { get; }
    public bool IsBusy
    {
        get => _isBusy;
        set => Set(ref _isBusy, value);
    }
    
    public List<HandoverStatus> Forms
    {
        get => _forms;
        set => Set(ref _forms, value);
    }
    
    public SubmittedHandoverOverviewViewModel(IHandoverProtocolService handoverProtocolService,
        ICRSMediatorService crsMediatorService)
    {
        _handoverProtocolService = handoverProtocolService ?? throw new ArgumentNullException(nameof(handoverProtocolService));
        _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
        
        LoadingCommand  = new RelayCommand(async () => await LoadAsync(), false);
        
        SelectedItemCommand = new RelayCommand<HandoverStatus>(OnSubmittedFormSelected, false);
    }
    
    private void OnSubmittedFormSelected(HandoverStatus handoverStatus)
    {
        // A null selection is ignored, so no navigation takes place.
        if(handoverStatus == null)
            return;
        
        _crsMediatorService.Notify("GoToHandoverSubmittedFrom", handoverStatus);
    }

    private async Task LoadAsync()
    {
        IsBusy = true;
        try
        {
            var formStatuses = await _handoverProtocolService.GetSubmittedHandoverStatuses();
            // Sorted by CreationTime in descending order. For example, an entry created at 10:00
            // comes before one created at 09:00 on the same day.
            Forms = formStatuses.OrderByDescending(handovers => handovers.CreationTime).ToList();
        }
        catch (Exception ex)
        {
            // On failure the error goes only to debug output and Forms keeps its previous list;
            // IsBusy is reset in finally.
            System.Diagnostics.Debug.WriteLine(ex);
        }
        finally
        {
            IsBusy = false;
        }
    }
}
