/*
 * Abstract base for the download handler chain. It holds the logger, the file-system service and
 * an optional Successor. Subclasses implement HandleAsync and decide whether to forward to the
 * Successor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.DrasaZo.Models;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;

public abstract class DownloadDataHandler : IDownloadDataHandler
{
    public ILogger ALogger { get; set; }

    public IFileSystemService FileSystemService { get; set; }

    /// <summary>
    /// Null until SetSuccessor is called. Subclasses that forward must check it first.
    /// </summary>
    public IDownloadDataHandler Successor { get; set; }

    /// <summary>
    /// Subclasses pass ILogger of their own type. This fits the ILogger of IDownloadDataHandler
    /// parameter because ILogger's type parameter is covariant.
    /// </summary>
    public DownloadDataHandler(ILogger<IDownloadDataHandler> logger, IFileSystemService fileSystemService)
    {
        ALogger = logger ?? throw new ArgumentNullException(nameof(logger));
        FileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
    }

    /// <summary>
    /// Each call overwrites the previous successor.
    /// </summary>
    public virtual void SetSuccessor(IDownloadDataHandler generateHandler) => Successor = generateHandler;

    /// <summary>
    /// Every handler in a chain receives the same updates, release string, cancellation source and
    /// progress sink.
    /// </summary>
    public abstract Task HandleAsync(IEnumerable<UpdateFile> updates, string databaseRelease, CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport);
}
