/*
 * A handover form page whose Content is the page object itself.
 */
namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol.Pages;

public class AddNotesPage : IHandoverFormPage
{
    public object Content => this;
}
