namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
    /// <summary>
    /// Adds no members; gives the sort step its own type.
    /// </summary>
    public interface ISortUpdateListContentHandler : com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers.IUpdateListHandler
    {
    }
}
