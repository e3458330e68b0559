/*
 * First link of the update-list chain. It reads update_list_<databaseVersion>.xml from the
 * device's data folder and passes the text to the successor as RawContent. A missing file, blank
 * content or absent successor ends the chain quietly with the null result. Only a blank
 * databaseVersion throws here. Exceptions from the file read are not caught and reach the caller
 * as they are.
 */
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;
using System;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
  public class ReadUpdateListContentHandler : UpdateListHandler, IReadUpdateListContentHandler
  {
    private enum Errors
    {
      HANDLEASYNC_EMPTY_DBVERSION_ARG = 39001,
    }

    public ReadUpdateListContentHandler(ILogger<ReadUpdateListContentHandler> logger, IDeviceHelperFunctions deviceHelperFunctions, IActivationHelperFunctions activationHelperFunctions, ICRSPreferenceService preferenceService, IFileSystemService fileSystemService, ILocalDataAccessService dataAccessService) : base(logger, deviceHelperFunctions, activationHelperFunctions, preferenceService, fileSystemService, dataAccessService)
    {
    }

    public override async Task<IUpdateListResult> HandleAsync(string databaseVersion)
    {
      ALogger.LogTrace("Executing ReadUpdateListContentHandler::HandleAsync");
      if (string.IsNullOrWhiteSpace(databaseVersion))
      {
        throw CRSException.Create((int)Errors.HANDLEASYNC_EMPTY_DBVERSION_ARG, new ArgumentNullException(nameof(databaseVersion)));
      }

      IUpdateListResult result = Models.NullUpdateResult.Instance;
      string updateListContent = string.Empty;
      string dataFolderPath = string.Empty;
      string updateListPath = string.Empty;

      ALogger.LogInformation("Reading content of update-list for update: " + databaseVersion);

      updateListContent = string.Empty;
      dataFolderPath = DeviceHelperFunctions.GetDataFolderPath();
      // Example: a databaseVersion of "12" gives update_list_12.xml, because the G format
      // specifier leaves a string argument unchanged.
      updateListPath = FileSystemService.CombinePaths(dataFolderPath, string.Format("update_list_{0:G}.xml", databaseVersion));
      ALogger.LogInformation("Complete path of update-list file: " + updateListPath);

      if (FileSystemService.FileExists(updateListPath))
      {
        updateListContent = await FileSystemService.ReadStringFromFileAsync(updateListPath);
        if (!string.IsNullOrWhiteSpace(updateListContent))
        {
          ALogger.LogInformation("Successfully read update-list");
          if (Successor != null)
          {
            // RawContent is the only state passed on; the databaseVersion travels as the call
            // argument.
            Successor.RawContent = updateListContent;
            result = await Successor.HandleAsync(databaseVersion);
          }
        }
      }
      return result;
    }
  }
}
