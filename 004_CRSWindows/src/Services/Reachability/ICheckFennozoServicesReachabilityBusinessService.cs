using com.fennozo.CRS.Windows.Services.Reachability.Models;

namespace com.fennozo.CRS.Windows.Services.Reachability;

/// <summary>
/// Checks whether each known Fennozo web service can be reached.
/// </summary>
public interface ICheckFennozoServicesReachabilityBusinessService
{
    /// <summary>
    /// Checks every known Fennozo service.
    /// </summary>
    /// <returns>The known services, each with its reachability set.</returns>
    Task<IList<FennozoServiceModel>> ExecuteAsync();
}
