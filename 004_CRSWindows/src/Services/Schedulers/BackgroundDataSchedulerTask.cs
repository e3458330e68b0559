/*
 * Runs one background pass that calls the activation helper's auto-renew and the preference sync,
 * asks the check service whether a database update exists, and if so downloads it within a time
 * limit and then installs it. A single BackgroundSchedulerInfo record is loaded at the start and
 * updated as each stage reports its status. It is saved through the scheduler info service so the
 * status and error text persist. The check, download and install stages mark the status
 * UpdateFailed and then throw a CRSException carrying a stage-specific code. Progress callbacks
 * can also mark the status UpdateFailed. RunAsync logs whatever reaches it and marks the run
 * finished in a finally block.
 */
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.BusinessServices;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.Schedulers
{
    public class BackgroundDataSchedulerTask : BusinessService, IBackgroundDataSchedulerTask
    {
        private readonly ICRSSchedulerInfoService _cRSSchedulerInfoService;
        private readonly ICheckDownloadDataBusinessService _checkDownloadDataBusinessService;
        private readonly IGetDownloadDataHandler _getDownloadDataHandler;
        private readonly IInstallDownloadDataHandler _installDownloadDataHandler;
        private readonly ICleanupDownloadDataHandler _cleanupDownloadDataHandler;
        private readonly IActivationHelperFunctions _activationHelperFunctions;

        private readonly ICRSPreferenceService _crsPreferenceService;

        private readonly ILogger<BackgroundDataSchedulerTask> _logger;

        /// <summary>
        /// In-memory status record shared by every step. It is null until RunAsync loads it through
        /// the Initialized state, so no other state update or status write may run before that.
        /// </summary>
        private BackgroundSchedulerInfo _backgroundSchedulerInfo;

        public BackgroundDataSchedulerTask(ILogger<BackgroundDataSchedulerTask> logger,
                                           ICRSPreferenceService cRSPreferenceService,
                                           ICRSSchedulerInfoService cRSSchedulerInfoService,
                                           ICheckDownloadDataBusinessService checkDownloadDataBusinessService,
                                           IGetDownloadDataHandler getDownloadDataHandler,
                                           IInstallDownloadDataHandler installDownloadDataHandler,
                                           ICleanupDownloadDataHandler cleanupDownloadDataHandler,
                                           IActivationHelperFunctions activationHelperFunctions)
                                           : base(logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _crsPreferenceService = cRSPreferenceService ?? throw new ArgumentNullException(nameof(cRSPreferenceService));
            _cRSSchedulerInfoService = cRSSchedulerInfoService ?? throw new ArgumentNullException(nameof(cRSSchedulerInfoService));
            _checkDownloadDataBusinessService = checkDownloadDataBusinessService ?? throw new ArgumentNullException(nameof(checkDownloadDataBusinessService));
            _getDownloadDataHandler = getDownloadDataHandler ?? throw new ArgumentNullException(nameof(getDownloadDataHandler));
            _installDownloadDataHandler = installDownloadDataHandler ?? throw new ArgumentNullException(nameof(installDownloadDataHandler));
            _cleanupDownloadDataHandler = cleanupDownloadDataHandler ?? throw new ArgumentNullException(nameof(cleanupDownloadDataHandler));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
        }

        /// <summary>
        /// Exceptions thrown inside the try, including CRSExceptions rethrown by the stages, are
        /// logged and not propagated. A caller only sees failures from the initial load and save.
        /// The finally block clears the in-progress flag and saves, whether the run succeeded,
        /// failed or was paused.
        /// </summary>
        public async Task RunAsync(TimeSpan timeSpanMaximumExecutionTime, CancellationTokenSource cancellationTokenSource)
        {
            UpdateBackgroundSchedulerInfo(BackgroundDataSchedulerTaskState.Initialized);
            try
            {
                // Auto-renew and settings sync run before the update check. An exception from
                // either skips the check entirely and goes to the catch below.
                await _activationHelperFunctions.TryAutoRenewOnlineAsync();

                await _crsPreferenceService.SyncSettingsWithAzure(cancellationTokenSource.Token);

                var checkDataResultModel = await IsOnlineUpdateAvailableAsync(cancellationTokenSource);
                // When no update is available nothing more happens here, because the check has
                // already saved NoUpdateAvailable.
                if (checkDataResultModel.IsDatabaseUpdateAvailable)
                {
                    await ExecuteOnlineUpdateAsync(checkDataResultModel, cancellationTokenSource, timeSpanMaximumExecutionTime);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occured during the run of the background task");
            }
            finally
            {
                UpdateBackgroundSchedulerInfo(BackgroundDataSchedulerTaskState.Finished);
            }
        }

        /// <summary>
        /// Initialized loads the stored record, resets the result, flag and error text, and stamps
        /// the check time before saving. The two in-progress states only set the flag in memory,
        /// and that value reaches storage with the next save. Finished clears the flag and saves.
        /// Undefined falls to the default branch and changes nothing.
        /// </summary>
        private void UpdateBackgroundSchedulerInfo(BackgroundDataSchedulerTaskState backgroundDataSchedulerTaskState)
        {
            switch (backgroundDataSchedulerTaskState)
            {
                case BackgroundDataSchedulerTaskState.Initialized:
                    _backgroundSchedulerInfo = _cRSSchedulerInfoService.Load();
                    _backgroundSchedulerInfo.LastOnlineUpdateCheckResult = BackgroundSchedulerUpdateStatus.Undefined;
                    _backgroundSchedulerInfo.IsBackgroundOnlineUpdateInProgress = false;
                    _backgroundSchedulerInfo.OnlineErrorMessage = string.Empty;
                    _backgroundSchedulerInfo.LastUpdateCheck = DateTime.Now;
                    _cRSSchedulerInfoService.Save(_backgroundSchedulerInfo);
                    break;
                case BackgroundDataSchedulerTaskState.CheckingForOnlineUpdate:
                case BackgroundDataSchedulerTaskState.UpdatingOnline:
                    _backgroundSchedulerInfo.IsBackgroundOnlineUpdateInProgress = true;
                    break;
                case BackgroundDataSchedulerTaskState.Finished:
                    _backgroundSchedulerInfo.IsBackgroundOnlineUpdateInProgress = false;
                    _cRSSchedulerInfoService.Save(_backgroundSchedulerInfo);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Records a stage result and saves at once. A null or whitespace message keeps the
        /// previous error text, which Initialized reset to empty. For example, a NoUpdateAvailable
        /// call leaves OnlineErrorMessage as it was.
        /// </summary>
        private void UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus backgroundSchedulerUpdateStatus, string errorMessage = null)
        {
            _backgroundSchedulerInfo.LastOnlineUpdateCheckResult = backgroundSchedulerUpdateStatus;
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                _backgroundSchedulerInfo.OnlineErrorMessage = errorMessage;
            }
            _cRSSchedulerInfoService.Save(_backgroundSchedulerInfo);
        }

        private async Task ExecuteOnlineUpdateAsync(ICheckDatabaseUpdateResultModel checkDataResultModel, CancellationTokenSource cancellationTokenSource, TimeSpan timeSpanMaximumExecutionTime)
        {
            UpdateBackgroundSchedulerInfo(BackgroundDataSchedulerTaskState.UpdatingOnline);
            ALogger.LogTrace("Executing BackgroundDataSchedulerBusinessService::ExecuteOnlineUpdateAsync");

            // A null model ends the update after the in-progress flag was set in memory but before
            // any download status is written.
            if (checkDataResultModel == null)
            {
                return;
            }

            // Install runs only when the download finished in time. A timeout returns false, so
            // install is skipped.
            if (await DownloadOnlineUpdateAsync(checkDataResultModel, cancellationTokenSource, timeSpanMaximumExecutionTime))
            {
                await InstallDownloadedUpdateAsync(checkDataResultModel, cancellationTokenSource);
            }
        }

        private async Task<bool> DownloadOnlineUpdateAsync(ICheckDatabaseUpdateResultModel checkDataResultModel, CancellationTokenSource cancellationTokenSource, TimeSpan timeSpanMaximumExecutionTime)
        {
            ALogger.LogInformation("Download data");
            var returnValue = false;

            try
            {
                var progress = GetProgressDownloadStatusReport();
                ALogger.LogInformation("Online data install will be started");
                // The handler receives the same token source that is cancelled on timeout below,
                // which is how the running download is told to stop.
                var downloadDataTask = _getDownloadDataHandler.HandleAsync(checkDataResultModel.UpdateFiles, checkDataResultModel.DatabaseRelease, cancellationTokenSource, progress);

                UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdateDownloading);

                // WaitAll blocks up to the limit and returns false if the task is still running.
                // For a limit of 10 minutes and a download still going after 10 minutes, the
                // status becomes UpdatePaused, the token source is cancelled and false is
                // returned. A faulted download makes WaitAll throw an AggregateException instead.
                if (!Task.WaitAll([downloadDataTask], timeSpanMaximumExecutionTime))
                {
                    ALogger.LogInformation("Files not downloaded within maximum execution time, resume next time");
                    UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdatePaused);
                    cancellationTokenSource.Cancel();
                    return returnValue;
                }
                else
                {
                    ALogger.LogInformation("Files downloaded within maximum execution time");
                    returnValue = true;
                }
            }
            catch (CRSException crsException)
            {
                // WaitAll wraps task failures in AggregateException, so this catch only sees a
                // CRSException raised outside the waited task. The status is marked failed and the
                // exception is rethrown unchanged.
                UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdateFailed, $"{crsException.Message}. {crsException.AdditionalInformation}");
                throw;
            }
            catch (AggregateException aggregateException)
            {
                // Task failures arrive here. HandleAggregateException throws a CRSException if any
                // inner exception has a message; otherwise execution falls through and the method
                // returns false.
                HandleAggregateException(aggregateException, (int)Errors.DOWNLOADONLINEUPDATEASYNC_AGGREGATE_EXCEPTION);
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped with this stage's code, recorded as the error
                // text, and thrown in its place.
                var crsException = CRSException.Create((int)Errors.DOWNLOADONLINEUPDATEASYNC_GENERAL_EXCEPTION, ex);
                UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdateFailed, $"{crsException.Message}. {crsException.AdditionalInformation}");
                throw crsException;
            }

            return returnValue;
        }

        private async Task InstallDownloadedUpdateAsync(ICheckDatabaseUpdateResultModel checkDataResultModel, CancellationTokenSource cancellationTokenSource)
        {
            ALogger.LogTrace("Executing BackgroundDataSchedulerBusinessService::InstallDownloadedUpdateAsync");
            ALogger.LogInformation("Install downloaded data");
            try
            {
                var progress = GetProgressDownloadStatusReport();
                // Links the cleanup handler as successor of the install handler before the install
                // handler processes the files.
                _installDownloadDataHandler.SetSuccessor(_cleanupDownloadDataHandler);
                UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdateInstalling);
                await _installDownloadDataHandler.HandleAsync(checkDataResultModel.UpdateFiles, checkDataResultModel.DatabaseRelease, cancellationTokenSource, progress);
                // A progress callback that reported error info sets UpdateFailed during the
                // install. In that case success is not recorded and the extranet update is
                // skipped, without any exception.
                if (_backgroundSchedulerInfo.LastOnlineUpdateCheckResult != BackgroundSchedulerUpdateStatus.UpdateFailed)
                {
                    UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdateSuccessful);
                    await UpdateExtranet();
                }
            }
            catch (CRSException crsException)
            {
                // Because the install is awaited, task exceptions arrive with their own type
                // rather than wrapped. A CRSException marks the failure and is rethrown as is.
                UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdateFailed, $"{crsException.Message}. {crsException.AdditionalInformation}");
                throw;
            }
            catch (AggregateException aggregateException)
            {
                // Only an AggregateException thrown as such reaches here, and it is treated as in
                // the download stage.
                HandleAggregateException(aggregateException, (int)Errors.INSTALLDOWNLOADEDUPDATEASYNC_AGGREGATE_EXCEPTION);
            }
            catch (Exception ex)
            {
                var crsException = CRSException.Create((int)Errors.INSTALLDOWNLOADEDUPDATEASYNC_GENERAL_EXCEPTION, ex);
                UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdateFailed, $"{crsException.Message}. {crsException.AdditionalInformation}");
                throw crsException;
            }
        }

        /// <summary>
        /// Logs every inner exception and marks each one handled, so Handle itself never rethrows.
        /// If at least one inner exception had a non-blank message, a CRSException with the given
        /// code wrapping the aggregate is recorded and thrown. If all messages are blank, the
        /// method returns and the caller continues after its catch.
        /// </summary>
        private void HandleAggregateException(AggregateException aggregateException, int crsErrorCode)
        {
            var messages = new List<string>();
            aggregateException.Handle((ex) =>
            {

                _logger.LogError(ex, "InnerException from AggregateException:");

                if (!string.IsNullOrWhiteSpace(ex.Message))
                {
                    messages.Add(ex.Message);
                }

                return true;
            });

            if (messages.Any())
            {
                var crsException = CRSException.Create(crsErrorCode, aggregateException);
                UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdateFailed, $"{crsException.Message}. {crsException.AdditionalInformation}");
                throw crsException;
            }
        }

        /// <summary>
        /// Sets the in-progress flag and runs the check with a fresh progress reporter. It saves
        /// NoUpdateAvailable when nothing is pending; when an update is available, no status is
        /// saved here and the download stage writes the next one. Failures are recorded as
        /// UpdateFailed and rethrown, CRSExceptions unchanged and others wrapped with this stage's
        /// code.
        /// </summary>
        private async Task<ICheckDatabaseUpdateResultModel> IsOnlineUpdateAvailableAsync(CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                UpdateBackgroundSchedulerInfo(BackgroundDataSchedulerTaskState.CheckingForOnlineUpdate);

                var progress = GetProgressDownloadStatusReport();
                var checkDataResultModel = await _checkDownloadDataBusinessService.ExecuteAsync(cancellationTokenSource, progress);

                if (checkDataResultModel.IsDatabaseUpdateAvailable == false)
                {
                    UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.NoUpdateAvailable);
                }

                return checkDataResultModel;
            }
            catch (CRSException crsException)
            {
                UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdateFailed, $"{crsException.Message}. {crsException.AdditionalInformation}");
                throw;
            }
            catch (Exception ex)
            {
                var crsException = CRSException.Create((int)Errors.ISONLINEUPDATEAVAILABLEASYNC_GENERAL_EXCEPTION, ex);
                UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdateFailed, $"{crsException.Message}. {crsException.AdditionalInformation}");
                throw crsException;
            }
        }

        /// <summary>
        /// Each call builds a new reporter whose callback logs the status name. When error info is
        /// present, the callback appends it to the log line and saves UpdateFailed with the error
        /// description. Progress&lt;T&gt; runs the callback through the synchronization context
        /// captured at creation, or the thread pool if there is none, so it may run after the
        /// reporting call has returned.
        /// </summary>
        private Progress<DownloadStatusReport> GetProgressDownloadStatusReport()
        {
            return new Progress<DownloadStatusReport>((progress) =>
            {
                StringBuilder progressReportMessage = new StringBuilder();
                progressReportMessage.Append("Online Data install progress: ");
                progressReportMessage.Append("Status: " + Enum.GetName(typeof(CRSDownloadStatus), progress.DownloadStatus));

                if (progress.IsErrorInfoAvailable)
                {
                    progressReportMessage.Append(", Progress reportmessage: " + progress.ErrorInfo.ToString());
                    UpdateBackgroundSchedulerInfoOnlineUpdate(BackgroundSchedulerUpdateStatus.UpdateFailed, progress.ErrorInfo.Description);
                }
                ALogger.LogInformation(progressReportMessage.ToString());
            });
        }

        /// <summary>
        /// Subscription info is loaded before client info is sent. This runs only after an install
        /// that recorded no failure.
        /// </summary>
        private async Task UpdateExtranet()
        {
            await _activationHelperFunctions.Activation.LoadSubscriptionInfo();
            await _activationHelperFunctions.UpdateClientInfoExtranet();
        }

        /// <summary>
        /// States passed to UpdateBackgroundSchedulerInfo. Undefined is matched by no case and
        /// falls to the default branch.
        /// </summary>
        private enum BackgroundDataSchedulerTaskState
        {
            Undefined = 0,
            Initialized = 1,
            CheckingForOnlineUpdate = 4,
            UpdatingOnline = 5,
            Finished = 6
        }

        /// <summary>
        /// Codes given to CRSException.Create. Each one tells which stage failed and whether the
        /// failure came wrapped in an AggregateException.
        /// </summary>
        private enum Errors
        {
            [Obsolete]
            EXECUTEOFFLINEUPDATEASYNC_GENERAL_EXCEPTION = 46701,
            ISONLINEUPDATEAVAILABLEASYNC_GENERAL_EXCEPTION = 46702,
            DOWNLOADONLINEUPDATEASYNC_GENERAL_EXCEPTION = 46703,
            DOWNLOADONLINEUPDATEASYNC_AGGREGATE_EXCEPTION = 46704,
            INSTALLDOWNLOADEDUPDATEASYNC_GENERAL_EXCEPTION = 46705,
            INSTALLDOWNLOADEDUPDATEASYNC_AGGREGATE_EXCEPTION = 46706
        }
    }
}
