using com.fennozo.CRS.Windows.Services.Reachability.Models;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.Reachability;

/// <inheritdoc cref="IFennozoWebServicesAvailabilityBusinessService"/>
public class FennozoWebServicesAvailabilityBusinessService : BusinessService, IFennozoWebServicesAvailabilityBusinessService
{
    #region Private fields

    /// <summary>
    /// Used to check every known Fennozo service.
    /// </summary>
    private readonly ICheckFennozoServicesReachabilityBusinessService _checkFennozoServicesReachabilityBusinessService;
    #endregion Private fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="FennozoWebServicesAvailabilityBusinessService"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="checkFennozoServicesReachabilityBusinessService">Used to check every known Fennozo service.</param>
    public FennozoWebServicesAvailabilityBusinessService(ILogger<FennozoWebServicesAvailabilityBusinessService> logger, ICheckFennozoServicesReachabilityBusinessService checkFennozoServicesReachabilityBusinessService)
        : base(logger)
    {
        this._checkFennozoServicesReachabilityBusinessService = checkFennozoServicesReachabilityBusinessService ?? throw new ArgumentNullException(paramName: nameof(checkFennozoServicesReachabilityBusinessService));
    }
    #endregion Constructors

    #region Properties

    /// <inheritdoc cref="IFennozoWebServicesAvailabilityBusinessService.LastFetchedServices"/>
    public IEnumerable<FennozoServiceModel> LastFetchedServices { get; private set; } = [];

    /// <inheritdoc cref="IFennozoWebServicesAvailabilityBusinessService.ServicesChanged"/>
    public event FennozoWebServicesAvailabilityChangedEventHandler ServicesChanged;
    #endregion Properties

    #region Members

    /// <summary>
    /// Tells whether a service answered its last reachability check.
    /// </summary>
    /// <param name="service">The service.</param>
    /// <returns><c>true</c> if the service is reachable.</returns>
    public static bool ServiceIsReachable(FennozoServiceModel service) => service.IsReachable;

    /// <inheritdoc cref="IFennozoWebServicesAvailabilityBusinessService.RefreshConnectionStatus"/>
    public async Task RefreshConnectionStatus()
    {
        // If the check throws, LastFetchedServices keeps the previous list and ServicesChanged is
        // not raised.
        var services = await this._checkFennozoServicesReachabilityBusinessService.ExecuteAsync();

        // Example: with 3 services of which 2 answered, this logs "2 of 3 services reachable".
        this.ALogger.LogInformation($"RefreshConnectionStatus :: {services.Count(ServiceIsReachable)} of {services.Count} services reachable");

        // This is set before the event is raised, so a handler that reads LastFetchedServices sees
        // the same list it receives in the event arguments.
        this.LastFetchedServices = services;
        // With no subscribers nothing is raised. Handlers run synchronously on the caller's
        // thread. An exception from a handler leaves this method after LastFetchedServices has
        // already been replaced.
        this.ServicesChanged?.Invoke(this, new FennozoWebServicesAvailabilityChangedEventArgs(services));
    }
    #endregion Members
}
