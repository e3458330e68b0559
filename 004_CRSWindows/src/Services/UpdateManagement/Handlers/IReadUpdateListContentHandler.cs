namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
    /// <summary>
    /// Adds no members; gives the read-content step its own type.
    /// </summary>
    public interface IReadUpdateListContentHandler : com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers.IUpdateListHandler
    {
    }
}
