/*
 * Downloads a list of update files into a folder per release, then passes control to the next
 * handler. HandleAsync validates its input and reports progress. It creates the release folder and
 * deletes older release folders, then downloads the files in batches. Batches run one after
 * another; the files within a batch download at the same time. The Successor runs only after every
 * batch has completed. Cancellation is rethrown after a canceled status report, existing
 * CRSExceptions pass through unchanged, and any other exception is wrapped with a code from
 * Errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.DataManagement.Contracts;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.DrasaZo.Models;
using CRS.Fennozo.Resources.Windows;
using Microsoft.Extensions.Logging;
using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;

public class GetDownloadDataHandler : DownloadDataHandler, IGetDownloadDataHandler
{
    /// <summary>
    /// Codes count up from 36101, giving 36101, 36102, 36103 and 36104 in declaration order.
    /// </summary>
    private enum Errors
    {
        HANDLEASYNC_GENERAL_EXCEPTION = 36101,
        PROCESSBATCHDOWNLOAD_TASK_FAILED,
        HANDLEASYNC_UPDATES_NULL_ARG,
        PROCESSDOWNLOADASYNC_PROCESSDOWNLOADMODEL_NULL_ARG
    }

    private readonly IDeviceHelperFunctions _deviceHelperFunctions;

    private readonly IDownloadService _downloadService;

    /// <summary>
    /// Same instance that the base class receives as FileSystemService.
    /// </summary>
    private readonly IFileSystemService _fileSystemService;

    public GetDownloadDataHandler(
        ILogger<GetDownloadDataHandler> logger,
        IDeviceHelperFunctions deviceHelperFunctions,
        IDownloadService downloadService,
        IFileSystemService fileSystemService)
        : base(logger, fileSystemService)
    {
        _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
        _downloadService = downloadService ?? throw new ArgumentNullException(nameof(downloadService));
        _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
    }

    public override async Task HandleAsync(IEnumerable<UpdateFile> updates, string databaseRelease, CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport)
    {
        // A null release becomes an empty string, so the path combine and the folder comparison
        // below get a string.
        databaseRelease ??= string.Empty;
        // Uses ?. so that a null list is logged as empty and then reaches the CRSException below,
        // instead of failing here with a NullReferenceException.
        ALogger.LogInformation("HandleAsync :: Start downloading the following updates: " +
            string.Join("\n", updates?.Select(x => x.FileName) ?? Enumerable.Empty<string>()));

        if (updates == null)
        {
            throw CRSException.Create((int)(Errors.HANDLEASYNC_UPDATES_NULL_ARG), new ArgumentNullException(nameof(updates)));
        }

        try
        {
            ALogger.LogInformation($"Create download tasks");
            statusReport.Report(new DownloadStatusReport() { Report = Resource.DOWNLOAD_STATUS_DOWNLOADING, DownloadStatus = CRSDownloadStatus.DOWNLOAD_IN_PROGRESS });

            // The release folder is created before the cleanup runs. The cleanup keeps the entry
            // equal to databaseRelease and deletes every other matching folder.
            string outputFolder = _fileSystemService.CombinePaths(_deviceHelperFunctions.GetDownloadFolderPath(), databaseRelease);
            _fileSystemService.CreateDirectory(outputFolder);
            CleanupOldDownloads(databaseRelease); //Cleanup old downloads

            // A batch that fails or is canceled surfaces as an exception, not as a status, so in
            // practice this test guards the handoff to the Successor.
            var status = await downloadInBatch(updates, outputFolder, cancellationTokenSource);
            if (status == TaskStatus.RanToCompletion)
            {
                ALogger.LogInformation("HandleAsync :: All tasks are finished, continue with next step");
                if (Successor != null)
                {
                    await Successor.HandleAsync(updates, databaseRelease, cancellationTokenSource, statusReport);
                }
            }
        }
        catch (TaskCanceledException)
        {
            // Reports a canceled status, then rethrows so the caller can see the cancellation.
            statusReport.Report(new DownloadStatusReport() { DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED });
            throw;
        }
        catch (CRSException)
        {
            // Rethrown unchanged so that codes already set, such as 36102 from
            // processBatchDownload, are not wrapped a second time as 36101.
            throw;
        }
        catch (Exception ex)
        {
            statusReport.Report(new DownloadStatusReport() { DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED });
            throw CRSException.Create((int)(Errors.HANDLEASYNC_GENERAL_EXCEPTION), ex);
        }
    }

    /// <summary>
    /// Skips the work when the download root is missing. Every entry that matches the wildcard
    /// pattern and differs from databaseRelease is deleted recursively.
    /// </summary>
    private void CleanupOldDownloads(string databaseRelease)
    {
        if (!_fileSystemService.DirectoryExists(_deviceHelperFunctions.GetDownloadFolderPath()))
            return;

        foreach (var download in _fileSystemService.GetDirectoryContent(_deviceHelperFunctions.GetDownloadFolderPath(), "??-???-????-??")
            .Where(download => !string.Equals(download, databaseRelease)))
        {
            _fileSystemService.DeleteDirectory(_fileSystemService.CombinePaths(_deviceHelperFunctions.GetDownloadFolderPath(), download), recursive: true);
        }
    }

    private async Task<TaskStatus> downloadInBatch(IEnumerable<UpdateFile> updates, string outputFolder, CancellationTokenSource cancellationTokenSource)
    {
        // Caps the number of files downloading at once. For example, 12 files become batches of 5,
        // 5 and 2, run in that order.
        int batchcount = 5;

        IEnumerable<UpdateFile>[] chunkedUpdateFiles = updates.Chunk(batchcount).ToList().ToArray();

        foreach (IEnumerable<UpdateFile> batchUpdateFile in chunkedUpdateFiles)
        {
            // Stops at the first batch that does not complete, so later batches never start.
            var status = await processBatchDownload(batchUpdateFile, outputFolder, cancellationTokenSource);
            if (status != TaskStatus.RanToCompletion)
                return status;
        }

        return TaskStatus.RanToCompletion;
    }

    private async Task<TaskStatus> processBatchDownload(IEnumerable<UpdateFile> updates, string outputFolder, CancellationTokenSource cancellationTokenSource)
    {
        ALogger.LogInformation("processBatchDownload :: Start downloading the following batch of files: " + string.Join(", ", updates?.Select(x => x.FileName)));

        Task? allDownloadTasks = null;
        try
        {
            // The List constructor enumerates the Select, which starts every download in the batch
            // at once. All of them share one cancellation source.
            List<Task> tasks = new List<Task>(updates.Select(update =>
                                    processDownloadAsync(new ProcessDownloadModel() { CancellationTokenSource = cancellationTokenSource, OutputFolder = outputFolder, UpdateFile = update })));

            allDownloadTasks = Task.WhenAll(tasks);
            await allDownloadTasks;

            // After a successful await, the status is RanToCompletion.
            return allDownloadTasks.Status;
        }
        catch (TaskCanceledException)
        {
            throw;
        }
        catch (CRSException)
        {
            throw;
        }
        catch (Exception ex)
        {
            ALogger.LogError(ex.ToString());
            // await rethrows only the first inner exception, so every failure collected by WhenAll
            // is logged here.
            if (allDownloadTasks?.Exception?.InnerExceptions != null && allDownloadTasks.Exception.InnerExceptions.Any())
            {
                foreach (var te in allDownloadTasks.Exception.InnerExceptions)
                {
                    ALogger.LogError(te.ToString());
                }
            }
            // The wrapped exception carries only code 36102, with no inner exception, so the
            // details exist only in the log lines above.
            throw CRSException.Create((int)(Errors.PROCESSBATCHDOWNLOAD_TASK_FAILED));
        }
    }
    /// <summary>
    /// Downloads one file by calling the download service. Every catch block rethrows the exception
    /// unchanged, so batch processing sees the original exception types.
    /// </summary>
    private async Task processDownloadAsync(ProcessDownloadModel processDownloadModel)
    {
        // A null model is rejected with code 36104 before its file name is read for logging.
        if (processDownloadModel == null)
        {
            throw CRSException.Create((int)(Errors.PROCESSDOWNLOADASYNC_PROCESSDOWNLOADMODEL_NULL_ARG), new ArgumentNullException(nameof(processDownloadModel)));
        }

        ALogger.LogInformation($"processDownloadAsync :: Start downloading file {processDownloadModel.UpdateFile.FileName}");

        try
        {
            await _downloadService.DownloadApi.DownloadToFileAsync(processDownloadModel);
        }
        catch (TaskCanceledException)
        {
            throw;
        }
        catch (CRSException)
        {
            throw;
        }
        catch (Exception)
        {
            throw;
        }
    }
}
