namespace com.fennozo.CRS.Windows.Services.DataManagement.Handlers
{
    public interface ICheckConnectionHandler
    {
        Task<bool> HandleAsync();
    }
}
