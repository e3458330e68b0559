/*
 * Whether a reported vehicle lookup found a vehicle, did not, or failed.
 */
namespace com.fennozo.CRS.Windows.Telemetry
{
    public enum VehicleLookupOutcome
    {
        Found,
        NotFound,
        Error
    }
}
