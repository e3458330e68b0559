/*
 * Result of an update check: flags for a full-release and a database update, the release name, the
 * files to fetch with their total size, and whether the service answered.
 */
using System.Collections.Generic;

using com.fennozo.DrasaZo.Models;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;

public class CheckDatabaseUpdateResultModel : ICheckDatabaseUpdateResultModel
{
  public bool FullReleaseUpdateAvailable { get; set; }
  public bool DatabaseUpdateAvailable { get; set; }
  /// <summary>
  /// True when either kind of update is available.
  /// </summary>
  public bool IsDatabaseUpdateAvailable => FullReleaseUpdateAvailable || DatabaseUpdateAvailable;
  public string DatabaseRelease { get; set; }
  public ulong? TotalDownloadSize { get; set; }
  public IEnumerable<UpdateFile> UpdateFiles { get; set; }
  public bool IsServiceReachable { get; set; }
}
