/*
 * Read-only result: database version strings plus a flag saying whether such a list exists.
 */
namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Models
{
    public interface IDatabaseVersionHistoryResult
    {
        System.Collections.Generic.IEnumerable<string> DatabaseVersions { get; }
        bool HasListOfDatabaseVersions { get; }
    }
}
