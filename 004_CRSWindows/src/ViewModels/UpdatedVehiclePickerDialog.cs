/*
 * Narrows an update model's available records down to one record id through a chain of selection
 * dialogs: region, then vehicle type, then model specification (body style plus extra model), then
 * rooftop type. PickRecId runs the steps in order, and each step filters the records that the step
 * before it kept. An empty result from a step is logged as a cancel and yields null. A step that
 * leaves exactly one record ends the chain early with that record's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Updates;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.ViewModels;

public class UpdatedVehiclePickerDialog
{
    private readonly UpdateModelInfo selectedPreviewUpdateModelInfo;
    private readonly INotificationDialogService notificationDialogService;
    private readonly ILogger logger;
    
    public UpdatedVehiclePickerDialog(UpdateModelInfo selectedPreviewUpdateModelInfo, INotificationDialogService notificationDialogService, ILogger logger)
    {
        this.selectedPreviewUpdateModelInfo = selectedPreviewUpdateModelInfo;
        this.notificationDialogService = notificationDialogService;
        this.logger = logger;
    }

    /// <summary>
    /// Returns null if any step gives no records. That also happens when no record carries a RecId,
    /// because SelectRegion drops those. For example, if the region step leaves three records with
    /// two vehicle types, a dialog appears; picking a type held by one record returns that record's
    /// id.
    /// </summary>
    public uint? PickRecId()
    {
        var regions = SelectRegion();
        if (regions.None()) {
            logger.LogInformation("PickRecId :: canceled in step SelectRegion");
            return null;
        }
        if (regions.IsExactlyOne()) return regions.Single().RecId;
        
        var vehicleTypes = SelectVehicleTypeFrom(regions);
        if (vehicleTypes.None()) {
            logger.LogInformation("PickRecId :: canceled in step SelectVehicleTypeFrom");
            return null;
        }
        if (vehicleTypes.IsExactlyOne()) return vehicleTypes.Single().RecId;
        
        var modelSpecification = SelectModelSpecificationFrom(vehicleTypes);
        if (modelSpecification.None()) {
            logger.LogInformation("PickRecId :: canceled in step SelectModelSpecificationFrom");
            return null;
        }
        if (modelSpecification.IsExactlyOne()) return modelSpecification.Single().RecId;

        // Reaching this point means several records share one body style and extra model pair, so
        // the last dialog chooses among those individual records.
        var rooftopType = SelectRooftopTypeFrom(modelSpecification);
        if (rooftopType == null) {
            logger.LogInformation("PickRecId :: canceled in step SelectRooftopTypeFrom");
            return null;
        }

        return rooftopType.RecId;
    }

    /// <summary>
    /// With several regions, the dialog lists the distinct region values. Records are kept when
    /// their localized region name equals the chosen value. A null AvailableRecIds gives an empty
    /// sequence, which PickRecId treats as a cancel.
    /// </summary>
    private IEnumerable<RecIdForRegion> SelectRegion()
    {
        if (selectedPreviewUpdateModelInfo.IsAvailableInMultipleRegions()) {
            logger.LogInformation("SelectRegion :: Selected update-model is available in multiple regions");
            logger.LogInformation("SelectRegion :: Show list of the regions");
            var selectedPreviewRegion = notificationDialogService.ShowDialogSelectList(
                selectedPreviewUpdateModelInfo.GetAvailableRegions().Distinct(),
                 global::CRS.Fennozo.Resources.Windows.Resource.VEHICLE_PREVIEW_MULTIPLE_REGIONS +
                                                                      Environment.NewLine +
                                                                      global::CRS.Fennozo.Resources.Windows.Resource.
                                                                          SHOW_PREVIEW_FROM_REGION,
                 null, true);
            return selectedPreviewUpdateModelInfo.AvailableRecIds?
                .Where(record => selectedPreviewRegion == DatabaseRegion.localisedDBRegion(record.Region) &&  record.RecId != null)
                ?? [];
        }
        
        logger.LogInformation("SelectRegion :: Selected update-model is available in one region");
        return selectedPreviewUpdateModelInfo.AvailableRecIds?.Where(record => record.RecId != null)
               ?? [];
    }
    
    private IEnumerable<RecIdForRegion> SelectVehicleTypeFrom(IEnumerable<RecIdForRegion> records)
    {
        // If all records share one vehicle type key, they pass through unchanged and no dialog is
        // shown.
        if (ContainsExactlyOneVehicleType(records)) return records;
        
        // The dialog receives every record rather than one per type. The chosen record only
        // supplies the vehicle type key used to filter.
        var selectedVehicleType =
            notificationDialogService.ShowDialogSelectList(records,
                global::CRS.Fennozo.Resources.Windows.Resource.SHOW_PREVIEW_FROM_REGION,
                VehicleTypeDescription, denyBtn: true);
        if (selectedVehicleType is not null) {
            return records.Where(x => x.VehicleTypeInfo.Key == selectedVehicleType.VehicleTypeInfo.Key);
        }
        return [];
    }
    
    private IEnumerable<RecIdForRegion> SelectModelSpecificationFrom(IEnumerable<RecIdForRegion> records)
    {
        // The grouping is a lazy query, so it is evaluated again each time it is used below. The
        // key pairs body style key with extra model key.
        var recordsGroupedByModelSpecification = records.GroupBy(x => new {bodyId = x.BodystyleInfo.Key, modelId = x.ExtraModelInfo.Key});
        
        if (ContainsExactlyOneModelSpecification(records)) {
            return recordsGroupedByModelSpecification.Single();
        }
        
        // One representative record per group is offered, so each model specification is listed
        // once. The chosen record's two keys then find its group, and Single matches exactly one
        // group because group keys are distinct.
        var firstRecordsPerModelSpecification = recordsGroupedByModelSpecification.Select(Enumerable.First);
        var selectedModelSpecification = notificationDialogService.ShowDialogSelectList(firstRecordsPerModelSpecification,
            global::CRS.Fennozo.Resources.Windows.Resource.TABLE_SECTION_MODEL_SPECIFIC_OPTION,
            ModelSpecificationDescription, denyBtn: true);
        if (selectedModelSpecification != null) {
            var matchingRecords = recordsGroupedByModelSpecification.Single(x => x.Key.bodyId == selectedModelSpecification.BodystyleInfo.Key 
                                                                                 && x.Key.modelId == selectedModelSpecification.ExtraModelInfo.Key);
            return matchingRecords;
        }
        return [];
    }
    
    private RecIdForRegion? SelectRooftopTypeFrom(IEnumerable<RecIdForRegion> records)
    {
        return notificationDialogService.ShowDialogSelectList(records,
            global::CRS.Fennozo.Resources.Windows.Resource.SHOW_PREVIEW_FROM_REGION,
            RooftopTypeDescription, denyBtn: true);
    }
    
    /// <summary>
    /// DistinctBy keeps one record per vehicle type key. An empty input gives false.
    /// </summary>
    private bool ContainsExactlyOneVehicleType(IEnumerable<RecIdForRegion> records)
    {
        return records
            .DistinctBy(x => x.VehicleTypeInfo.Key)
            .IsExactlyOne();
    }
    
    /// <summary>
    /// Counts distinct body style and extra model pairs, the same pairs that
    /// SelectModelSpecificationFrom groups by.
    /// </summary>
    private bool ContainsExactlyOneModelSpecification(IEnumerable<RecIdForRegion> records)
    {
        return records
            .DistinctBy(x => new { bodyId = x.BodystyleInfo.Key, modelId = x.ExtraModelInfo.Key })
            .IsExactlyOne();
    }

    /// <summary>
    /// An empty or null vehicle type value shows the EMPTY_ROOF_INFO_TYPE resource text instead.
    /// </summary>
    private static string VehicleTypeDescription(RecIdForRegion record)
    {
        if (!string.IsNullOrEmpty(record.VehicleTypeInfo.Value)) {
            return record.VehicleTypeInfo.Value;
        }
        return global::CRS.Fennozo.Resources.Windows.Resource.EMPTY_ROOF_INFO_TYPE;
    }

    private static string RooftopTypeDescription(RecIdForRegion rec)
    {
        if (!string.IsNullOrEmpty(rec.RooftopTypeInfo.Value)) {
            return rec.RooftopTypeInfo.Value;
        }
        return global::CRS.Fennozo.Resources.Windows.Resource.EMPTY_ROOF_INFO_TYPE;
    }
    
    /// <summary>
    /// Joins the non-blank values with a space, extra model first. For example, "Long" and "Van"
    /// give "Long Van"; if both are blank, DefaultIfEmpty makes the text "?".
    /// </summary>
    private static string ModelSpecificationDescription(RecIdForRegion record)
    {
        return new[] { record.ExtraModelInfo.Value, record.BodystyleInfo.Value }
            .WhereNot(string.IsNullOrWhiteSpace)
            .DefaultIfEmpty("?")
            .StringJoin(" ");
    }
}
