namespace com.fennozo.CRS.Windows.Services.Update.Software;

using System.Threading;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Services.Update.Software.Models;

/// <summary>
/// Queries the remote update service; the caller's token source can cancel the request.
/// </summary>
public interface IAvailableSoftwareUpdateService
{
    /// <summary>
    /// Gets the available software update.
    /// </summary>
    Task<CheckSoftwareUpdateResult> GetAvailableSoftwareUpdate(CancellationTokenSource cancellationTokenSource);
}
