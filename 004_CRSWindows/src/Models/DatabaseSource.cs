/*
 * Says whether the database is read locally or online, with Local at zero.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum DatabaseSource
    {
        Local,
        Online
    }
}
