/*
 * Final stage of the vehicle update-list chain, which turns the FilteredUpdateList left by the
 * earlier handlers into UpdateModelInfo entries. For each filtered item, HandleAsync loads that
 * item's records from the local data access service by their rec_ids. It wraps each record in a
 * RecIdForRegion, then adds a localized detail text and a license flag. IsIncludedInLicense checks
 * vehicle types against the lite edition, and createDetailDescription builds the reason and region
 * text. Exceptions raised inside the loop are rethrown as CRSException with a code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CRS.Fennozo.Resources.Windows;
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Updates;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
    public class DetailInfoUpdateListContentHandler : UpdateListHandler, IDetailInfoUpdateListContentHandler
    {
        /// <summary>
        /// Codes passed to CRSException.Create, one for each way HandleAsync can fail.
        /// </summary>
        enum Errors
        {
            HANDLEASYNC_INVALIDOPERATION_EXCEPTION = 39301,
            HANDLEASYNC_GENERAL_EXCEPTION = 39302,
            HANDLEASYNC_EMPTY_DBVERSION_ARG = 39303,
            HANDLEASYNC_EMPTY_FILTEREDUPDATE_LIST = 39304
        }

        public DetailInfoUpdateListContentHandler(
            ILogger<DetailInfoUpdateListContentHandler> logger,
            IDeviceHelperFunctions deviceHelperFunctions,
            IActivationHelperFunctions activationHelperFunctions,
            ICRSPreferenceService preferenceService,
            IFileSystemService fileSystemService,
            ILocalDataAccessService dataAccessService) : base(logger, deviceHelperFunctions, activationHelperFunctions, preferenceService, fileSystemService, dataAccessService)
        {
        }

        public async override Task<IUpdateListResult> HandleAsync(string databaseVersion)
        {
            ALogger.LogTrace($"Executing {nameof(FilterSortUpdateListContentHandler)}::{nameof(HandleAsync)}");
            // A null, empty or whitespace-only version is rejected with code 39303 before any
            // other work starts.
            if (String.IsNullOrWhiteSpace(databaseVersion))
            {
                throw CRSException.Create(
                       (int)Errors.HANDLEASYNC_EMPTY_DBVERSION_ARG,
                       new ArgumentNullException(nameof(databaseVersion)));
            }

            IUpdateListResult updateResult = NullUpdateResult.Instance;

            List<RecIdForRegion> regionRecIdList = null;

            List<UpdateModelInfo> updateList = new List<UpdateModelInfo>();

            // FilteredUpdateList comes from the base class. When it is null the method throws
            // 39304 before the try block, so this case is not reported as a general error.
            if (FilteredUpdateList == null)
            {
                throw CRSException.Create(
                       (int)Errors.HANDLEASYNC_EMPTY_FILTEREDUPDATE_LIST,
                       new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT,
                                                  nameof(IEnumerable<vehicle_info>))));
            }

            try
            {
                ALogger.LogInformation($"Filter the vehicles and group by region if vehicle is available in multiple regions");
                PreferenceService.Load();

                foreach (vehicle_info filteredUpdateListItem in FilteredUpdateList)
                {
                    // Only items that carry rec_ids cause a database query, which costs one query
                    // per item.
                    if (filteredUpdateListItem.rec_ids.Count > 0)
                    {
                        regionRecIdList = new List<RecIdForRegion>();

                        var updateManagementVehicles = await DataAccessService.GetUpdateManagementVehicles(filteredUpdateListItem.rec_ids);

                        foreach (var vehicleDbTableData in updateManagementVehicles)
                        {
                            // The break ends the loop over this item's rows: rows already added
                            // stay in the list, and any later rows for the item are dropped.
                            if (vehicleDbTableData is null)
                            {
                                ALogger.LogError($"GetUpdateManagementVehicles-query returned null, skipping valuable data");
                                break; // Do not add anything to the list since we have no data
                            }

                            DBRegion dbRegion = vehicleDbTableData.Region;

                            // Each pair joins an id to its description; the key of the vehicle
                            // type pair is later parsed as a VehicleType for the license check.
                            var vehicleTypeInfo = new KeyValuePair<string, string>(vehicleDbTableData.VehicleTypeId, vehicleDbTableData.VehicleTypeInfo);
                            var bodyTypeInfo = new KeyValuePair<string, string>(vehicleDbTableData.BodystyleInfoId, vehicleDbTableData.BodystyleInfo);
                            var extraModelInfo = new KeyValuePair<string, string>(vehicleDbTableData.ExtraModelInfoId, vehicleDbTableData.ExtraModelInfo);
                            var rooftypeInfo = new KeyValuePair<uint?, string>(vehicleDbTableData.RooftopTypeId, vehicleDbTableData.RooftopType);

                            regionRecIdList.Add(new RecIdForRegion(recId: vehicleDbTableData.RecId,
                                                                   region: dbRegion,
                                                                   includedInLicense: IsIncludedInLicense(vehicleTypeInfo),
                                                                   vehicleTypeInfo: vehicleTypeInfo,
                                                                   bodystyleInfo: bodyTypeInfo,
                                                                   extraModelInfo: extraModelInfo,
                                                                   rooftopTypeInfo: rooftypeInfo));
                        }
                    }
                    // Every filtered item yields exactly one entry. Its license flag is true when
                    // at least one of its records is covered.
                    updateList.Add(new UpdateModelInfo()
                    {
                        AvailableRecIds = regionRecIdList,
                        DetailInfo = createDetailDescription(filteredUpdateListItem.region, filteredUpdateListItem.reason),
                        ModelInfo = filteredUpdateListItem.desc,
                        IncludedInLicense = IsIncludedInLicense(regionRecIdList)
                    });
                }
                updateResult = new UpdateListResult()
                {
                    UpdateList = updateList,
                    DatabaseVersion = databaseVersion
                };
                ALogger.LogInformation($"Successfully filtered and grouped");
            }
            catch (InvalidOperationException ioEx)
            {
                // This catch comes first so that an InvalidOperationException gets its own code,
                // 39301.
                throw
                    CRSException.Create((int)Errors.HANDLEASYNC_INVALIDOPERATION_EXCEPTION, ioEx);
            }
            catch (Exception ex)
            {
                // Every other exception from the loop, including those raised by the data access
                // query, is wrapped with code 39302.
                throw CRSException.Create((int)Errors.HANDLEASYNC_GENERAL_EXCEPTION, ex);
            }
            return updateResult;
        }

        /// <summary>
        /// True if any record's vehicle type is licensed; an empty list gives false.
        /// </summary>
        bool IsIncludedInLicense(IEnumerable<RecIdForRegion> recIds)
        {
            return recIds.Any(x => IsIncludedInLicense(x.VehicleTypeInfo));
        }
        /// <summary>
        /// Outside the lite edition every vehicle type counts. In the lite edition the key must
        /// parse as a VehicleType that the lite license allows, so a key that does not parse gives
        /// false.
        /// </summary>
        bool IsIncludedInLicense(KeyValuePair<string, string> vehicleTypeInfo)
        {
            return (InLiteEdition == false ||
                (VehicleType.TryParse(vehicleTypeInfo.Key, out VehicleType vehicleType) &&
                 Vehicle.IsVehicleTypeAvailableInLiteLicense(vehicleType)));
        }

        /// <summary>
        /// The reason is lower-cased first, so "New" and "NEW" both match "new". A blank region is
        /// shown as the all-databases text. For example, reason "Modified" with region "EU" gives
        /// the modified text followed by " EU", and an unknown reason gives only the region text.
        /// </summary>
        string createDetailDescription(string region, string reason)
        {
            string detailInfo = string.Empty;
            switch (reason.ToLower())
            {
                case "new":
                    detailInfo = $"{Resource.UPDATELIST_REASON_NEW}" +
                                  $" {(String.IsNullOrWhiteSpace(region) ? Resource.UPDATELIST_REGION_ALLDATABASES : region)}";
                    break;
                case "modified":
                    detailInfo = $"{Resource.UPDATELIST_REASON_MODIFIED}" +
                                  $" {(String.IsNullOrWhiteSpace(region) ? Resource.UPDATELIST_REGION_ALLDATABASES : region)}";
                    break;
                default:
                    detailInfo = $"{(String.IsNullOrWhiteSpace(region) ? Resource.UPDATELIST_REGION_ALLDATABASES : region)}";
                    break;
            }
            return detailInfo;
        }
    }
}
