using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.DrasaZo.Models;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;

/// <summary>
/// A link of the chain of responsibility that downloads, installs or cleans up update files.
/// </summary>
public interface IDownloadDataHandler
{
    /// <summary>
    /// Null ends the chain. Each link decides whether to forward to its successor.
    /// </summary>
    void SetSuccessor(IDownloadDataHandler generateHandler);

    /// <summary>
    /// Links receive the same updates and release as they are passed along.
    /// </summary>
    Task HandleAsync(IEnumerable<UpdateFile> updates, string databaseRelease, CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport);
}
