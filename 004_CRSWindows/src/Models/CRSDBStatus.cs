/*
 * Database states numbered from 1, so the default value 0 matches no member.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum CRSDBStatus
    {
        DB_DATA_MISSING = 1,
        DB_OLD = 2,
        DB_UPTODATE = 3
    }
}
