/*
 * Ways a vehicle lookup can be started, from plate or VIN to favourites.
 */
namespace com.fennozo.CRS.Windows.Telemetry
{
    public enum VehicleLookupMethod
    {
        LicencePlate,
        Vin,
        QrCode,
        Ocr,
        Barcode,
        CrsId,
        OemId,
        MakeModel,
        Favourite
    }
}
