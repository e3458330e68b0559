/*
 * Outcomes and stages of a background scheduler update, with explicit values from Undefined at 0
 * to UpdateCancelledByUser at 7.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum BackgroundSchedulerUpdateStatus
    {
        Undefined = 0,
        NoUpdateAvailable = 1,
        UpdateFailed = 2,
        UpdateSuccessful = 3,
        UpdateDownloading = 4,
        UpdateInstalling = 5,
        UpdatePaused = 6,
        UpdateCancelledByUser = 7
    }
}
