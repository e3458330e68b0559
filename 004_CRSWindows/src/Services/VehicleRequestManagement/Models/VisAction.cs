/*
 * Selects the vehicle lookup kind: license plate as 1, VIN as 2.
 */
namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;

public enum VisAction
{
    LicensePlate = 1,
    Vin = 2
}
