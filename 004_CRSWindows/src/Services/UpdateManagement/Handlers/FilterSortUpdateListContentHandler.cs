/*
 * Middle link of the update-list handler chain. It takes the UpdateListDoc set by the preceding
 * handler and works out a product type from the offline activation's subscription. It keeps only
 * the products targeted at "all" or at that type. The matching vehicle entries are flattened,
 * sorted by description and handed to the successor along with the raw content, the document and
 * the lite-edition flag. The successor's result is returned. If nothing matches or no successor is
 * set, the null result is returned instead. Every failure leaves as a CRSException, and other
 * exceptions are wrapped under this class's codes.
 */
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using com.fennozo.CRS.Windows.Models.Updates;
using com.fennozo.CRSSubscription;
using System.Linq;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
  public class FilterSortUpdateListContentHandler : UpdateListHandler, IFilterSortUpdateListContentHandler
  {
    /// <summary>
    /// Error codes in the 392xx range that identify where HandleAsync failed when passed to
    /// CRSException.Create.
    /// </summary>
    private enum Errors
    {
      HANDLEASYNC_GENERAL_EXCEPTION = 39201,
      HANDLEASYNC_INVALIDOPERATION_EXCEPTION = 39202,
      HANDLEASYNC_EMPTY_DBVERSION_ARG = 39203,
      HANDLEASYNC_EMPTY_UPDATELISTDOC = 39204,
      HANDLEASYNC_INVOP_PREF_LOAD = 39205,
      HANDLEASYNC_INVOP_SUBINFO_LOAD = 39206,
      HANDLEASYNC_INVOP_SUBINFO_NULL = 39207,
      HANDLEASYNC_LOAD_SUBSCRIPTION_INFO_FAILED = 39208,
      HANDLEASYNC_SUBSCRIPTIONINFO_NULL = 39209,
      HANDLEASYNC_PREFERENCE_NULL = 39210,
      HANDLEASYNC_ACTIVATIONINFO_NULL = 39211,
    }

    public FilterSortUpdateListContentHandler(ILogger<FilterSortUpdateListContentHandler> logger, IDeviceHelperFunctions deviceHelperFunctions, IActivationHelperFunctions activationHelperFunctions, ICRSPreferenceService preferenceService, IFileSystemService fileSystemService, ILocalDataAccessService dataAccessService) : base(logger, deviceHelperFunctions, activationHelperFunctions, preferenceService, fileSystemService, dataAccessService)
    {
    }

    public override async Task<IUpdateListResult> HandleAsync(string databaseVersion)
    {
      ALogger.LogTrace("Executing FilterSortUpdateListContentHandler::HandleAsync");

      if (string.IsNullOrWhiteSpace(databaseVersion))
      {
        throw CRSException.Create((int)Errors.HANDLEASYNC_EMPTY_DBVERSION_ARG, new ArgumentNullException(nameof(databaseVersion)));
      }

      // Default result when the chain stops here, for example when no entries match or no
      // successor is set.
      IUpdateListResult result = Models.NullUpdateResult.Instance;

      IEnumerable<vehicle_info> filteredUpdateList = null;
      com.fennozo.CRS.Windows.Models.Preferences.CRSPreferences settings = null;
      int subscriptionInfoLoadResult = 0;
      var productType = string.Empty;
      var inLiteEdition = false;

      // UpdateListDoc must already be set by the preceding handler; this check sits outside the
      // try block, so it throws directly without going through the wrapping catches.
      if (UpdateListDoc == null)
      {
        throw CRSException.Create((int)Errors.HANDLEASYNC_EMPTY_UPDATELISTDOC, new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(UpdateListDoc))));
      }

      IActivation currentActivation = null;

      try
      {
        ALogger.LogInformation("Filter updatelist document based on the producttype");
        settings = PreferenceService.Load();
        if (settings == null)
        {
          throw CRSException.Create((int)Errors.HANDLEASYNC_PREFERENCE_NULL, new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(com.fennozo.CRS.Windows.Models.Preferences.CRSPreferences))));
        }

        // Activation is built from the XML store in offline mode using the loaded preferences, and
        // its subscription info has to be loaded before Product can be read.
        currentActivation = ActivationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.OFFLINE, settings);
        if (currentActivation == null)
        {
          throw CRSException.Create((int)Errors.HANDLEASYNC_ACTIVATIONINFO_NULL, new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "Activation")));
        }
        subscriptionInfoLoadResult = await currentActivation.LoadSubscriptionInfo();
        // A non-zero load result is itself treated as an error code and raised as a CRSException.
        if (subscriptionInfoLoadResult != 0)
        {
          throw CRSException.Create(subscriptionInfoLoadResult);
        }

        if (currentActivation.SubscriptionInfo == null)
        {
          throw CRSException.Create((int)Errors.HANDLEASYNC_SUBSCRIPTIONINFO_NULL, new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "SubscriptionInfo")));
        }

        ALogger.LogInformation($"Current product: {currentActivation.SubscriptionInfo.Product}");

        // The two listed product ids map to "roadassist"; every other product, including any
        // unrecognised one, maps to "fireservice".
        switch (currentActivation.SubscriptionInfo.Product)
        {
          case CRSProduct.CRS_PRODUCTID_STD_RSA:
            productType = "roadassist";
            break;
          case CRSProduct.CRS_PRODUCTID_RDW_RSA:
            productType = "roadassist";
            break;
          default:
            productType = "fireservice";
            break;
        }

        ALogger.LogInformation($"Corresponding producttype is: {productType}");
        inLiteEdition = currentActivation.SubscriptionInfo.InLiteEdition();
        ALogger.LogInformation($"Corresponding lite edition status is {inLiteEdition}");

        // Example: with product targets all, roadassist and fireservice and a product type of
        // roadassist, the first two products are kept, their vehicle_info_list entries are
        // concatenated and then ordered by desc. ToList fixes the result so the successor receives
        // a materialised list.
        filteredUpdateList = UpdateListDoc.products
                                          .Where(p => p.target.Equals("all") || p.target.Equals(productType))
                                          .SelectMany(p => p.vehicle_info_list)
                                          .OrderBy(vi => vi.desc)
                                          .ToList();

        ALogger.LogInformation("Successfully filter updatelist-document based on product-type");
        // An empty filtered list ends the chain here, and the null result is returned.
        if (filteredUpdateList != null && filteredUpdateList.Any() && Successor != null)
        {
          Successor.FilteredUpdateList = filteredUpdateList;
          Successor.RawContent = this.RawContent;
          Successor.UpdateListDoc = this.UpdateListDoc;
          Successor.InLiteEdition = inLiteEdition;
          result = await Successor.HandleAsync(databaseVersion);
        }
      }
      catch (CRSException)
      {
        // A CRSException already carries its code, so it is rethrown unchanged instead of being
        // rewrapped by the general catch below.
        throw;
      }
      catch (InvalidOperationException ioe)
      {
        throw CRSException.Create((int)Errors.HANDLEASYNC_INVALIDOPERATION_EXCEPTION, ioe);
      }
      catch (Exception e)
      {
        throw CRSException.Create((int)Errors.HANDLEASYNC_GENERAL_EXCEPTION, e);
      }
      return result;
    }
  }
}
