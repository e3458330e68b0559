namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
    /// <summary>
    /// Adds no members; gives the filter-and-sort step its own type.
    /// </summary>
    public interface IFilterSortUpdateListContentHandler : com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers.IUpdateListHandler
    {
    }
}
