using System.Net.Http;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.Reachability;

/// <inheritdoc cref="ICheckFennozoServiceReachabilityBusinessService"/>
public class CheckFennozoServiceReachabilityBusinessService : BusinessService, ICheckFennozoServiceReachabilityBusinessService
{
    #region Error ranges
    /// <summary>
    /// Contains the list of errors and their corresponding unique error code.
    /// </summary>
    private enum Errors
    {
        /// <summary>
        /// Error codes for the ExecuteAsync of FennozoServiceModel.
        /// </summary>
        EXECUTEASYNC_FENNOZOSERVICEMODEL_ARGUMENT_NULL                = 44101,
        /// <summary>
        /// Shares the value 44101 with the member above, so a null model and an
        /// ArgumentNullException raised during the check report the same code.
        /// </summary>
        EXECUTEASYNC_FENNOZOSERVICEMODEL_ARGUMENT_NULL_EXCEPTION      = 44101,

        /// <summary>
        /// Error codes for the ExecuteAsync of a serivce name.
        /// </summary>
        EXECUTEASYNC_SERVICEMODEL_MISSING_HOST                         = 44102,
        EXECUTEASYNC_SERVICEMODEL_ARGUMENT_NULL_EXCEPTION              = 44103,
        EXECUTEASYNC_SERVICEMODEL_INVALIDOPERATION_EXCEPTION           = 44104
    }
    #endregion Error ranges

    #region Private fields

    /// <summary>
    /// Used to log information.
    /// </summary>
    private readonly ILogger<CheckFennozoServiceReachabilityBusinessService> _logger;

    /// <summary>
    /// Used to list known Fennozo services.
    /// </summary>
    private readonly IBuildListOfFennozoServicesBusinessService _buildListOfFennozoServicesBusinessService;

    /// <summary>
    /// Used to create a <see cref="HttpClient"/> to call external services.
    /// </summary>
    private readonly IHttpClientFactory _httpClientFactory;
    #endregion Private fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CheckFennozoServiceReachabilityBusinessService"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="httpClientFactory">The client factory used to create a <see cref="HttpClient"/>.</param>
    /// <param name="buildListOfFennozoServiesBusinessService">Used to list known Fennozo services.</param>
    public CheckFennozoServiceReachabilityBusinessService(ILogger<CheckFennozoServiceReachabilityBusinessService> logger, IHttpClientFactory httpClientFactory, IBuildListOfFennozoServicesBusinessService buildListOfFennozoServiesBusinessService) 
        : base(logger)
    {
        this._httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(paramName: nameof(httpClientFactory));
        this._logger = logger ?? throw new ArgumentNullException(paramName: nameof(logger));
        this._buildListOfFennozoServicesBusinessService = buildListOfFennozoServiesBusinessService ?? throw new ArgumentNullException(paramName: nameof(buildListOfFennozoServiesBusinessService));
    }
    #endregion Constructors

    #region Members

    /// <inheritdoc cref="ICheckFennozoServiceReachabilityBusinessService"/>
    public async Task<Models.FennozoServiceModel> ExecuteAsync(Models.FennozoServiceModel fennozoServiceModel)
    {
        // Validation
        if (fennozoServiceModel == null)
            throw CRSException.Create((int)Errors.EXECUTEASYNC_FENNOZOSERVICEMODEL_ARGUMENT_NULL
                , new ArgumentNullException(paramName: nameof(fennozoServiceModel)));

        // Only ArgumentNullException is wrapped here. Any other exception from the reachability
        // check reaches the caller unwrapped.
        try
        {
            var result = await Network.IsRemoteReachable(fennozoServiceModel.Host, _httpClientFactory);

            _logger.LogInformation($"Host: {fennozoServiceModel.Host} IsRemoteReachable result: {result}");

            // The given model is changed in place and the same instance is returned, so a caller
            // holding it sees the new reachability.
            fennozoServiceModel.IsReachable = result;
        }
        catch (ArgumentNullException ane)
        {
            throw CRSException.Create((int)Errors.EXECUTEASYNC_FENNOZOSERVICEMODEL_ARGUMENT_NULL_EXCEPTION, ane);
        }

        return fennozoServiceModel;
    }

    /// <inheritdoc cref="ICheckFennozoServiceReachabilityBusinessService"/>
    public async Task<bool> ExecuteAsync(string serviceName)
    {
        // Trace log info.
        this.ALogger.LogInformation("ExecuteAsync :: Received ExecuteAsync call on CheckFennozoServiceReachabilityBusinessService");

        // Validation
        if (string.IsNullOrWhiteSpace(serviceName))
            throw CRSException.Create((int)Errors.EXECUTEASYNC_SERVICEMODEL_MISSING_HOST
                , new ArgumentNullException(paramName: nameof(serviceName)));

        // Initialize
        bool result = false;

        try
        {
            // Get all services and find a match for the incoming service name.
            this._logger.LogInformation($"ExecuteAsync :: Start IBuildListOfFennozoServicesBusinessService");
            var fennozoItems = this._buildListOfFennozoServicesBusinessService.Execute();

            // Names are compared ordinally and case-sensitively. With no match the result stays
            // false and nothing is thrown. Two services with the same name make SingleOrDefault
            // throw InvalidOperationException, which is reported as 44104.
            var fennozoService = fennozoItems.SingleOrDefault(m => m.Name == serviceName);

            // Determine if the host is reachable.
            if(fennozoService != null)
                result = await Network.IsRemoteReachable(fennozoService.Host, _httpClientFactory);

            // For an unknown name the host is logged as empty text.
            this._logger.LogInformation($"ExecuteAsync :: Host {fennozoService?.Host} is reachable: {result}");

            // The caller only receives the boolean. The flag is set on the item of the list
            // returned by Execute.
            if (fennozoService != null)
                fennozoService.IsReachable = result;
        }
        catch (ArgumentNullException ane)
        {
            // This covers an ArgumentNullException from the list builder as well as one from the
            // check.
            throw CRSException.Create((int)Errors.EXECUTEASYNC_SERVICEMODEL_ARGUMENT_NULL_EXCEPTION, ane);
        }
        catch (InvalidOperationException ioe)
        {
            throw CRSException.Create((int)Errors.EXECUTEASYNC_SERVICEMODEL_INVALIDOPERATION_EXCEPTION, ioe);
        }

        return result;
    }
    #endregion Members
}
