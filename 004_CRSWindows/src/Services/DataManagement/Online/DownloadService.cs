using com.fennozo.CRS.Windows.Services.DataManagement.Contracts;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online;

/// <summary>
/// Service for Downloads from server.
/// </summary>
public class DownloadService : IDownloadService
{
    #region Constructor
    /// <summary>
    /// DIConstructor
    /// </summary>
    /// <param name="downloadApi"></param>

    public DownloadService(IDownloadApiClient downloadApi)
    {
        DownloadApi = downloadApi;
    }
    #endregion Constructor

    /// <summary>
    /// Injected once through the constructor and read-only, so it stays the same for the service's
    /// lifetime.
    /// </summary>
    public IDownloadApiClient DownloadApi { get; }
}
