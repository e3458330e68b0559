using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;

namespace com.fennozo.CRS.Windows.Routers;

/// <summary>
/// The <see cref="IDataAccessService"/> of the database source chosen in the preferences (local or online).
/// </summary>
public interface IDataAccessServiceRouter : IDataAccessService
{
}
