/*
 * Shared empty result for the version history chain: it always reports no versions and offers an
 * empty list, so callers need no null checks. The single instance is created on first access of
 * Instance and reused after that.
 */
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Models
{
    public class NullDatabaseVersionHistoryResult : IDatabaseVersionHistoryResult
    {
        private static NullDatabaseVersionHistoryResult _instance;

        private NullDatabaseVersionHistoryResult()
        {
        }

        public static NullDatabaseVersionHistoryResult Instance
        {
            get
            {
                if (_instance is null)
                {
                    _instance = new NullDatabaseVersionHistoryResult();
                }

                return _instance;
            }
        }

        public bool HasListOfDatabaseVersions => false;

        public IEnumerable<string> DatabaseVersions { get; } = new List<string>();
    }
}
