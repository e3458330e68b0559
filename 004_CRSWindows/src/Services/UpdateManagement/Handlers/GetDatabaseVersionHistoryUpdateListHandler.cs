using Microsoft.Extensions.Logging;
using System;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;
using com.fennozo.CRS.Windows.HelperFunctions;
using System.Threading.Tasks;
using System.Collections.Generic;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.FileSystem;
using System.IO;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
  /// <summary>
  /// Returns the label of each version history whose update-list file exists in the data folder.
  /// </summary>
  public class GetDatabaseVersionHistoryUpdateListHandler : DatabaseVersionHistoryHandler, IGetDatabaseVersionHistoryUpdateListHandler
  {
    private enum Errors
    {
      HANDLEASYNC_GETDATABASEVERSIONHISTORYUPDATELIST_DIRNOTFOUND_EXCEPTION = 38101,
      HANDLEASYNC_GETDATABASEVERSIONHISTORYUPDATELIST_GENERAL_EXCEPTION = 38102,
      HANDLEASYNC_GETDATABASEVERSIONHISTORYUPDATELIST_INVALIDIOPERATION_EXCEPTION = 38103,
      HANDLEASYNC_GETDATABASEVERSIONHISTORYUPDATELIST_EMPTY_VERHIST = 38104,
      HANDLEASYNC_GETDATABASEVERSIONHISTORYUPDATELIST_DATADIR_NOT_FOUND = 38105
    }

    public GetDatabaseVersionHistoryUpdateListHandler(ILogger<GetDatabaseVersionHistoryUpdateListHandler> logger, IDeviceHelperFunctions deviceHelperFunctions, IFileSystemService fileSystemService, ILocalDataAccessService dataAccessService) : base(logger, deviceHelperFunctions, fileSystemService, dataAccessService)
    {
    }

    public async override Task<IDatabaseVersionHistoryResult> HandleAsync()
    {
      ALogger.LogTrace("Executing GetDatabaseVersionHistoryUpdateListHandler::HandleAsync");
      ALogger.LogInformation("Match database-update with referred update-list");

      IDatabaseVersionHistoryResult databaseVersionHistoryResult = Models.NullDatabaseVersionHistoryResult.Instance;
      List<string> databaseVersionHistories = new List<string>();
      var dataFolderPath = string.Empty;
      var updateListPath = string.Empty;

      // This check is outside the try, so a null VersionHistories throws 38104 without being
      // logged here.
      if (VersionHistories == null)
      {
        throw CRSException.Create((int)Errors.HANDLEASYNC_GETDATABASEVERSIONHISTORYUPDATELIST_EMPTY_VERHIST);
      }
      try
      {
        dataFolderPath = DeviceHelperFunctions.GetDataFolderPath();
        if (!FileSystemService.DirectoryExists(dataFolderPath))
        {
          // Thrown inside the try; the CRSException catch logs it and rethrows it unchanged, so it
          // is not wrapped as 38102.
          throw CRSException.Create((int)Errors.HANDLEASYNC_GETDATABASEVERSIONHISTORYUPDATELIST_DATADIR_NOT_FOUND,
            new DirectoryNotFoundException($"Directory not found: {dataFolderPath}"));
        }
        await Task.Run(() =>
        {
          foreach (VersionHistory dbVersionHistory in VersionHistories)
          {
            // Label is a string, so the G specifier has no effect: label "5.2" gives
            // "update_list_5.2.xml".
            updateListPath = FileSystemService.CombinePaths(dataFolderPath, string.Format("update_list_{0:G}.xml", dbVersionHistory.Label));
            if (!FileSystemService.FileExists(updateListPath))
            {
              ALogger.LogInformation($"Update-list for {dbVersionHistory.Label} does not exist");
              // A missing file is skipped, not treated as an error, so the result can be an empty
              // list.
              continue;
            }
            ALogger.LogInformation($"Update-list for {dbVersionHistory.Label} exist, so add");
            databaseVersionHistories.Add(dbVersionHistory.Label);
          }
        });
        // Labels keep the order in which VersionHistories enumerates them.
        databaseVersionHistoryResult = new DatabaseVersionHistoryResult()
        {
          DatabaseVersions = databaseVersionHistories
        };
      }
      catch (CRSException crse)
      {
        ALogger.LogError(crse.ToString());
        throw;
      }
      catch (InvalidOperationException ioe)
      {
        ALogger.LogError(ioe.ToString());
        throw CRSException.Create((int)Errors.HANDLEASYNC_GETDATABASEVERSIONHISTORYUPDATELIST_INVALIDIOPERATION_EXCEPTION, ioe);
      }
      catch (Exception e)
      {
        ALogger.LogError(e.ToString());
        throw CRSException.Create((int)Errors.HANDLEASYNC_GETDATABASEVERSIONHISTORYUPDATELIST_GENERAL_EXCEPTION, e);
      }
      return databaseVersionHistoryResult;
    }
  }
}
