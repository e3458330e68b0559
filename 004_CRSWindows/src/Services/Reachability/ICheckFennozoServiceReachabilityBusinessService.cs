using com.fennozo.CRS.Windows.Services.Reachability.Models;

namespace com.fennozo.CRS.Windows.Services.Reachability;

/// <summary>
/// Checks whether a Fennozo web service can be reached.
/// </summary>
public interface ICheckFennozoServiceReachabilityBusinessService
{
    /// <summary>
    /// Checks whether the host of the given service can be reached and sets its <see cref="FennozoServiceModel.IsReachable"/>.
    /// </summary>
    /// <param name="fennozoServiceModel">The service to check.</param>
    /// <returns>The same service, with its reachability set.</returns>
    Task<FennozoServiceModel> ExecuteAsync(FennozoServiceModel fennozoServiceModel);

    /// <summary>
    /// Checks whether the known Fennozo service with the given name can be reached.
    /// </summary>
    /// <param name="serviceName">The name of the service (e.g. "Subscription service").</param>
    /// <returns><c>true</c> if the service is known and reachable.</returns>
    Task<bool> ExecuteAsync(string serviceName);
}
