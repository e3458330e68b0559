/*
 * Database versions found by the history chain; HasListOfDatabaseVersions is true only if
 * DatabaseVersions is non-null and not empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Models
{
    public class DatabaseVersionHistoryResult : IDatabaseVersionHistoryResult
    {
        public DatabaseVersionHistoryResult()
        {
        }

        public IEnumerable<string> DatabaseVersions { get; set; }

        public bool HasListOfDatabaseVersions
        {
            get { return DatabaseVersions is not null && DatabaseVersions.Any(); }
        }
    }
}
