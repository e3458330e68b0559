namespace com.fennozo.CRS.Windows.Services.UpdateManagement
{
    /// <summary>
    /// Entry point that runs the database version history handling and returns its result.
    /// </summary>
    public interface IProcessDatabaseVersionHistoryListBusinessService
    {
        System.Threading.Tasks.Task<com.fennozo.CRS.Windows.Services.UpdateManagement.Models.IDatabaseVersionHistoryResult> ExecuteAsync();
    }
}
