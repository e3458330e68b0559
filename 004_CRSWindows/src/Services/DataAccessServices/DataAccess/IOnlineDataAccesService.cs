namespace com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess
{
    /// <summary>
    /// <see cref="IDataAccessService"/> over the online vehicle data access service.
    /// </summary>
    public interface IOnlineDataAccesService : IDataAccessService
    {
    }
}
