namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
    /// <summary>
    /// Adds no members; gives this history step its own type.
    /// </summary>
    public interface IGetDatabaseVersionHistoryUpdateListHandler : com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers.IDatabaseVersionHistoryHandler
    {
    }
}
