/*
 * Builds the fixed list of data-update modes, pairing each DataUpdateMode value with its display
 * name so callers can show every choice. Execute keeps no state and returns a new list on each
 * call.
 */
namespace com.fennozo.CRS.Windows.Services
{
    #region using Directives

    using System.Collections.Generic;
    using global::CRS.Fennozo.Resources.Windows;
    using Microsoft.Extensions.Logging;
    using com.fennozo.CRS.Windows.Models;

    #endregion

    public class BuildListOfDataUpdateModeBusinessService : BusinessService, IBuildListOfDataUpdateModeBusinessService
    {
        #region Constructors

        public BuildListOfDataUpdateModeBusinessService(ILogger<BuildListOfDataUpdateModeBusinessService> logger)
            : base(logger)
        {
        }

        #endregion

        #region Public Methods

        public IEnumerable<DataUpdateModel> Execute()
        {
            // The order is always Manually, Scheduled, Startup. The names are read from Resource
            // each time Execute runs and are not cached here.
            return new List<DataUpdateModel>
            {
                new DataUpdateModel { DataUpdateMode = DataUpdateMode.Manually, DataUpdateName = Resource.MANUALLY },
                new DataUpdateModel { DataUpdateMode = DataUpdateMode.Scheduled, DataUpdateName = Resource.SCHEDULED },
                new DataUpdateModel { DataUpdateMode = DataUpdateMode.Startup, DataUpdateName = Resource.STARTUP }
            };
        }

        #endregion
    }
}
