/*
 * Read-only header and message text describing a failed result.
 */
namespace com.fennozo.CRS.Windows.Models.FailedResultMessage
{
    public interface IFailedResultMessage
    {
        string Header { get; }
        string Message { get; }
    }
}
