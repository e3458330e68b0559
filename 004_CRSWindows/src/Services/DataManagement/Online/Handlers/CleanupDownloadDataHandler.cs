/*
 * Final cleanup step in the download handler chain. If cancellation has not been requested, it
 * reports a cleanup status and then deletes the whole download folder, with all its
 * subdirectories, on a thread-pool thread. It does not forward to a Successor, so the chain ends
 * here.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.DrasaZo.Models;
using CRS.Fennozo.Resources.Windows;
using Microsoft.Extensions.Logging;
using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;

public class CleanupDownloadDataHandler : DownloadDataHandler, ICleanupDownloadDataHandler
{
    private enum Errors
    {
        HANDLEASYNC_GENERAL_EXCEPTION = 36201,
        HANDLEASYNC_UPDATES_NULL_ARG
    }

    /// <summary>
    /// Supplies the download folder path. Only that one path is deleted.
    /// </summary>
    private readonly IDeviceHelperFunctions _deviceHelperFunctions;

    public CleanupDownloadDataHandler(ILogger<CleanupDownloadDataHandler> logger, IDeviceHelperFunctions deviceHelperFunctions, IFileSystemService fileSystemService)
        : base(logger, fileSystemService)
    {
        _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
    }

    /// <summary>
    /// A null updates argument is rejected even though the list is never read. Only the folder path
    /// decides what is deleted.
    /// </summary>
    public override async Task HandleAsync(IEnumerable<UpdateFile> updates, string databaseRelease, CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport)
    {
        ALogger.LogTrace($"Executing {nameof(CleanupDownloadDataHandler)}::{nameof(HandleAsync)}");
        ALogger.LogInformation($"Cleaning up downloaded temp files");

        if (updates == null)
        {
            throw CRSException.Create((int)(Errors.HANDLEASYNC_UPDATES_NULL_ARG), new ArgumentNullException(nameof(updates)));
        }

        // If cancellation was already requested, the method returns without reporting progress or
        // deleting anything, so the downloaded files stay on disk.
        if (!cancellationTokenSource.IsCancellationRequested)
        {            
            statusReport.Report(new DownloadStatusReport() { Report = Resource.DOWNLOAD_UPDATE_CLEANUP, DownloadStatus = CRSDownloadStatus.DOWNLOAD_PROCESSING });            
            try
            {       
                // Task.Run moves the blocking recursive delete off the caller's thread. No
                // cancellation token is passed, so a delete that has started cannot be stopped.
                await Task.Run(() =>
                {
                    FileSystemService.DeleteDirectory(_deviceHelperFunctions.GetDownloadFolderPath(), true); // true flag to delete directory with subdirectories
                });                
            }
            catch (TaskCanceledException tcEx)
            {
                // A cancellation is logged and rethrown as it is, without a canceled status
                // report. Other failures do report a status.
                ALogger.LogError(tcEx.Message);
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure reports DOWNLOAD_CANCELED, then is wrapped with code 36201 and
                // the original exception as its inner exception.
                statusReport.Report(new DownloadStatusReport() { DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED });
                throw CRSException.Create((int)(Errors.HANDLEASYNC_GENERAL_EXCEPTION), ex);
            }
        }
    }
}
