using com.fennozo.CRS.Windows.Services.Reachability.Models;

namespace com.fennozo.CRS.Windows.Services.Reachability;

/// <summary>
/// Carries the Fennozo services of the last reachability check.
/// </summary>
public class FennozoWebServicesAvailabilityChangedEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FennozoWebServicesAvailabilityChangedEventArgs"/> class.
    /// </summary>
    /// <param name="services">The services of the last reachability check.</param>
    public FennozoWebServicesAvailabilityChangedEventArgs(IEnumerable<FennozoServiceModel> services)
    {
        // The given sequence itself is kept, not a copy, so it is the same instance as
        // LastFetchedServices. Null is accepted as is.
        Services = services;
    }

    /// <summary>
    /// Gets the services of the last reachability check.
    /// </summary>
    public IEnumerable<FennozoServiceModel> Services { get; }
}
