/*
 * Reads the stored database version history and keeps the newest entries by Id, at most five of
 * them. It passes those entries to the successor and returns the successor's result. Entries are
 * ordered newest first by descending Id. A null result set raises a CRSException with its own
 * code. Other failures are wrapped in CRSExceptions with this class's codes, while existing
 * CRSExceptions pass through unchanged.
 */
using Microsoft.Extensions.Logging;
using System;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.HelperFunctions;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;
using System.Collections.Generic;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using System.Linq;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
  public class GetDatabaseVersionHistoryHandler : DatabaseVersionHistoryHandler, IGetDatabaseVersionHistoryHandler
  {
    private readonly IDeviceInfo _deviceInfoService;

    /// <summary>
    /// Error codes in the 380xx range used when wrapping failures of HandleAsync.
    /// </summary>
    private enum Errors
    {
      HANDLEASYNC_GETDATABASEVERSIONHISTORY_GENERAL_EXCEPTION = 38001,
      HANDLEASYNC_GETDATABASEVERSIONHISTORY_INVALIDOPERATION_EXCEPTION = 38002,
      HANDLEASYNC_GETDATABASEVERSIONHISTORY_INV_OP_EMPTY_VEHHISRESSET = 38003,
      HANDLEASYNC_VEHICLEHISTORYRESULTSET_NULL = 38004
    }

    public GetDatabaseVersionHistoryHandler(ILogger<GetDatabaseVersionHistoryHandler> logger, IDeviceHelperFunctions deviceHelperFunctions, IFileSystemService fileSystemService, ILocalDataAccessService dataAccessService) : base(logger, deviceHelperFunctions, fileSystemService, dataAccessService)
    {
    }

    public async override Task<IDatabaseVersionHistoryResult> HandleAsync()
    {
      ALogger.LogTrace("Executing GetDatabaseVersionHistoryHandler::HandleAsync");

      IDatabaseVersionHistoryResult databaseVersionHistoryResult = Models.NullDatabaseVersionHistoryResult.Instance;
      List<VersionHistory> vehicleHistories = null;
      List<VersionHistory> versionHistories = new List<VersionHistory>();
      VersionHistory latestVersionHistory = null;
      try
      {
        ALogger.LogInformation("Get history of previous database versions");
        vehicleHistories = await DataAccessService.GetVersionHistory();
        if (vehicleHistories == null)
        {
          throw CRSException.Create((int)Errors.HANDLEASYNC_VEHICLEHISTORYRESULTSET_NULL, new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "ResultSet")));
        }
        // First throws InvalidOperationException on an empty history; that exception is caught
        // below and wrapped with the INVALIDOPERATION code, so an empty history fails here.
        latestVersionHistory = vehicleHistories.OrderByDescending(vh => vh.Id).First();

        ALogger.LogInformation($"Nr of previous updates: {vehicleHistories.Count}");
        // Example: eight entries with Ids 1 to 8 yield Ids 8, 7, 6, 5, 4, while three entries are
        // all kept and ordered newest first.
        if (vehicleHistories.Count >= 5)
        {
          ALogger.LogInformation("Limit list of database versions to last 5 updates");
          versionHistories = vehicleHistories.OrderByDescending(vh => vh.Id).Take(5).ToList();
          if (versionHistories == null || versionHistories.Count() <= 0)
          {
            versionHistories.Add(latestVersionHistory);
          }
        }
        else
        {
          versionHistories = vehicleHistories.OrderByDescending(vh => vh.Id).ToList();
        }
        // The successor reads VersionHistories, so the list must be assigned before its
        // HandleAsync is awaited.
        Successor.VersionHistories = versionHistories;
        databaseVersionHistoryResult = await Successor.HandleAsync();
      }
      catch (CRSException)
      {
        throw;
      }
      catch (InvalidOperationException ioe)
      {
        throw CRSException.Create((int)Errors.HANDLEASYNC_GETDATABASEVERSIONHISTORY_INVALIDOPERATION_EXCEPTION, ioe);
      }
      catch (Exception e)
      {
        throw CRSException.Create((int)Errors.HANDLEASYNC_GETDATABASEVERSIONHISTORY_GENERAL_EXCEPTION, e);
      }
      return databaseVersionHistoryResult;
    }
  }
}
