namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;

/// <summary>
/// Downloads the update files into the download folder.
/// </summary>
public interface IGetDownloadDataHandler : IDownloadDataHandler
{
}
