namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
    /// <summary>
    /// Adds no members; gives the detail-info step its own type.
    /// </summary>
    public interface IDetailInfoUpdateListContentHandler : com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers.IUpdateListHandler
    {
    }
}
