/*
 * Tri-state availability, so UNKNOWN, the zero default, stays distinct from UNAVAILABLE.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum InternetAvailability
    {
        UNKNOWN,
        AVAILABLE,
        UNAVAILABLE
    }
}
