/*
 * A handover form page whose Content returns the page instance itself.
 */
namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol.Pages;

public class AddRecipientsPage: IHandoverFormPage
{
    public object Content => this;
}
