/*
 * Result categories reported to telemetry when an activation attempt finishes.
 */
namespace com.fennozo.CRS.Windows.Telemetry
{
    public enum ActivationOutcome
    {
        Success,
        InvalidCode,
        NoSeat,
        Expired,
        UnsupportedVersion,
        LicenceMismatch,
        NetworkError,
        Error
    }
}
