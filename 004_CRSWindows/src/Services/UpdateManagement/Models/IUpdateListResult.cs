/*
 * Read-only update list result: the database version, whether updates exist, how many, and the
 * update entries.
 */
namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Models
{
    public interface IUpdateListResult
    {
        string DatabaseVersion { get; }
        bool HasUpdates { get; }
        int NrOfUpdates { get; }
        System.Collections.Generic.IEnumerable<com.fennozo.CRS.Windows.Models.Updates.UpdateModelInfo> UpdateList { get; }
    }
}
