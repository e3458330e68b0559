/*
 * Static helpers that turn VRS reply data into display text built from Resource strings. Two
 * helpers scan a result info table for one specific ExtendedStatus code and stop at the first
 * match. Two others map a request status or CRS status to a localised reason, preferring any
 * extended description the reply already carries. Fuel letters come from result info entries whose
 * code is the standard or alternative fuel status. Code parsing failures inside the table scans
 * are logged and the entry is skipped.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Interfaces;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.BriviDex;
using com.fennozo.BriviDex.Models.VRSReply;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.fennozo.CRS.Windows.Models.VRS
{

  public static class VRSFunctions
  {

    /// <summary>
    /// Every use goes through ?., so when no logger is set the message is dropped.
    /// </summary>
    private static ICrsLogger _crsLogger;

    public static string GetExtendedStatusFromResultInfoTable(Results<ResultInfo> resultInfoTable) {
      int index = -1;
      bool resultFound = false;
      string resultInfo = string.Empty;

      // The pre-increment starts index at 0. The loop ends after the first model-year-overlap
      // entry or at the end of the table.
      while (++index < resultInfoTable.Count && !resultFound)
      {
        // A code that Convert.ToInt32 cannot parse throws; the exception is logged and the scan
        // moves on to the next entry.
        try
        {
          
          if (Convert.ToInt32(resultInfoTable[index].ResultInfoCode) == (int)ExtendedStatus.CrsResultModelYearOverlap)
          {
            // The result is the warning prefix and the overlap text joined by a space. An empty
            // string means no overlap entry was found.
            resultInfo = Resource.MESSAGE_VRS_REQUEST_WARNING + " " + Resource.MESSAGE_VRS_REQUEST_WARNING_MY_OVERLAP;
            resultFound = true;
          }
        }
        catch (Exception ex)
        {
          _crsLogger?.Error(ex.Message);
        }
      }

      return resultInfo;
    }

    /// <summary>
    ///   Maps the supplied extended status from the VRS request <paramref name="requestStatus" /> to the corresponding
    ///   reason why no registration was found in the current regional database.
    /// </summary>
    /// <param name="requestStatus">The <see cref="RequestStatus"/> object containing the extended status info</param>
    /// <param name="requestType">The type of VRS request (LP or VIN)</param>
    /// <param name="country">The country of the LP request</param>
    /// <param name="code">The extendes status code in effect</param>
    /// <returns>A string containing the reason why no registration was found</returns>
    public static string GetNoRegistrationReason(RequestStatus requestStatus, VRSRequestType requestType, CRSCountry country, int code)
    {
      // Stays empty when requestStatus is null.
      string value = string.Empty;

      if (requestStatus != null)
      {

        // A non-blank description from the reply wins; the code is mapped only when it is null,
        // empty or whitespace.
        value = requestStatus.StatusDescriptionExt;

        if (string.IsNullOrWhiteSpace(value))
        {

          // StatusCodeExt is cast straight to ExtendedStatus. The code parameter is used only in
          // the default message.
          switch ((ExtendedStatus)requestStatus.StatusCodeExt)
          {
            case ExtendedStatus.InvalidCrsLicense:
              // The ?? "" keeps the result non-null when a resource lookup returns null.
              value = Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_INVALID_SUBSCRIPTION ?? "";
              break;

            case ExtendedStatus.InvalidRegistrationFormat:
              // Every request type other than VinCodeRequest is treated as a licence plate
              // request, here and in the other type-dependent cases.
              value = (requestType != VRSRequestType.VinCodeRequest
                ? (Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_INVALID_LP_FORMAT ?? "")
                : (Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_INVALID_VIN_FORMAT ?? ""));
              break;

            case ExtendedStatus.InvalidDatabaseVersion:
              value = Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_INVALID_VERSION ?? "";
              break;

            case ExtendedStatus.EmptyRequestMessage:
              value = Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_REQUEST_EMPTY_REQUEST ?? "";
              break;

            case ExtendedStatus.UnknownDataProviderResult:
              value = requestType != VRSRequestType.VinCodeRequest ?
                        Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_UNKNOWN_VRS_LP_RESULT ?? "" :
                        Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_UNKNOWN_VRS_VIN_RESULT ?? "";
              break;

            case ExtendedStatus.DataProviderUnavailable:
              value = Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_DATA_SERVICE_UNAVAILABLE ?? "";
              break;

            case ExtendedStatus.EmptyDataProviderResult:
              value = requestType != VRSRequestType.VinCodeRequest
                ? (Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_NO_LP_DATA ?? "")
                : (Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_NO_VIN_DATA ?? "");
              break;

            case ExtendedStatus.UnknownCrsResult:
              value = Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_UNKNOWN_CRS_RESULT ?? "";
              break;

            case ExtendedStatus.LicensePlateNotReleased:
              value = requestType != VRSRequestType.VinCodeRequest
                ? (Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_LP_NOT_RELEASED ?? "")
                : (Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_VIN_NOT_RELEASED ?? "");
              break;

            case ExtendedStatus.InvalidRegistrationCountry:
              value = Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_INVALID_VRS_COUNTRY ?? "";
              break;

            case ExtendedStatus.InvalidRegistrationState:
              value = Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_INVALID_VRS_STATE ?? "";
              break;

            case ExtendedStatus.CrsResultInvalidDataProviderCredentials:
              value = Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_INVALID_DATA_PROVIDER_CREDENTIALS ?? "";
              // Appends an authority tag for two countries only. For example, Germany yields the
              // resource text followed by " (KBA)"; other countries get the text unchanged.
              if (country == CRSCountry.Germany)
              {
                value = value + " (KBA)";
              }
              else if (country == CRSCountry.Switzerland)
              {
                value = value + " (DIV)";
              }
              break;

            case ExtendedStatus.MDCSServiceError:
              value = Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_MDCS_APP_ERROR ?? "";
              break;

            case ExtendedStatus.FennozoServiceUnavailable:
              value = Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_SOLMEVEL_SERVER_UNAVAILABLE ?? "";
              break;

            case ExtendedStatus.LpCountryNotAvailable:
              value = Resource.MESSAGE_VRS_REQUEST_LP_COUNTRY_NOT_AVAILABLE ?? "";
              break;

            default:
              // Unmapped codes show the generic error label with the caller's code. For example,
              // code 42 gives the label followed by ": 42".
              value = $"{(Resource.MESSAGE_VRS_REQUEST_NO_REG_MATCH_ERROR_CODE)}: {code}";
              break;
          }
        }
      }

      return value;
    }

    /// <summary>
    /// Same pattern as GetNoRegistrationReason, applied to a CRS status with no request type or
    /// country. Codes without a case fall back to the generic no-extended-status message.
    /// </summary>
    public static string GetNoCrsReason(CRSStatus crsStatus) {
      string value = string.Empty;

      if (crsStatus != null)
      {

        value = crsStatus.StatusCodeDescExt;

        if (string.IsNullOrWhiteSpace(value))
        {

          // StatusCodeExt goes through Convert.ToInt32 outside any try block, so a value it cannot
          // convert throws to the caller.
          switch ((ExtendedStatus)Convert.ToInt32(crsStatus.StatusCodeExt))
          {
            case ExtendedStatus.EmptyCrsResult:
              value = Resource.MESSAGE_VRS_REQUEST_NO_CRS_MATCH_EMPTY_CRS_RESULT;
              break;

            case ExtendedStatus.CrsResultTooBig:
              value = Resource.MESSAGE_VRS_REQUEST_NO_CRS_MATCH_BIG_CRS_RESULT;
              break;

            case ExtendedStatus.CrsResultNoSafetyFeatures:
              value = Resource.MESSAGE_VRS_REQUEST_NO_CRS_MATCH_NO_SAFETY_FEATURES;
              break;

            case ExtendedStatus.CrsResultVehiclePending:
              value = Resource.MESSAGE_VRS_REQUEST_NO_CRS_MATCH_PENDING_VEHICLE_RESULT;
              break;

            default:
              value = Resource.MESSAGE_VRS_REQUEST_NO_CRS_MATCH_NO_EXT_STATUS_INFO;
              break;
          }
        }
      }

      return value;
    }

    /// <summary>
    /// Returns the localised fuel type of the first alternative-fuel entry. It returns an empty
    /// string when the table is null, empty or has no such entry.
    /// </summary>
    public static string GetVehicleResultWarning(VehicleResult vehicleResult)
    {
      string fuelType = string.Empty;
      int index = -1;
      bool resultFound = false;

      // A null or empty table skips the scan.
      if (vehicleResult.ResultInfoTable is not null && vehicleResult.ResultInfoTable.Count > 0)
      {
        Results<ResultInfo> resultInfoTable = vehicleResult.ResultInfoTable;

        while (++index < resultInfoTable.Count && !resultFound)
        {
          try
          {

            if (Convert.ToInt32(resultInfoTable[index].ResultInfoCode) == (int)ExtendedStatus.CrsResultAlternativeFuel)
            {
              // The description holds a one-letter fuel code. E, G, H, C, W and A map to named
              // fuels; any other value maps to the unknown fuel text.
              switch (resultInfoTable[index].ResultInfoDescription)
              {
                case "E":
                  fuelType = Resource.FUELTYPE_ELECTRIC;
                  break;

                case "G":
                  fuelType = Resource.FUELTYPE_LPG;
                  break;

                case "H":
                  fuelType = Resource.FUELTYPE_CNG;
                  break;

                case "C":
                  fuelType = Resource.FUELTYPE_LNG;
                  break;

                case "W":
                  fuelType = Resource.FUELTYPE_HYDROGEN;
                  break;

                case "A":
                  fuelType = Resource.FUELTYPE_ALCOHOL;
                  break;

                default:
                  fuelType = Resource.FUELTYPE_UNKNOWN;
                  break;
              }

              // Set for any alternative-fuel entry, including an unknown letter, so later entries
              // are not examined.
              resultFound = true;
            }
          }
          catch (Exception ex)
          {
            _crsLogger?.Error(ex.Message);
          }
        }
      }

      return fuelType;
    }

    /// <summary>
    ///   Returns a basic string representing the type of fuel for this registration as defined by the MOT Fuelty.
    /// </summary>
    public static string GetFuelType(Results<ResultInfo> resultInfoTable) =>
      string.Join(" + ", GetVrsFuelTypeLetters(resultInfoTable ?? Enumerable.Empty<ResultInfo>()));

    // 22 - Fuel Type Hydrogen (Hydrogen combined with E)
    // 23 - Multi-fuel vehicle
    public static IEnumerable<string> GetVrsFuelTypeLetters(IEnumerable<ResultInfo> resultInfoTable)
    {
      // Entries with either status contribute their description text. GetFuelType joins the
      // results with " + ", so descriptions E and G give "E + G".
      var extendedFuelTypeStatuses = new[]
      {
        ExtendedStatus.CrsResultStandardFuel,
        ExtendedStatus.CrsResultAlternativeFuel,
      };

      // Null input gives an empty sequence. Evaluation is deferred, so parsing and logging happen
      // again each time the result is enumerated.
      return (resultInfoTable ?? Enumerable.Empty<ResultInfo>())
        .SelectMany(resultInfo => {
          // Enum.TryParse accepts numeric text as well as member names. A failed parse is logged
          // and the entry contributes nothing.
          var parsed = Enum.TryParse(resultInfo.ResultInfoCode, out ExtendedStatus status);
          if (!parsed)
          {
            _crsLogger?.Error("failed to parse resultInfo.ResultInfoCode to an ExtendedStatus");
          }
          // A matching entry yields a one-element sequence holding its description; any other
          // entry yields none, and SelectMany flattens the results.
          return (parsed && extendedFuelTypeStatuses.Contains(status))
            ? EnumerableEx.Return(resultInfo.ResultInfoDescription)
            : Enumerable.Empty<string>();
        });
    }
  }

}
