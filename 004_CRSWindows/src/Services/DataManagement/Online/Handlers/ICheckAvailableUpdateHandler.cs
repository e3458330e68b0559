using System;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.UpdateBusinessEntities;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers;

/// <summary>
/// A link of the chain of responsibility that checks for available data updates.
/// </summary>
public interface ICheckAvailableUpdateHandler
{
    /// <summary>
    /// Must be assigned before HandleAsync. Implementations read these values instead of fetching
    /// them.
    /// </summary>
    ConfigResultViewModel ConfigResult { get; set; }

    AvailableUpdateViewModel AvailableUpdateResult { get; set; }

    /// <summary>
    /// Null ends the chain.
    /// </summary>
    void SetSuccessor(ICheckAvailableUpdateHandler checkAvailableDataHandler);

    /// <summary>
    /// newestSoftwareVersion is optional and may be null.
    /// </summary>
    Task<ICheckDatabaseUpdateResultModel> HandleAsync(CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport, string? newestSoftwareVersion = null);
}
