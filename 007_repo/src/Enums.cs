/*
 * Status enumerations with no explicit values, so members number from 0 in declaration order and
 * UNKNOWN and NOT_STARTED are each enum's default.
 */
namespace com.fennozo.DrasaZo
{
    public enum DatabaseUpdateFileStatus
    {
        UNKNOWN,
        UPDATED,
        NEW
    }

    public enum FileDownloadStatus
    {
        NOT_STARTED,
        RUNNING,
        COMPLETED,
        NOT_AUTHORISED,
        SOURCE_NOT_FOUND,
        DESTINATION_NOT_FOUND,
        CANCELLED,
        UNKNOWN_WEBERROR,
        UNABLE_TO_COPY,
        NOT_RESUMABLE,
        FAILED,
        PENDING,
        PAUSED,
        MOVING,
        WAITING_TO_MOVE,
        MOVE_FAILED,
        CONNECTION_TIMEOUT
    }
}
