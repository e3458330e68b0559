/*
 * Flat holder that pairs identifiers with display text for a vehicle's type, body style, extra
 * model info and rooftop in a database region. It has no logic, so every value is whatever the
 * caller assigns.
 */
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRSGlobals.Models;

/// <summary>
/// Represents a vehicle information used in Update Management (SW/HU) module.
/// </summary>
public class UpdateManagementVehicle
{
    public uint RecId { get; set; }
    public DBRegion Region { get; set; }

    public string VehicleTypeId { get; set; }
    public string VehicleTypeInfo { get; set; }

    public string BodystyleInfoId { get; set; }
    public string BodystyleInfo { get; set; }

    public string ExtraModelInfoId { get; set; }
    public string ExtraModelInfo { get; set; }

    public uint? RooftopTypeId { get; set; }
    public string RooftopType { get; set; }
}
