/*
 * Holds the inputs for a license plate lookup: a numeric country, the plate text and several
 * country-specific enum settings. Every property is settable.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class LicensePlateRequestInfo : ILicensePlateVehicleRequestInfo
    {
        public int Country { get; set; }
        public CheColorCode LPColorChe { get; set; }
        public string? RegistrationNumber { get; set; }
        public LPStateUSA StateUSA { get; set; }
        public LpVehicleTypeCodeFinland vehicleTypeCodeFinland { get; set; }
        public LpAustralianState StateAustralia { get; set; }
    }
}
