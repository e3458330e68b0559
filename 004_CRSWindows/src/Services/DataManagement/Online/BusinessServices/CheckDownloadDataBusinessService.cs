using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.Reachability;
using CRS.Fennozo.Resources.Windows;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.BusinessServices
{
    /// <summary>
    /// Represents a implementation of the <see cref="ICheckDownloadDataBusinessService"/> interface.
    /// </summary>
    public class CheckDownloadDataBusinessService : BusinessService, ICheckDownloadDataBusinessService
    {
        private readonly ICheckAvailableDataReleaseUpdateHandler _checkAvailableDataReleaseUpdateHandler;
        private readonly ICheckAvailableDatabaseUpdateHandler _checkAvailableDatabaseUpdateHandler;
        private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckDownloadDataBusinessService"/> class.
        /// </summary>
        /// <param name="logger">A generic interface for specialized global loggers allowing us to add extra log output.</param>
        /// <param name="checkAvailableDataReleaseUpdateHandler">Check available data release update handler object.</param>
        /// <param name="checkAvailableDatabaseUpdateHandler">Check available database update handler object.</param>
        /// <param name="checkFennozoServiceReachabilityBusinessService">Check fennozo service reachability business service object.</param>
        /// <exception cref="ArgumentNullException">Throws exception in case checkAvailableDataReleaseUpdateHandler, checkAvailableDatabaseUpdateHandler or checkFennozoServiceReachabilityBusinessService is null.</exception>
        public CheckDownloadDataBusinessService(ILogger<CheckDownloadDataBusinessService> logger,
                                                ICheckAvailableDataReleaseUpdateHandler checkAvailableDataReleaseUpdateHandler,
                                                ICheckAvailableDatabaseUpdateHandler checkAvailableDatabaseUpdateHandler,
                                                ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService)
            : base(logger)
        {
            _checkAvailableDataReleaseUpdateHandler = checkAvailableDataReleaseUpdateHandler ?? throw new ArgumentNullException(nameof(checkAvailableDataReleaseUpdateHandler));
            _checkAvailableDatabaseUpdateHandler = checkAvailableDatabaseUpdateHandler ?? throw new ArgumentNullException(nameof(checkAvailableDatabaseUpdateHandler));
            _checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
        }

        /// <summary>
        /// Executes the check database update asynchronous.
        /// </summary>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="statusReport">The status report.</param>
        /// <param name="newestSoftwareVersion">The newest software version.</param>
        /// <returns>The result of the database update check.</returns>
        /// <exception cref="ArgumentNullException">cancellationTokenSource</exception>
        /// <exception cref="ArgumentNullException">statusReport</exception>
        public async Task<ICheckDatabaseUpdateResultModel> ExecuteAsync(CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport, string? newestSoftwareVersion = null)
        {
            ALogger.LogTrace("Executing ExecuteAsync");
            ALogger.LogInformation("ExecuteAsync :: Check for updates");

            if (cancellationTokenSource == null)
            {
                throw new ArgumentNullException(nameof(cancellationTokenSource));
            }

            if (statusReport == null)
            {
                throw new ArgumentNullException(nameof(statusReport));
            }

            ALogger.LogInformation("ExecuteAsync :: ExecuteAsync ICheckFennozoServiceReachabilityBusinessService");
            // Reachability is checked before the handler chain runs. When it returns false,
            // nothing is downloaded or queried.
            bool serviceReachabilityResult = await _checkFennozoServiceReachabilityBusinessService.ExecuteAsync("Update + KB service");
            if (!serviceReachabilityResult)
            {
                ALogger.LogWarning("ExecuteAsync :: No internet connection available. Check connection");

                // The caller learns about the failure only through this progress report. It
                // carries code 35001 and the localized "internet connection is required" text.
                statusReport.Report(new DownloadStatusReport()
                {
                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                    ErrorInfo = new ErrorInfoModel()
                    {
                        Code = (int)Errors.EXECUTEASYNC_NO_CONNECTION_AVAILABLE,
                        Description = Resource.INTERNET_CONNECTION_IS_REQUIRED
                    }
                });

                // Returns the shared null-object result instead of null or throwing, so callers
                // always get a model back, even when offline.
                return NullCheckDatabaseUpdateResultModel.Instance;
            }

            ALogger.LogInformation("ExecuteAsync :: Internet connection is available");
            ALogger.LogInformation("ExecuteAsync :: SetSuccessor ICheckAvailableDatabaseUpdateHandler");
            // The link is set again on every call, so release updates are always checked first and
            // the database-update handler runs as its successor. Swapping the two reverses the
            // chain order.
            _checkAvailableDataReleaseUpdateHandler.SetSuccessor(_checkAvailableDatabaseUpdateHandler);
            // newestSoftwareVersion may be null and is passed through as is. The chain's result is
            // returned without inspection.
            ICheckDatabaseUpdateResultModel chainResult = await _checkAvailableDataReleaseUpdateHandler.HandleAsync(cancellationTokenSource, statusReport, newestSoftwareVersion);
            return chainResult;
        }

        /// <summary>
        /// This enum is used to set the CRS error codes of the CheckDownloadDataBusinessService class. The error values must be in the range of 35001 and 35100.
        /// </summary>
        private enum Errors
        {
            /// <summary>
            /// New codes must stay within 35001 to 35100 so they do not overlap other classes'
            /// ranges. For example, ProcessDownloadDataBusinessService uses 36001 to 36100.
            /// </summary>
            EXECUTEASYNC_NO_CONNECTION_AVAILABLE = 35001
        }
    }
}
