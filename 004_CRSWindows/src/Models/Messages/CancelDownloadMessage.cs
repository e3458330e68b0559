namespace com.fennozo.CRS.Windows.Models.Messages
{
    /// <summary>
    /// Asks the running download to stop.
    /// </summary>
    public class CancelDownloadMessage
    {
    }
}
