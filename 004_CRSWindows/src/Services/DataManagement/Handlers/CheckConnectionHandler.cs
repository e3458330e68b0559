/*
 * Asks the reachability business service whether the service labelled "Update + KB service" can be
 * reached and returns its answer. The constructor rejects a null logger or a null service.
 */
using com.fennozo.CRS.Windows.Services.Reachability;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Handlers
{
    public class CheckConnectionHandler : ICheckConnectionHandler
    {
        private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
        public CheckConnectionHandler(ILogger<CheckConnectionHandler> logger,
                                      ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService)
        {
            this.ALogger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
        }

        public ILogger ALogger { get; set; }

        public async Task<bool> HandleAsync()
        {
            // The bool is passed through unchanged. CheckDownloadDataBusinessService makes the
            // same check with the same label before it looks for updates.
            bool result = await this._checkFennozoServiceReachabilityBusinessService.ExecuteAsync("Update + KB service");
            return result;
        }
    }
}
