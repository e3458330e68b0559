/*
 * Declares when a data update runs and which kind of update it is.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum DataUpdateMode
    {
        Manually,

        Scheduled,

        Startup
    }

    public enum DataUpdateType
    {
        NoUpdate,
        FullRelease,
        Update
    }

}
