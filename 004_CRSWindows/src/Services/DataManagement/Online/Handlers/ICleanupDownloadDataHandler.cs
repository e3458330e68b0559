namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;

/// <summary>
/// Deletes the downloaded temporary files.
/// </summary>
public interface ICleanupDownloadDataHandler : IDownloadDataHandler
{
}
