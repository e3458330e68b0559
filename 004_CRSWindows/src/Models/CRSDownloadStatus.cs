/*
 * Download lifecycle states numbered 1 to 6; the default value 0 has no name.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum CRSDownloadStatus
    {
        DOWNLOAD_EMPTY = 1,
        DOWNLOAD_IN_PROGRESS = 2,
        DOWNLOAD_READY = 3,
        DOWNLOAD_PROCESSING = 4,
        DOWNLOAD_INSTALLED = 5,
        DOWNLOAD_CANCELED = 6
    }
}
