/*
 * Builds the download list for a database update when the configuration result flags one.
 * HandleAsync checks its arguments, requires that InFullModeAsync not return false, and reports an
 * in-progress status. It then reads ConfigResult and AvailableUpdateResult, which are not set here
 * and must already hold values. It turns the selection file, the info files and the update files
 * into UpdateFile entries that keep only the path and query of each URL, in that order. When no
 * update is flagged it returns the shared null result model, and a failure while building the list
 * is rethrown as a general CRS error.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.DrasaZo.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.UpdateBusinessEntities;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;

public class CheckAvailableDatabaseUpdateHandler : CheckAvailableUpdateHandler, ICheckAvailableDatabaseUpdateHandler
{
    /// <summary>
    /// Error codes passed to CRSException.Create, one for each point where HandleAsync can fail.
    /// </summary>
    private enum Errors
    {
        HANDLEASYNC_NOT_IN_FULL_MODE = 35401,
        HANDLEASYNC_CONFIGRESULT_IS_NULL = 35402,
        HANDLEASYNC_AVAILABLEUPDATERESULT_IS_NULL = 35403,
        HANDLEASYNC_CANCELLATIONTKNSRC_NULL_ARG = 35404,
        HANDLEASYNC_STATUSREPORT_NULL_ARG = 35405,
        HANDLEASYNC_GENERAL_EXCEPTION = 35406
    }

    /// <summary>
    /// Hands every dependency unchanged to the base handler; this class keeps no state of its own.
    /// </summary>
    public CheckAvailableDatabaseUpdateHandler(
        ILogger<CheckAvailableDatabaseUpdateHandler> logger,
        ICRSPreferenceService preferenceService,
        IActivationHelperFunctions activationFunctions,
        IDeviceHelperFunctions deviceHelperFunctions,
        IDeviceInfo deviceInfoService,
        IHttpClientFactory httpClientFactory,
        IDataInfoHelperFunctions dataInfoHelperFunctions,
        IFileSystemService fileSystemService,
        ILocalDataAccessService dataAccessService)
        : base(logger, preferenceService, activationFunctions, deviceHelperFunctions, deviceInfoService, httpClientFactory, dataInfoHelperFunctions, fileSystemService, dataAccessService)
    {
    }

    /// <summary>
    /// The newestSoftwareVersion argument is not read anywhere in this override.
    /// </summary>
    public override async Task<ICheckDatabaseUpdateResultModel> HandleAsync(
        CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport, string newestSoftwareVersion = null)
    {
        ALogger.LogTrace("Executing CheckAvailableDatabaseUpdateHandler::HandleAsync");
        ALogger.LogInformation("Check for database update(s)");

        bool? offlineMode;
        bool isUpdateAvailable = false;

        List<UpdateFile> downloadToDoList = new List<UpdateFile>();

        // Starts as the null-object instance, so the method returns it rather than null when no
        // update is flagged.
        ICheckDatabaseUpdateResultModel checkDataResultModel = NullCheckDatabaseUpdateResultModel.Instance;
        UpdateFile updateFile = null;

        string fileUrlString = string.Empty;

        string databaseRelease = string.Empty;

        // Both argument checks run before any awaiting or reporting, so a bad call fails without
        // side effects.
        if (cancellationTokenSource == null)
        {
            throw CRSException.Create((int)Errors.HANDLEASYNC_CANCELLATIONTKNSRC_NULL_ARG, new ArgumentNullException(nameof(cancellationTokenSource)));
        }

        if (statusReport is null)
        {
            throw CRSException.Create((int)Errors.HANDLEASYNC_STATUSREPORT_NULL_ARG, new ArgumentNullException(nameof(statusReport)));
        }

        // Only a definite false stops the check; a null result lets it continue as if in full
        // mode.
        offlineMode = await InFullModeAsync();

        if (offlineMode.HasValue && !offlineMode.Value)
        {
            throw CRSException.Create((int)Errors.HANDLEASYNC_NOT_IN_FULL_MODE);
        }

        // This status goes out before ConfigResult and AvailableUpdateResult are checked, so a
        // caller can see it even when one of those checks then throws.
        statusReport.Report(new DownloadStatusReport()
        {
            Report = Resource.CHECKING_FOR_DB_UPDATES,
            DownloadStatus = CRSDownloadStatus.DOWNLOAD_IN_PROGRESS
        });

        if (ConfigResult is null)
        {
            throw CRSException.Create(
                (int)Errors.HANDLEASYNC_CONFIGRESULT_IS_NULL,
                new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "ConfigResultViewModel")));
        }

        if (AvailableUpdateResult is null)
        {
            throw CRSException.Create(
                   (int)Errors.HANDLEASYNC_AVAILABLEUPDATERESULT_IS_NULL,
                   new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "AvailableUpdateViewModel")));
        }

        // This flag alone decides the outcome: if AvailableUpdateResult holds no files, the result
        // still reports an update as available, with an empty file list.
        if (ConfigResult.NewDatabaseUpdateAvailable)
        {
            try
            {
                ALogger.LogInformation("A new database update is available");

                isUpdateAvailable = true;

                //add database selection file

                if (AvailableUpdateResult.DatabaseSelectionFile != null)
                {
                    // The release name comes only from the selection file, so it stays empty when
                    // there is no selection file.
                    databaseRelease = AvailableUpdateResult.DatabaseSelectionFile.Name;
                    // new Uri throws on a null, relative or malformed Url, and the catch below
                    // wraps that exception.
                    Uri fileUri = new Uri(AvailableUpdateResult.DatabaseSelectionFile.Url);

                    fileUrlString = fileUri.PathAndQuery;

                    updateFile = new DatabaseSelectionFile()
                    {
                        FileName = AvailableUpdateResult.DatabaseSelectionFile.FileName,
                        Name = AvailableUpdateResult.DatabaseSelectionFile.Name,
                        Url = fileUrlString
                    };

                    ALogger.LogInformation("Adding Database selection file to download list");

                    downloadToDoList.Add(updateFile);
                }

                //add database info files
                if (AvailableUpdateResult.DatabaseInfoFiles != null && AvailableUpdateResult.DatabaseInfoFiles.Any())
                {
                    foreach (var databaseInfoFile in AvailableUpdateResult.DatabaseInfoFiles)
                    {
                        Uri fileUri = new Uri(databaseInfoFile.Url);

                        fileUrlString = fileUri.PathAndQuery;

                        updateFile = new DatabaseInfoFile()
                        {
                            FileName = databaseInfoFile.FileName,
                            Name = databaseInfoFile.Name,
                            Url = fileUrlString
                        };

                        ALogger.LogInformation("Adding Database info file to download list");

                        downloadToDoList.Add(updateFile);
                    }
                }

                if (AvailableUpdateResult.DatabaseFiles != null && AvailableUpdateResult.DatabaseFiles.Any())
                {
                    foreach (DatabaseUpdateFileViewModel databaseFile in AvailableUpdateResult.DatabaseFiles)
                    {
                        Uri fileUri = new Uri(databaseFile.Url);

                        fileUrlString = fileUri.PathAndQuery;

                        // The update files go in after the selection file and the info files, so
                        // the list keeps that order.
                        updateFile = new DatabaseUpdateFile()
                        {
                            FileName = databaseFile.FileName,
                            Name = databaseFile.Name,
                            Url = fileUrlString
                        };

                        ALogger.LogInformation("Adding Database update file to download list");

                        downloadToDoList.Add(updateFile);
                    }
                }

                // The service is reported as reachable only on this path; the null model returned
                // otherwise sets nothing here.
                checkDataResultModel = new CheckDatabaseUpdateResultModel()
                {
                    DatabaseRelease = databaseRelease,
                    DatabaseUpdateAvailable = isUpdateAvailable,
                    UpdateFiles = downloadToDoList,
                    IsServiceReachable = true
                };
            }
            catch (Exception ex)
            {
                // Any failure inside the block, URI errors included, is rethrown under the general
                // code with the original exception attached.
                throw CRSException.Create((int)Errors.HANDLEASYNC_GENERAL_EXCEPTION, ex);
            }
        }
        else
        {
            ALogger.LogInformation("No database update(s) is/are available");
        }

        // Returns either the filled model or the unchanged null instance.
        return checkDataResultModel;
    }
}
