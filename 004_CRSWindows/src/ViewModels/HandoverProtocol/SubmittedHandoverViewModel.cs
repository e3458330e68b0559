/*
 * Holds the details of one submitted handover for display. SetForm copies its id, creation time
 * and recipient statuses from a HandoverStatus.
 */
using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using GalaSoft.MvvmLight;

namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;

public class SubmittedHandoverViewModel : ViewModelBase
{
    private string _handoverId;
    private DateTime _creationTime;
    private List<RecipientStatus> _recipients;
    
    public string HandoverId
    {
        get => _handoverId;
        set => Set(ref _handoverId, value);
    }
    public DateTime CreationTime
    {
        get => _creationTime;
        set => Set(ref _creationTime, value);
    }
    public List<RecipientStatus> Recipients
    {
        get => _recipients;
        set => Set(ref _recipients, value);
    }
    
    public void SetForm(object form)
    {
        // Any other argument, null included, leaves all properties unchanged.
        if (form is HandoverStatus status)
        {
            HandoverId = status.HandoverId;
            CreationTime = status.CreationTime;
            // Recipients are copied into a new list sorted by mail address in ascending order.
            Recipients = status.RecipientStatuses.OrderBy(recipient => recipient.RecipientMail).ToList();
        }
    }
}
