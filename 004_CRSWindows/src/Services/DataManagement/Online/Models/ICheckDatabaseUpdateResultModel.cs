using System.Collections.Generic;

using com.fennozo.DrasaZo.Models;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;

/// <summary>
/// Read-only view of a check result. The null model stands for nothing to download and the service
/// not reached.
/// </summary>
public interface ICheckDatabaseUpdateResultModel
{
    bool FullReleaseUpdateAvailable { get; }
    bool DatabaseUpdateAvailable { get; }
    bool IsDatabaseUpdateAvailable { get; }
    string DatabaseRelease { get; }
    ulong? TotalDownloadSize { get; }
    IEnumerable<UpdateFile> UpdateFiles { get; }
    bool IsServiceReachable { get; }
}
