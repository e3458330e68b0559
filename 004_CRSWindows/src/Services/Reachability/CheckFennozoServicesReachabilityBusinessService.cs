using com.fennozo.CRS.Windows.Services.Reachability.Models;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.Reachability;

/// <inheritdoc cref="ICheckFennozoServicesReachabilityBusinessService"/>
public class CheckFennozoServicesReachabilityBusinessService : BusinessService, ICheckFennozoServicesReachabilityBusinessService
{
    #region Private fields

    /// <summary>
    /// Used to list known Fennozo services.
    /// </summary>
    private readonly IBuildListOfFennozoServicesBusinessService _buildListOfFennozoServicesBusinessService;

    /// <summary>
    /// Used to check a single Fennozo service.
    /// </summary>
    private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
    #endregion Private fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CheckFennozoServicesReachabilityBusinessService"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="buildListOfFennozoServicesBusinessService">Used to list known Fennozo services.</param>
    /// <param name="checkFennozoServiceReachabilityBusinessService">Used to check a single Fennozo service.</param>
    public CheckFennozoServicesReachabilityBusinessService(ILogger<CheckFennozoServicesReachabilityBusinessService> logger, IBuildListOfFennozoServicesBusinessService buildListOfFennozoServicesBusinessService, ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService)
        : base(logger)
    {
        this._buildListOfFennozoServicesBusinessService = buildListOfFennozoServicesBusinessService ?? throw new ArgumentNullException(paramName: nameof(buildListOfFennozoServicesBusinessService));
        this._checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(paramName: nameof(checkFennozoServiceReachabilityBusinessService));
    }
    #endregion Constructors

    #region Members

    /// <inheritdoc cref="ICheckFennozoServicesReachabilityBusinessService.ExecuteAsync"/>
    public async Task<IList<FennozoServiceModel>> ExecuteAsync()
    {
        // The list is built once per call. The method group below resolves to the single-service
        // overload because the elements are FennozoServiceModel.
        var fennozoServices = this._buildListOfFennozoServicesBusinessService.Execute();

        // Task.WhenAll runs every check at once and returns the results in list order. An empty
        // list yields an empty array. If any check throws, the awaited task rethrows, and no
        // results are returned, even for checks that succeeded.
        return await Task.WhenAll(fennozoServices.Select(this._checkFennozoServiceReachabilityBusinessService.ExecuteAsync));
    }
    #endregion Members
}
