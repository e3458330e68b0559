namespace com.fennozo.CRS.Windows.Services.DataManagement.Contracts;

/// <summary>
/// Service for Downloads from server.
/// </summary>
public interface IDownloadService
{
    /// <summary>
    /// Client used to download update files from the file storage.
    /// </summary>
    IDownloadApiClient DownloadApi { get; }
}
