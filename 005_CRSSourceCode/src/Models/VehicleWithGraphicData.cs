/*
 * Adds fuel type and graphic file strings to the vehicle record, each defaulting to empty; record
 * equality also compares these fields, and the record is sealed.
 */
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRSData.Local.Models;

public sealed record VehicleWithGraphicData:Vehicle
{

    public string FuelTypeType { get; init; } = string.Empty;

    public string VehicleGraphicFileNumber { get; init; } = string.Empty;

    public string VehicleGraphicComponents { get; init; } = string.Empty;

    public string VehicleGraphicUpdVersion { get; init; } = string.Empty;

    public string VehicleGraphicUpdPackage { get; init; } = string.Empty;

    public string VehicleGraphicGraphicRelease { get; init; } = string.Empty;
}
