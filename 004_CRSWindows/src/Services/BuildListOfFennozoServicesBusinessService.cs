/*
 * Produces the list of remote services to check, each pairing a display name with a base address
 * read from the shared CRSAppConfiguration singleton. Execute reads the singleton on every call
 * and builds a new list, so the hosts match whatever configuration holds at that moment. Nothing
 * is stored between calls, and the injected logger is only handed to the base class.
 */
namespace com.fennozo.CRS.Windows.Services {
    #region using Directives

    using System.Collections.Generic;
    using global::CRS.Fennozo.Resources.Windows;
    using CRSAppConfiguration;
    using com.fennozo.CRS.Windows.AppSettingsOptions;
    using com.fennozo.CRS.Windows.HelperFunctions;
    using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
    using com.fennozo.CRS.Windows.Services.Reachability;
    using com.fennozo.CRS.Windows.Services.Reachability.Models;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Options;

    #endregion

    public class BuildListOfFennozoServicesBusinessService : BusinessService, IBuildListOfFennozoServicesBusinessService {
        #region Constructors
        public BuildListOfFennozoServicesBusinessService(ILogger<BuildListOfFennozoServicesBusinessService> logger)
            : base(logger) {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns exactly four entries in a fixed order. Each caller gets its own list and may
        /// change it without affecting later calls.
        /// </summary>
        public IList<FennozoServiceModel> Execute() {
            return new List<FennozoServiceModel> {
                new FennozoServiceModel() {
                    // Names are literal strings rather than resource lookups. Only the Host values
                    // depend on configuration.
                    Name = "VRS service",
                    Host = CRSAppConfiguration.AppConfiguration.Instance.VrsServiceBaseAddress
                },
                new FennozoServiceModel() {
                    Name = "Subscription service",
                    Host = CRSAppConfiguration.AppConfiguration.Instance.SubscriptionServiceBaseAddress
                },
                new FennozoServiceModel() {
                    Name = "Update + KB service",
                    Host = CRSAppConfiguration.AppConfiguration.Instance.UpdateServiceBaseAddress
                },
                new FennozoServiceModel() {
                    Name = "API service",
                    Host = CRSAppConfiguration.AppConfiguration.Instance.ApiBaseAddress
                }
            };
        }
        #endregion
    }
}
