/*
 * Maps each BackgroundSchedulerUpdateStatus value to a localized display string from the Resource
 * class, so callers can show the scheduler's update state as text.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Models;

namespace com.fennozo.CRS.Windows.Extension.BackgroundManagement;

public static class BackgroundSchedulerUpdateStatusExtension {

    /// <summary>
    /// A value with no case in the switch, such as a number cast to the enum, falls through and
    /// returns an empty string instead of throwing.
    /// </summary>
    public static string ToTranslatedString( this BackgroundSchedulerUpdateStatus backgroundSchedulerUpdateStatus ) {
        string result = string.Empty;
        
        switch( backgroundSchedulerUpdateStatus ) {
            case BackgroundSchedulerUpdateStatus.NoUpdateAvailable:
                result = Resource.NO_UPDATES_AVAILABLE;
                break;
            // Undefined gets the generic unknown-status text. This differs from an unlisted value,
            // which returns an empty string.
            case BackgroundSchedulerUpdateStatus.Undefined:
                result = Resource.UNKNOWN_STATUS;
                break;
            case BackgroundSchedulerUpdateStatus.UpdateCancelledByUser:
                result = Resource.UPDATE_CANCELLED_BY_USER;
                break;
            case BackgroundSchedulerUpdateStatus.UpdateDownloading:
                result = Resource.DOWNLOAD_IN_PROGRESS;
                break;
            // The failed and successful states use the database-update texts.
            case BackgroundSchedulerUpdateStatus.UpdateFailed:
                result = Resource.UPDATE_DB_FAILED;
                break;
            case BackgroundSchedulerUpdateStatus.UpdateInstalling:
                result = Resource.INSTALLING_UPDATE;
                break;
            case BackgroundSchedulerUpdateStatus.UpdatePaused:
                result = Resource.UPDATE_PAUSED;
                break;
            case BackgroundSchedulerUpdateStatus.UpdateSuccessful:
                result = Resource.UPDATE_DB_SUCCESSFUL;
                break;
        }

        return result;
    }
}
