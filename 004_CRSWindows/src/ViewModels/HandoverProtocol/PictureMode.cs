/*
 * Four picture modes for the handover protocol: show camera, take picture, show snapshot, show
 * picture.
 */
namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol
{
    public enum PictureMode
    {
        ShowCamera,
        TakePicture,
        ShowSnapshot,
        ShowPicture
    }
}
