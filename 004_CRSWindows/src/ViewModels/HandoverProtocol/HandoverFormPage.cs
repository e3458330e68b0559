/*
 * Names the four pages of the handover protocol form.
 */
namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol
{
    public enum HandoverFormPage
    {
        Form,
        AttachMedia,
        Notes,
        Recipients
    }
}
