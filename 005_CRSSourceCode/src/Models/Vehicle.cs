/*
 * Immutable description of one vehicle: display names, a start and end month/year range, fuel type
 * text, region, vehicle type and an integer id, set only through object initializers or
 * with-expressions.
 */
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRSData.Local.Models;

public record Vehicle
{
    #region Properties

    public string MakeName { get; init; } = string.Empty;

    public string ModelName { get; init; } = string.Empty;

    /// <summary>
    /// Unlike the other names, this has no default, so it stays null unless set.
    /// </summary>
    public string ModelInfoName { get; init; }

    public string ExtraModelInfoName { get; init; } = string.Empty;

    public string BodyStyleName { get; init; } = string.Empty;

    public string BodyStyleInfoName { get; init; } = string.Empty;

    public string RooftopTypeName { get; init; } = string.Empty;

    public uint MonthStart { get; init; }

    public uint YearStart { get; init; }

    /// <summary>
    /// Only the end month is nullable, so an end year can exist without a month.
    /// </summary>
    public uint? MonthEnd { get; init; }

    public uint YearEnd { get; init; }

    public string FuelType { get; init; } = string.Empty;

    public  DBRegion Region { get; init; }

    public VehicleType VehicleType { get; init; }

    public int CrsId { get; init; }

    #endregion Properties
}
