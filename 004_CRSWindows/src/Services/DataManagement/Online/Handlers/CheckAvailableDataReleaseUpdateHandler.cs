/*
 * Decides whether the app needs a full data-release download or only a database update, and builds
 * the list of files to fetch. HandleAsync checks its arguments and full mode, reports progress,
 * loads preferences, then branches on whether the local data files validate. If they validate,
 * GetAvailableDataUpdateInfo queries the update service's config (via GetConfigResult) and
 * compares the remote data release with the local one. If they do not validate, or the releases
 * differ, GetInitalDatabaseReleaseInfo asks the download server for a full release. When only a
 * database update exists, the work passes to the Successor handler. GetConfigResult writes the
 * inherited ConfigFilter, which the later update query reads, so it must run first.
 */
#region Using Directives


using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRSSubscription;
using com.fennozo.DrasaZo;
using com.fennozo.DrasaZo.Api.Exceptions;
using com.fennozo.DrasaZo.Models;
using com.fennozo.MineLix;
using com.fennozo.MineLix.Api.Exceptions;
using com.fennozo.MineLix.Http;
using com.fennozo.UpdateBusinessEntities;
using CRS.Fennozo.Resources.Windows;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;


#endregion


namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers
{

    /// <summary>
    /// Link in a chain of update-check handlers. It answers full data-release questions itself and
    /// forwards database-only updates to the Successor held by the base class. It declares no
    /// fields; the config filter, config result and services it uses are all inherited from
    /// CheckAvailableUpdateHandler.
    /// </summary>
    public class CheckAvailableDataReleaseUpdateHandler
        : CheckAvailableUpdateHandler, ICheckAvailableDataReleaseUpdateHandler
    {

        #region Construction

        /// <summary>
        /// Every dependency goes straight to the base constructor, and the methods below reach them
        /// only through inherited members such as DataAccessService, HttpClientFactory and
        /// DeviceInfoService.
        /// </summary>
        public CheckAvailableDataReleaseUpdateHandler(ILogger<CheckAvailableDataReleaseUpdateHandler> logger,
            ICRSPreferenceService preferenceService,
            IActivationHelperFunctions activationFunctions,
            IDeviceHelperFunctions deviceHelperFunctions,
            IDeviceInfo deviceInfoService,
            IHttpClientFactory httpClientFactory,
            IDataInfoHelperFunctions dataInfoHelperFunctions,
            IFileSystemService fileSystemService, ILocalDataAccessService dataAccessService)
            : base(logger, preferenceService, activationFunctions, deviceHelperFunctions, deviceInfoService,
                httpClientFactory, dataInfoHelperFunctions, fileSystemService, dataAccessService) { }

        #endregion


        #region ICheckAvailableUpdatesHandler Implementation

        /// <summary>
        /// Checks for available full database releases and returns download request information.
        /// </summary>
        /// <param name="cancellationTokenSource">CancellationTokenSource for an eventual cancellation.</param>
        /// <param name="statusReport">Progress reporting.</param>        
        /// <returns>CheckDatabaseUpdateResultModel</returns>
        /// <exception cref="CRSException">All exceptions are CRSException.</exception>
        public override async Task<ICheckDatabaseUpdateResultModel> HandleAsync(
            CancellationTokenSource cancellationTokenSource,
            IProgress<DownloadStatusReport> statusReport,
            string? newestSoftwareVersion = null)
        {

            ALogger.LogTrace("Executing CheckAvailableDataReleaseUpdateHandler::HandleAsync");
            ALogger.LogInformation("Check for full data-release update");

            // Argument failures are raised as CRSException with an ArgumentNullException inside,
            // keeping to the documented rule that callers only see CRSException.
            if (cancellationTokenSource == null)
            {
                throw CRSException.Create((int)Errors.HANDLEASYNC_CANCELLATIONTKNSRC_NULL_ARG,
                    new ArgumentNullException(nameof(cancellationTokenSource)));
            }

            if (statusReport == null)
            {
                throw CRSException.Create((int)Errors.HANDLEASYNC_STATUSREPORT_NULL_ARG,
                    new ArgumentNullException(nameof(statusReport)));
            }

            // Only an explicit false stops the check. A null result lets execution continue, so an
            // unknown mode is handled the same as full mode.
            bool? inFullMode = await InFullModeAsync();

            if (inFullMode.HasValue && !inFullMode.Value)
            {
                throw CRSException.Create((int)Errors.HANDLEASYNC_NOT_IN_FULL_MODE);
            }

            // This report is sent before preferences are loaded, so a caller receives it even when
            // the preference load below throws.
            statusReport.Report(new DownloadStatusReport()
            {
                Report = Resource.CHECKING_FOR_FULL_DATA_RELEASE,
                DownloadStatus = CRSDownloadStatus.DOWNLOAD_IN_PROGRESS,
            });

            // Load application preference
            CRSPreferences? preference = CRSPreferenceService.Load() 
                ?? throw CRSException.Create((int)Errors.HANDLEASYNC_LOADING_PREFERENCE_ERROR, 
                new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(CRSPreferences))));

            // Validation decides the route. Valid files lead to the config comparison, which may
            // still end in a full release. Invalid files skip that comparison and go straight to
            // the full-release lookup on the download server.
            if (await ValidateDataFiles())
            {
                return await GetAvailableDataUpdateInfo(cancellationTokenSource, statusReport, preference, newestSoftwareVersion);
            }
            
            return await GetInitalDatabaseReleaseInfo(cancellationTokenSource, statusReport, preference);

        }

        #endregion

        #region Privates
        /// <summary>
        /// Incremental route. It fetches the remote config, compares the remote data release with
        /// the local database release, and then returns one of four outcomes: a full-release file
        /// list, the successor's result, a plain "nothing to do" result, or the shared null result.
        /// </summary>
        private async Task<ICheckDatabaseUpdateResultModel> GetAvailableDataUpdateInfo(
            CancellationTokenSource cancellationTokenSource,
            IProgress<DownloadStatusReport> statusReport,
            CRSPreferences preference,
            string? newestSoftwareVersion = null)
        {
            ALogger.LogInformation("Handler is not marked as Initial, perform another checks for full data-release");

            try
            {
                // The result is stored in the inherited ConfigResult rather than a local variable,
                // because the successor receives this same object at the hand-off further down.
                ConfigResult = await GetConfigResult(preference, cancellationTokenSource, newestSoftwareVersion);

                if (ConfigResult == null)
                    throw CRSException.Create((int)Errors.HANDLEASYNC_CONFIGRESULT_IS_NULL,
                        new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(ConfigResultViewModel))));

                ALogger.LogInformation("Loading database information of app");
                string? dataBaseRelease = await DataAccessService.GetReleaseVersionAsync();
                ALogger.LogInformation("Information of database: Release: " + dataBaseRelease);

                // When the local release is null or blank, the comparison is skipped entirely, and
                // the decision rests on NewDatabaseUpdateAvailable alone.
                if (string.IsNullOrWhiteSpace(dataBaseRelease) == false)
                {
                    // Take a remote release R2 and a local release R1: they differ, so the whole
                    // decision goes to the full-release lookup. If both were R1, execution falls
                    // through to the database-update check.
                    if (ConfigResult.DataConfig.DataRelease != dataBaseRelease)
                    {
                        ALogger.LogInformation($"Data release of remote config ({ConfigResult.DataConfig.DataRelease}) is different from data release of local database: {dataBaseRelease} ");
                        ALogger.LogInformation("New full data-release available");
                        return await GetInitalDatabaseReleaseInfo(cancellationTokenSource, statusReport, preference);
                    }
                    else
                    {
                        ALogger.LogInformation($"Data release of remote config ({ConfigResult.DataConfig.DataRelease}) is equal to data release of local database: {dataBaseRelease} ");
                        ALogger.LogInformation("Check if a new database is available");
                    }
                }

                // This flag comes from the config service; when it is false, no second service
                // call is made.
                if (ConfigResult.NewDatabaseUpdateAvailable)
                {
                    ALogger.LogInformation("A new database update is available");
                    ALogger.LogInformation("Check service for further information");

                    // CurrentDb comes from the ConfigFilter that GetConfigResult built on this
                    // same call. Skipping GetConfigResult would leave this reading an older or
                    // unset filter.
                    VehicleFilterData filter = new VehicleFilterData
                    {
                        CurrentDb = ConfigFilter.CurrentDb,
                        LatestAvailableDb = ConfigResult.DataConfig?.LatestDatabase
                    };

                    // The client is built exactly as in GetConfigResult: the preference address
                    // with "/UpdateService/api/" appended, and API version v1.
                    UpdateServiceClient? client = new UpdateServiceClient(httpClientFactory: HttpClientFactory,
                        baseAddress: preference.UpdateServiceAPIAddress + "/UpdateService/api/",
                        apiVersion: "v1",
                        userAuthentication: new BasicUserAuthentication(userName: "configapi", password: "<password>"));

                    AvailableUpdateViewModel? availableUpdate = await client.CrsUpdate.GetAvailableUpdatesAsync(
                            vehicleFilter: filter,
                            ct: cancellationTokenSource.Token);

                    // This CRSException is raised inside the try block, but it passes through the
                    // CRSException clause below unchanged instead of being wrapped as a general
                    // error.
                    if (availableUpdate == null)
                    {
                        ALogger.LogWarning("Check failed, received no result from service");
                        throw new CRSException((int)Errors.HANDLEASYNC_CHECKVAVAILABLEDATABASEUPDATES_RETURNED_NULL_RESULT2,
                            new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT,
                                nameof(AvailableUpdateViewModel))));
                    }

                    // The response counts as a full release only when DatabaseFiles is null and
                    // ReleaseFile is present. If DatabaseFiles is present, the code continues to
                    // the successor even when a ReleaseFile is also sent.
                    if (availableUpdate.DatabaseFiles == null && availableUpdate.ReleaseFile != null)
                    {
                        ALogger.LogInformation("A new data-release file is available (maybe too many changed files?)");

                        // Order in the list is fixed: the selection file first, then any info
                        // files, then the release file last.
                        List<UpdateFile> downloadFiles = new List<UpdateFile>();
                        string databaseSelectionFilePath = new Uri(availableUpdate.DatabaseSelectionFile.Url).PathAndQuery;

                        UpdateFile files = new DatabaseSelectionFile
                        {
                            FileName = availableUpdate.DatabaseSelectionFile.FileName,
                            Name = availableUpdate.DatabaseSelectionFile.Name,
                            Url = databaseSelectionFilePath,
                        };

                        ALogger.LogInformation("Adding Database selection file to download list");
                        downloadFiles.Add(files);

                        // A null or empty DatabaseInfoFiles adds nothing, and the list then holds
                        // just the selection and release files.
                        if (availableUpdate.DatabaseInfoFiles != null && availableUpdate.DatabaseInfoFiles.Count() > 0)
                        {
                            foreach (DatabaseInfoFileViewModel databaseInfoFile in availableUpdate.DatabaseInfoFiles)
                            {
                                files = new DatabaseInfoFile
                                {
                                    FileName = databaseInfoFile.FileName,
                                    Name = databaseInfoFile.Name,
                                    Url = new Uri(databaseInfoFile.Url).PathAndQuery,
                                };

                                ALogger.LogInformation("Adding Database info file to download list");
                                downloadFiles.Add(files);
                            }
                        }

                        // The release file is stored as an InitialDataFile, the same type the
                        // full-release lookup places last in its list.
                        files = new InitialDataFile
                        {
                            FileName = availableUpdate.ReleaseFile.FileName,
                            Name = availableUpdate.ReleaseFile.Name,
                            Url = new Uri(availableUpdate.ReleaseFile.Url).PathAndQuery,
                        };

                        ALogger.LogInformation("Adding release Database file to download list");
                        downloadFiles.Add(files);

                        return new CheckDatabaseUpdateResultModel
                        {
                            FullReleaseUpdateAvailable = true,
                            UpdateFiles = downloadFiles,
                            TotalDownloadSize = Convert.ToUInt64(availableUpdate.UpdateInfo.TotalDownloadSize),
                            IsServiceReachable = true
                        };

                    }

                    ALogger.LogInformation("No new data-release file available, but a database update is available. Continue with next check");

                    // Both properties are set before the call, because the successor's HandleAsync
                    // is invoked without them as arguments. newestSoftwareVersion is not
                    // forwarded.
                    if (Successor != null)
                    {
                        Successor.ConfigResult = ConfigResult;
                        Successor.AvailableUpdateResult = availableUpdate;
                        return await Successor.HandleAsync(cancellationTokenSource, statusReport);
                    }

                    // Without a successor, the pending database update is reported through the
                    // shared null result.
                    return NullCheckDatabaseUpdateResultModel.Instance;
                }

                ALogger.LogInformation("No database update(s) is/are available");
                ALogger.LogInformation("No further checks necessary");

                // The service was reached but offers nothing, so only IsServiceReachable is set
                // and every other field keeps its default.
                return new CheckDatabaseUpdateResultModel
                {
                    IsServiceReachable = true
                };
            }
            catch (TaskCanceledException)
            {

                // The cancellation is reported as a status first, then the original exception is
                // rethrown as it is, so callers still see a TaskCanceledException rather than a
                // CRSException.
                statusReport.Report(new DownloadStatusReport()
                {
                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                });

                throw;

            }
            catch (BadRequestException badReq)
            {
                // Each service exception type maps to its own error code, and the original
                // exception is kept as the inner exception.
                throw new CRSException((int)Errors.HANDLEASYNC_GETAVAILABLEUPDATES_BADREQ, badReq);
            }
            catch (InternalServerException internalServerEx)
            {
                throw new CRSException((int)Errors.HANDLEASYNC_GETAVAILABLEUPDATES_INTSERVERERR, internalServerEx);
            }
            catch (UnauthorizedException unAuth)
            {
                throw new CRSException((int)Errors.HANDLEASYNC_GETAVAILABLEUPDATES_UNAUTHORIZED, unAuth);
            }
            catch (UnavailableException unavail)
            {
                throw new CRSException((int)Errors.HANDLEASYNC_GETAVAILABLEUPDATES_SRVUNAVAIL, unavail);
            }
            catch (ServiceException serviceEx)
            {
                // Any ServiceException not matched by the clauses above ends up here.
                throw new CRSException((int)Errors.HANDLEASYNC_GETAVAILABLEUPDATES_SERVICEEX, serviceEx);
            }
            catch (CRSException)
            {
                // CRSExceptions raised above pass through unchanged, including those thrown inside
                // GetInitalDatabaseReleaseInfo. Without this clause, the general catch would
                // rewrap them and lose their specific codes.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure gets the general code, for example a malformed file URL
                // rejected by the Uri constructor.
                throw new CRSException((int)Errors.HANDLEASYNC_GENERAL_EXCEPTION, ex);
            }

        }
        /// <summary>
        /// Builds the config filter from the local database version and the device info, then asks
        /// the update service for the latest config. Its side effect is to assign the inherited
        /// ConfigFilter, which GetAvailableDataUpdateInfo reads later. It may return null, and its
        /// caller checks for that.
        /// </summary>
        private async Task<ConfigResultViewModel?> GetConfigResult(CRSPreferences preference, CancellationTokenSource cancellationTokenSource, string? newestSoftwareVersion = null)
        {
            ALogger.LogInformation("Loading information of app");

            string? databaseVersion = await DataAccessService.GetCurrentDatabaseVersion();

            DeviceProperties deviceInfo = DeviceInfoService.GetDeviceInfo();

            ALogger.LogInformation($"{nameof(HandleAsync)} :: Information of app: SW: {deviceInfo.SoftwareVersion}, DB: {databaseVersion}");

            ALogger.LogInformation("HandleAsync :: Check service for available update(s)");
            UpdateServiceClient? client = new UpdateServiceClient(httpClientFactory: HttpClientFactory,
                baseAddress: preference.UpdateServiceAPIAddress + "/UpdateService/api/",
                apiVersion: "v1",
                userAuthentication: new BasicUserAuthentication(userName: "configapi", password: "<password>"));

            // This assignment to the shared ConfigFilter outlives the call: the later
            // VehicleFilterData reads its CurrentDb.
            ConfigFilter = new ConfigFilter
            {
                BuildType = GetBuildType(),
                CurrentDb = databaseVersion,
                SoftwareVersion = string.IsNullOrWhiteSpace(newestSoftwareVersion) ? deviceInfo.SoftwareVersion : newestSoftwareVersion,
                OS = "win",
                OSVersionNumber = deviceInfo.SystemVersion
            };

            // There is no retry here, unlike the download-server check. A single failed call
            // propagates straight to the caller's catch clauses.
            ConfigResultViewModel? configResult = await client.CrsUpdate.GetLatestAvailableCRSUpdateConfigAsync(
                configFilter: ConfigFilter,
                ct: cancellationTokenSource.Token);

            return configResult;

        }
        /// <summary>
        /// Full-release route. It asks the download server, using the credentials from preferences,
        /// whether a complete release exists for this software version, and turns the answer into a
        /// download list. If no release is available, it returns the shared null result.
        /// </summary>
        private async Task<ICheckDatabaseUpdateResultModel> GetInitalDatabaseReleaseInfo(
            CancellationTokenSource cancellationTokenSource,
            IProgress<DownloadStatusReport> statusReport,
            CRSPreferences preference)
        {
            ALogger.LogInformation("Handler is marked as Initial, so check for full release");

            DeviceProperties deviceInfo = DeviceInfoService.GetDeviceInfo();

            try
            {
                ALogger.LogInformation("Check service for available full release");

                // The using block disposes the download client when the check ends, whether it
                // returns or throws.
                using (DrasaZoClient downloadClient = new DrasaZoClientBuilder()
                    .SetDownloadServer(
                        preference.UpdateServerAddress,
                        preference.UpdateServerUsername,
                        preference.UpdateServerPassword
                        ).Build())
                {
                    // The config path joins the fixed OS segment "win" with the installed software
                    // version, separated by a slash.
                    string? dataConfigPath = $"{"win"}/{deviceInfo?.SoftwareVersion}";

                    // The server call is wrapped in a delayed exponential retry with a retry count
                    // of 5, running on the Rx task-pool scheduler. ToTask links the whole sequence
                    // to the caller's token, and FromAsync passes a token to each attempt.
                    IDatabaseUpdateCheckResult? updateCheckResult = await ObservableRetryDelayed.RetryDelayedExponentional(
                        source: Observable.FromAsync(async (token) =>
                        {
                            return await downloadClient.Database.CheckAvailableDatabaseUpdates(
                                currentDatabaseVersion: "",
                                dataConfigPath: dataConfigPath,
                                cancellationToken: token);
                        }),
                        retryCount: 5,
                        scheduler: RxApp.TaskpoolScheduler)
                    .ToTask(cancellationTokenSource.Token);

                    // A null answer after the retries is turned into its own error code instead of
                    // being read as "no update available".
                    if (updateCheckResult == null)
                    {
                        ALogger.LogWarning("Check failed, received no result from service");
                        throw new CRSException((int)Errors.HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_RETURNED_NULL_RESULT,
                            new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(DatabaseUpdateCheckResult))));
                    }

                    // When UpdateAvailable is false, the method returns the shared null result,
                    // not a result with FullReleaseUpdateAvailable set to false.
                    if (updateCheckResult.UpdateAvailable)
                    {
                        ALogger.LogInformation("A full-release is available");

                        List<UpdateFile> downloadFiles = new List<UpdateFile>();

                        // Each of the three files is added only if present, keeping the order
                        // selection, info, initial data, so the list may hold zero to three
                        // entries.
                        if (updateCheckResult.DatabaseSelectionFile != null)
                        {
                            ALogger.LogInformation("Adding Database selection file to download list");
                            downloadFiles.Add(updateCheckResult.DatabaseSelectionFile);
                        }

                        if (updateCheckResult.DatabaseInfoFile != null)
                        {
                            ALogger.LogInformation("Adding Database info file to download list");
                            downloadFiles.Add(updateCheckResult.DatabaseInfoFile);
                        }

                        if (updateCheckResult.InitialDataFile != null)
                        {
                            ALogger.LogInformation("Adding Initial Database file to download list");
                            downloadFiles.Add(updateCheckResult.InitialDataFile);
                        }

                        // The total download size is taken from the initial data file alone; the
                        // selection and info files do not add to it.
                        return new CheckDatabaseUpdateResultModel
                        {
                            TotalDownloadSize = updateCheckResult.InitialDataFile.Size,
                            FullReleaseUpdateAvailable = true,
                            UpdateFiles = downloadFiles,
                            IsServiceReachable = true,
                        };
                    }
                    return NullCheckDatabaseUpdateResultModel.Instance;
                }

            }
            catch (TaskCanceledException)
            {
                // Same cancellation handling as the incremental route: report the cancelled
                // status, then rethrow the original exception.
                statusReport.Report(new DownloadStatusReport()
                {
                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                });

                throw;
            }
            catch (DownloadBadRequestException badReqEx)
            {
                // The specific download exceptions are caught before the general
                // DownloadException, so each keeps its own error code.
                throw CRSException.Create((int)Errors.HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_BADREQ, badReqEx);
            }
            catch (DownloadRangeNotSatisfiableException rangeNotSat)
            {
                throw new CRSException((int)Errors.HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_DOWNLOADRANGENOTSATISFIABLE, rangeNotSat);
            }
            catch (DownloadResourceNotFoundException resNotFoundEx)
            {
                throw new CRSException((int)Errors.HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_DOWNLOADRESOURCENOTFOUND, resNotFoundEx);
            }
            catch (DownloadServerErrorException dlserrEx)
            {
                throw new CRSException((int)Errors.HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_DOWNLOADSERVER_ERROR, dlserrEx);
            }
            catch (DownloadException dlEx)
            {
                // A status code the HttpStatusCode enum defines, such as 404, goes to
                // ForHttpRequestException. An undefined code, such as 499, or a missing one, gets
                // the plain download-error code.
                if (dlEx.HttpStatusCode.HasValue && Enum.IsDefined(typeof(HttpStatusCode), dlEx.HttpStatusCode.Value))
                {
                    throw CRSException.ForHttpRequestException((HttpStatusCode)dlEx.HttpStatusCode.Value, (int)Errors.HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_DOWNLOAD_ERROR, dlEx);
                }
                else
                {
                    throw CRSException.Create((int)Errors.HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_DOWNLOAD_ERROR, dlEx);
                }
            }
            catch (CRSException)
            {
                // CRSExceptions, such as the null-result error above, are rethrown unchanged
                // rather than falling into the general error below.
                throw;
            }
            catch (Exception ex)
            {
                // Anything not matched above is wrapped with this method's general error code,
                // which is separate from the incremental route's general code.
                throw new CRSException((int)Errors.HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_GENERAL_ERROR, ex);
            }

        }

        /// <summary>
        /// Runs the data-file check for the current subscription and returns the validity flag it
        /// leaves behind. The two paths are read only for logging.
        /// </summary>
        private async Task<bool> ValidateDataFiles()
        {
            string dataFolderPath = DeviceHelperFunctions.GetDataFolderPath();
            string databasePath = DeviceHelperFunctions.GetDatabasePath();

            ALogger.LogInformation("HandleAsync :: dataFolderPath is " + dataFolderPath);
            ALogger.LogInformation("HandleAsync :: databasePath is " + databasePath);

            SubscriptionInfo? subscription = await GetSubscriptionInfo();

            ALogger.LogInformation("HandleAsync :: Start CheckDataFilesAsync");
            // The check must finish before ValidDataFiles is read on the next line, because the
            // result comes back through that property and not as a return value.
            await DataInfoHelperFunctions.CheckDataFilesAsync(subscription, null);

            return DataInfoHelperFunctions.ValidDataFiles;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// The build type is always OEM; it feeds the BuildType of the config filter.
        /// </summary>
        private static string GetBuildType()
        {
            return "OEM";
        }
        #endregion

        #region Errors

        /// <summary>
        /// These are the error codes carried by the CRSExceptions of this handler, cast to int when
        /// thrown. Every value is explicit, running from 35301 to 35321.
        /// </summary>
        private enum Errors : int
        {
            HANDLEASYNC_NOT_IN_FULL_MODE = 35301,
            HANDLEASYNC_LOADING_PREFERENCE_ERROR = 35302,
            HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_RETURNED_NULL_RESULT = 35303,
            HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_BADREQ = 35304,
            HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_DOWNLOADRANGENOTSATISFIABLE = 35305,
            HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_DOWNLOADRESOURCENOTFOUND = 35306,
            HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_DOWNLOADSERVER_ERROR = 35307,
            HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_DOWNLOAD_ERROR = 35308,
            HANDLEASYNC_CHECKAVAILABLEDATABASEUPDATES_GENERAL_ERROR = 35309,
            /// <summary>
            /// This Obsolete member is not used anywhere in this class.
            /// </summary>
            [Obsolete]
            HANDLEASYNC_LOADING_PREFERENCE_ERROR2 = 35310,
            HANDLEASYNC_CONFIGRESULT_IS_NULL = 35311,
            HANDLEASYNC_CHECKVAVAILABLEDATABASEUPDATES_RETURNED_NULL_RESULT2 = 35312,
            HANDLEASYNC_GETAVAILABLEUPDATES_BADREQ = 35313,
            HANDLEASYNC_GETAVAILABLEUPDATES_INTSERVERERR = 35314,
            HANDLEASYNC_GETAVAILABLEUPDATES_UNAUTHORIZED = 35315,
            HANDLEASYNC_GETAVAILABLEUPDATES_SRVUNAVAIL = 35316,
            HANDLEASYNC_GETAVAILABLEUPDATES_SERVICEEX = 35317,
            HANDLEASYNC_GENERAL_EXCEPTION = 35318,
            HANDLEASYNC_CANCELLATIONTKNSRC_NULL_ARG = 35319,
            HANDLEASYNC_STATUSREPORT_NULL_ARG = 35320,
            /// <summary>
            /// This Obsolete member is not used anywhere in this class either; the null-preference
            /// case throws HANDLEASYNC_LOADING_PREFERENCE_ERROR instead.
            /// </summary>
            [Obsolete]
            HANDLEASYNC_PREFERENCE_IS_NULL = 35321,
        }

        #endregion

    }

}
