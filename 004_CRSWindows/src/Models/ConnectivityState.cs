/*
 * Two connectivity states, with Online as the default zero value.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum ConnectivityState
    {
        Online,
        Offline
    }
}
