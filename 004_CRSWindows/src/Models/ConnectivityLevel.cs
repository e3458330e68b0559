/*
 * Bandwidth levels ordered so that a larger value means more bandwidth, with NONE at zero.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum ConnectivityLevel
    {
        NONE = 0,
        LOW_BANDWITH = 1,
        HIGH_BANDWIDTH = 2
    }
}
