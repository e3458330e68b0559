using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using CRS.Fennozo.Resources.Windows;
using Microsoft.Extensions.Logging;
using com.fennozo.DrasaZo.Models;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.BusinessServices
{
    /// <summary>
    /// Represents a implementation of the <see cref="IProcessDownloadDataBusinessService"/> interface.
    /// </summary>
    public class ProcessDownloadDataBusinessService : BusinessService, IProcessDownloadDataBusinessService
    {
        private readonly INetworkStatusHelperFunctions _networkStatusHelperFunctions;
        private readonly IGetDownloadDataHandler _getDownloadDataHandler;
        private readonly IInstallDownloadDataHandler _installDownloadDataHandler;
        private readonly ICleanupDownloadDataHandler _cleanupDownloadDataHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessDownloadDataBusinessService"/> class.
        /// </summary>
        /// <param name="logger">A generic interface for specialized global loggers allowing us to add extra log output.</param>
        /// <param name="networkStatusHelperFunctions">Network status helper functions object.</param>
        /// <param name="getDownloadDataHandler">Get download data handler object.</param>
        /// <param name="installDownloadDataHandler">Install download data handler object.</param>
        /// <param name="cleanupDownloadDataHandler">Cleanup download data handler object.</param>
        /// <exception cref="ArgumentNullException">Throws exception in case networkStatusHelperFunctions, getDownloadDataHandler, installDownloadDataHandler or cleanupDownloadDataHandler is null.</exception>
        public ProcessDownloadDataBusinessService(ILogger<ProcessDownloadDataBusinessService> logger,
                                                  INetworkStatusHelperFunctions networkStatusHelperFunctions,
                                                  IGetDownloadDataHandler getDownloadDataHandler,
                                                  IInstallDownloadDataHandler installDownloadDataHandler,
                                                  ICleanupDownloadDataHandler cleanupDownloadDataHandler)
            : base(logger)
        {
            _networkStatusHelperFunctions = networkStatusHelperFunctions ?? throw new ArgumentNullException(nameof(networkStatusHelperFunctions));
            _getDownloadDataHandler = getDownloadDataHandler ?? throw new ArgumentNullException(nameof(getDownloadDataHandler));
            _installDownloadDataHandler = installDownloadDataHandler ?? throw new ArgumentNullException(nameof(installDownloadDataHandler));
            _cleanupDownloadDataHandler = cleanupDownloadDataHandler ?? throw new ArgumentNullException(nameof(cleanupDownloadDataHandler));
        }

        /// <summary>
        /// Kicks off the download and installation process for update files by calling methods contained in the download data handler interface classes.
        /// </summary>
        /// <param name="updates">Collection of updates to be downloaded. </param>
        /// <param name="databaseRelease">A release version such as "2022-12", or "2023-01".</param>
        /// <param name="cancellationTokenSource">A signal, sent to the token's CancelAfter and Cancel methods, or assigned to its IsCancellationRequested property.</param>
        /// <param name="statusReport">Provides a handler for progress updates.</param>
        /// <returns>Generic task object.</returns>
        /// <exception cref="CRSException">Thrown when null parameter is detected.</exception>
        public async Task ExecuteAsync(IEnumerable<UpdateFile> updates, string databaseRelease, CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport)
        {
            ALogger.LogInformation("ExecuteAsync :: Start with download process");

            // Null arguments are wrapped in CRSException so callers get a CRS code. Here updates
            // gives 36001 and cancellationTokenSource gives 36002.
            if (updates == null)
            {
                throw CRSException.Create((int)Errors.EXECUTEASYNC_UPDATES_NULL_ARG, new ArgumentNullException(nameof(updates)));
            }

            if (cancellationTokenSource == null)
            {
                throw CRSException.Create((int)Errors.EXECUTEASYNC_CANCELLATIONTOKENSOURCE_NULL_ARG, new ArgumentNullException(nameof(cancellationTokenSource)));
            }

            // This uses the cached InternetAvailable flag, not the reachability service. Any value
            // other than AVAILABLE cancels the run. It reports code 36003 and returns without
            // throwing.
            if (_networkStatusHelperFunctions.InternetAvailable != InternetAvailability.AVAILABLE)
            {
                ALogger.LogInformation("ExecuteAsync :: No internet connection available. Check connection");

                statusReport.Report(new DownloadStatusReport()
                {
                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                    ErrorInfo = new ErrorInfoModel()
                    {
                        Code = (int)Errors.EXECUTEASYNC_NO_CONNECTION_AVAILABLE,
                        Description = Resource.INTERNET_CONNECTION_IS_REQUIRED
                    }
                });

                return;
            }

            ALogger.LogInformation("ExecuteAsync :: Internet connection is available");
            // Successors are re-linked on each call to fix the order get, then install, then
            // cleanup. Install reads files from the download folder, so it must follow get.
            this._getDownloadDataHandler.SetSuccessor(this._installDownloadDataHandler);
            this._installDownloadDataHandler.SetSuccessor(this._cleanupDownloadDataHandler);

            ALogger.LogInformation("ExecuteAsync :: Start downloading the files");
            // Only the head of the chain is awaited. Each handler calls its own successor, as
            // InstallDownloadDataHandler does.
            await this._getDownloadDataHandler.HandleAsync(updates, databaseRelease, cancellationTokenSource, statusReport);

            // DOWNLOAD_READY is reported only when the whole chain returns without throwing. An
            // exception from any handler propagates, and this report is skipped.
            statusReport.Report(new DownloadStatusReport()
            {
                DownloadStatus = CRSDownloadStatus.DOWNLOAD_READY,
            });
        }

        /// <summary>
        /// This enum is used to set the CRS error codes of the ProcessDownloadDataBusinessService class. The error values must be in the range of 36001 and 36100.
        /// </summary>
        private enum Errors
        {
            /// <summary>
            /// The codes are implicit increments: 36001, 36002, 36003. Append new members at the
            /// end so existing codes keep their values, and stay within 36001 to 36100.
            /// </summary>
            EXECUTEASYNC_UPDATES_NULL_ARG = 36001,
            EXECUTEASYNC_CANCELLATIONTOKENSOURCE_NULL_ARG,
            EXECUTEASYNC_NO_CONNECTION_AVAILABLE,
        }
    }
}
