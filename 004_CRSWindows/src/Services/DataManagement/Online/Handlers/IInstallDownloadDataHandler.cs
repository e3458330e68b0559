namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers
{
    /// <summary>
    /// Installs the downloaded update files.
    /// </summary>
    public interface IInstallDownloadDataHandler : IDownloadDataHandler
    {
    }
}
