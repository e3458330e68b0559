namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
    /// <summary>
    /// Adds no members; gives the history-loading step its own type.
    /// </summary>
    public interface IGetDatabaseVersionHistoryHandler : com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers.IDatabaseVersionHistoryHandler
    {
    }
}
