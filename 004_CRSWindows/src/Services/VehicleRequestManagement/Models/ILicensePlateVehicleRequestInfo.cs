/*
 * Extends request info with country-specific plate details, each as its own enum: plate colour, US
 * state, Australian state and Finnish vehicle type code.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public interface ILicensePlateVehicleRequestInfo : IRequestInfo
    {
        CheColorCode LPColorChe { get; }
        LPStateUSA StateUSA { get; }
        LpAustralianState StateAustralia { get; }
        LpVehicleTypeCodeFinland vehicleTypeCodeFinland { get; }
    }
}
