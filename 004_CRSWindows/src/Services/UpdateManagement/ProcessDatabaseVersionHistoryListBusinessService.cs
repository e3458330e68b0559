/*
 * Runs the database version history chain: it links the get-history handler to the
 * get-history-update-list handler, starts the chain at the first handler, and returns whatever
 * result the chain produces. Both handlers are injected and checked for null when the service is
 * built.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement
{
    public class ProcessDatabaseVersionHistoryListBusinessService : BusinessService, IProcessDatabaseVersionHistoryListBusinessService
    {
        private readonly IGetDatabaseVersionHistoryHandler _getDatabaseVersionHistoryHandler;
        private readonly IGetDatabaseVersionHistoryUpdateListHandler _getDatabaseVersionHistoryUpdateListHandler;

        public ProcessDatabaseVersionHistoryListBusinessService(
            ILogger<ProcessDatabaseVersionHistoryListBusinessService> logger,
            IGetDatabaseVersionHistoryHandler getDatabaseVersionHistoryHandler,
            IGetDatabaseVersionHistoryUpdateListHandler getDatabaseVersionHistoryUpdateListHandler) : base(logger)
        {
            this._getDatabaseVersionHistoryHandler = getDatabaseVersionHistoryHandler ?? throw new ArgumentNullException(nameof(getDatabaseVersionHistoryHandler));
            this._getDatabaseVersionHistoryUpdateListHandler = getDatabaseVersionHistoryUpdateListHandler ?? throw new ArgumentNullException(nameof(getDatabaseVersionHistoryUpdateListHandler));
        }

        public async Task<IDatabaseVersionHistoryResult> ExecuteAsync()
        {
            ALogger.LogTrace($"Executing {nameof(ProcessDatabaseVersionHistoryListBusinessService)}::{nameof(ExecuteAsync)}");
            ALogger.LogInformation($"Process database version history-list");

            // The link is set on every call, before HandleAsync, so the successor is in place when
            // the first handler passes work on. Later calls only reassign the same link.
            this._getDatabaseVersionHistoryHandler.SetSuccessor(this._getDatabaseVersionHistoryUpdateListHandler);
            return await this._getDatabaseVersionHistoryHandler.HandleAsync();
        }
    }
}
