/*
 * A handover form page that exposes itself as its Content.
 */
namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol.Pages;

public class AttachMediaPage: IHandoverFormPage
{
    public object Content => this;
}
