/*
 * Holds SQLite query texts that check sqlite_master for a given table name.
 */
namespace com.fennozo.CRSData.Local
{
    internal class Constants
    {
        /// <summary>
        /// The name is formatted into {0}, inside the SQL quotes.
        /// </summary>
        public  const string    DB_CHECK_DB_TABLE = @"
            SELECT *
            FROM sqlite_master
            WHERE type = 'table'
            AND tbl_name = '{0}'";
        /// <summary>
        /// The name is bound to ?, and any schema entry type can match.
        /// </summary>
        public  const string    DB_CHECK_DB_TABLE_NAME_PRESENT = @"
            SELECT 1
            FROM sqlite_master
            WHERE tbl_name = ?
            LIMIT 1";
    }
}
