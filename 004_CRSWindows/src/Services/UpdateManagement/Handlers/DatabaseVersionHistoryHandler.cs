/*
 * Base class for the handlers in the database version history chain. It holds the logger, file
 * system, device helper and local data access services that subclasses use, along with a Successor
 * link and a VersionHistories collection. Callers link the handlers with SetSuccessor and then
 * start the chain with HandleAsync, as ProcessDatabaseVersionHistoryListBusinessService does.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
    public abstract class DatabaseVersionHistoryHandler : IDatabaseVersionHistoryHandler
    {
        /// <summary>
        /// Each dependency is checked for null here, so a handler cannot exist without its
        /// services.
        /// </summary>
        public DatabaseVersionHistoryHandler(
            ILogger<DatabaseVersionHistoryHandler> logger,
            IDeviceHelperFunctions deviceHelperFunctions,
            IFileSystemService fileSystemService,
            ILocalDataAccessService dataAccessService)
        {
            this.ALogger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.FileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
            DeviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            DataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
        }

        public ILogger ALogger { get; set; }
        public IFileSystemService FileSystemService { get; set; }
        /// <summary>
        /// Next handler in the chain; it stays null until SetSuccessor assigns it.
        /// </summary>
        public IDatabaseVersionHistoryHandler Successor { get; set; }

        public IDeviceHelperFunctions DeviceHelperFunctions { get; private set; }
        public ILocalDataAccessService DataAccessService { get; }
        public IEnumerable<VersionHistory> VersionHistories { get; set; }

        /// <summary>
        /// Virtual, so a subclass can do more than store the link.
        /// </summary>
        public virtual void SetSuccessor(IDatabaseVersionHistoryHandler databaseVersionHistoryHandler)
        {
            Successor = databaseVersionHistoryHandler;
        }
        public abstract Task<IDatabaseVersionHistoryResult> HandleAsync();
    }
}
