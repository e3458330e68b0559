using com.fennozo.CRS.Windows.Services.Reachability.Models;

namespace com.fennozo.CRS.Windows.Services.Reachability;

/// <summary>
/// Keeps the reachability of the Fennozo web services and tells when it was checked again.
/// </summary>
public interface IFennozoWebServicesAvailabilityBusinessService
{
    /// <summary>
    /// Gets the services of the last reachability check (none before the first).
    /// </summary>
    IEnumerable<FennozoServiceModel> LastFetchedServices { get; }

    /// <summary>
    /// Raised after each reachability check.
    /// </summary>
    event FennozoWebServicesAvailabilityChangedEventHandler ServicesChanged;

    /// <summary>
    /// Checks the reachability of every known service again and raises <see cref="ServicesChanged"/>.
    /// </summary>
    Task RefreshConnectionStatus();
}
