using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.BusinessServices
{
    /// <summary>
    /// Checks whether a data release or database update is available.
    /// </summary>
    public interface ICheckDownloadDataBusinessService
    {
        /// <summary>
        /// Executes the check database update asynchronous.
        /// </summary>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="statusReport">The status report.</param>
        /// <param name="newestSoftwareVersion">The newest software version.</param>
        /// <returns>The result of the database update check.</returns>
        Task<ICheckDatabaseUpdateResultModel> ExecuteAsync(CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport, string? newestSoftwareVersion = null);
    }
}
