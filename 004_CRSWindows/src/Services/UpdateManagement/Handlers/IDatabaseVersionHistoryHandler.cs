namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
    /// <summary>
    /// Link in a chain over database version history; VersionHistories carries the list from one
    /// handler to its successor.
    /// </summary>
    public interface IDatabaseVersionHistoryHandler
    {
        System.Collections.Generic.IEnumerable<com.fennozo.CRSGlobals.Models.VersionHistory> VersionHistories { get; set; }
        System.Threading.Tasks.Task<com.fennozo.CRS.Windows.Services.UpdateManagement.Models.IDatabaseVersionHistoryResult> HandleAsync();
        void SetSuccessor(com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers.IDatabaseVersionHistoryHandler databaseVersionHistoryHandler);
    }
}
