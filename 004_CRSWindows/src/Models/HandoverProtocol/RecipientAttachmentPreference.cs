/*
 * Says whether a recipient's item is linked or attached, with Linked at zero.
 */
namespace com.fennozo.CRS.Windows.Models.HandoverProtocol
{
    public enum RecipientAttachmentPreference
    {
        Linked,
        Attached
    }
}
