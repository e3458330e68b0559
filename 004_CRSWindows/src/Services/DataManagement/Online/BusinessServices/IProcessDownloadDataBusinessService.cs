using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.DrasaZo.Models;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.BusinessServices
{
    /// <summary>
    /// Downloads, installs and cleans up update files.
    /// </summary>
    public interface IProcessDownloadDataBusinessService
    {
        /// <summary>
        /// Kicks off the download and installation process for update files.
        /// </summary>
        /// <param name="updates">Collection of updates to be downloaded. </param>
        /// <param name="databaseRelease">A release version such as "2022-12", or "2023-01".</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="statusReport">Provides a handler for progress updates.</param>
        Task ExecuteAsync(IEnumerable<UpdateFile> updates, string databaseRelease, CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport);
    }
}
