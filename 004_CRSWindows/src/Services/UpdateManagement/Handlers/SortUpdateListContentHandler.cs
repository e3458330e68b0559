/*
 * Deserializes the RawContent XML set by the preceding handler into an UpdateListDoc. It passes
 * both the raw text and the parsed document to the successor and returns the successor's result. A
 * blank RawContent or any deserialization failure raises a CRSException with this class's codes.
 * Without a successor the null result is returned.
 */
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Updates;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
  public class SortUpdateListContentHandler : UpdateListHandler, ISortUpdateListContentHandler
  {
    /// <summary>
    /// Error codes in the 391xx range that separate blank input from deserialization failures.
    /// </summary>
    private enum Errors
    {
      HANDLEASYNC_GENERAL_EXCEPTION = 39101,
      HANDLEASYNC_DESERIALIZEXML_INVALIDOPERATION_EXCEPTION = 39102,
      HANDLEASYNC_DESERIALIZEXML_GENERAL_EXCEPTION = 39103,
      HANDLEASYNC_RAWCONTENT_EMPTY = 39104,
    }

    public SortUpdateListContentHandler(ILogger<SortUpdateListContentHandler> logger, IDeviceHelperFunctions deviceHelperFunctions, IActivationHelperFunctions activationHelperFunctions, ICRSPreferenceService preferenceService, IFileSystemService fileSystemService, ILocalDataAccessService dataAccessService) : base(logger, deviceHelperFunctions, activationHelperFunctions, preferenceService, fileSystemService, dataAccessService)
    {
    }

    public override async Task<IUpdateListResult> HandleAsync(string databaseVersion)
    {
      ALogger.LogTrace("Executing SortUpdateListContentHandler::HandleAsync");
      IUpdateListResult result = Models.NullUpdateResult.Instance;

      UpdateListDoc updateListDoc = null;
      XmlSerializer updateListDocSerializer = new XmlSerializer(typeof(UpdateListDoc));
      bool isDeserialised = false;

      // Checked before deserialization, so a blank document never reaches the serializer or the
      // successor.
      if (string.IsNullOrWhiteSpace(RawContent))
      {
        throw CRSException.Create((int)Errors.HANDLEASYNC_RAWCONTENT_EMPTY, new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(RawContent))));
      }

      // Deserialization runs on a thread-pool thread; a CRSException thrown inside the lambda
      // surfaces unchanged at this await.
      await Task.Run(() =>
      {
        try
        {
          ALogger.LogInformation("Deserialize content of updatelist document");
          // XML whose root does not match UpdateListDoc makes Deserialize throw
          // InvalidOperationException, which is mapped to the 39102 code below.
          updateListDoc = updateListDocSerializer.Deserialize(new StringReader(RawContent)) as UpdateListDoc;
          isDeserialised = true;
          ALogger.LogInformation("Successfully deserialized content of updatelist document");
        }
        catch (InvalidOperationException ioe)
        {
          throw CRSException.Create((int)Errors.HANDLEASYNC_DESERIALIZEXML_INVALIDOPERATION_EXCEPTION, ioe);
        }
        catch (Exception e)
        {
          throw CRSException.Create((int)Errors.HANDLEASYNC_DESERIALIZEXML_GENERAL_EXCEPTION, e);
        }
      });

      if (isDeserialised && Successor != null)
      {
        // Both the raw text and the parsed document are copied so that later handlers can use
        // either one.
        Successor.RawContent = this.RawContent;
        Successor.UpdateListDoc = updateListDoc;
        result = await Successor.HandleAsync(databaseVersion);
      }
      return result;
    }
  }
}
