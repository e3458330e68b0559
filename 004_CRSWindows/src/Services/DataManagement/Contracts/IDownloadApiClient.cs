using System.Threading.Tasks;

using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Contracts;

/// <summary>
/// Downloads an update file from the file storage.
/// </summary>
public interface IDownloadApiClient
{
    /// <summary>
    /// Downloads the file described by the model into its output folder, resuming partial files.
    /// </summary>
    Task DownloadToFileAsync(ProcessDownloadModel processDownloadModel);
}
