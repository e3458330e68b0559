/*
 * Builds the vehicle update list by linking four injected handlers in a fixed order: read, sort,
 * filter-and-sort, then detail info. It starts the chain at the read handler with the requested
 * database version and returns that handler's result. All four handlers are checked for null when
 * the service is built, and the links are set again on each ExecuteAsync call.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement
{
    public class ProcessVehicleUpdateListBusinessService : BusinessService, IProcessVehicleUpdateListBusinessService
    {
        private readonly IReadUpdateListContentHandler _readUpdateListContentHandler;
        private readonly ISortUpdateListContentHandler _sortUpdateListContentHandler;
        private readonly IFilterSortUpdateListContentHandler _filterSortUpdateListContentHandler;
        private readonly IDetailInfoUpdateListContentHandler _detailInfoUpdateListContentHandler;

        public ProcessVehicleUpdateListBusinessService(
            ILogger<ProcessVehicleUpdateListBusinessService> logger,
            IReadUpdateListContentHandler readUpdateListContentHandler,
            ISortUpdateListContentHandler sortUpdateListContentHandler,
            IFilterSortUpdateListContentHandler filterSortUpdateListContentHandler,
            IDetailInfoUpdateListContentHandler detailInfoUpdateListContentHandler) : base(logger)
        {
            this._readUpdateListContentHandler = readUpdateListContentHandler ?? throw new ArgumentNullException(nameof(readUpdateListContentHandler));
            this._sortUpdateListContentHandler = sortUpdateListContentHandler ?? throw new ArgumentNullException(nameof(sortUpdateListContentHandler));
            this._filterSortUpdateListContentHandler = filterSortUpdateListContentHandler ?? throw new ArgumentNullException(nameof(filterSortUpdateListContentHandler));
            this._detailInfoUpdateListContentHandler = detailInfoUpdateListContentHandler ?? throw new ArgumentNullException(nameof(detailInfoUpdateListContentHandler));
        }

        public async Task<IUpdateListResult> ExecuteAsync(string databaseVersion)
        {
            ALogger.LogTrace($"Executing {nameof(ProcessVehicleUpdateListBusinessService)}::{nameof(ExecuteAsync)}");
            ALogger.LogInformation($"Process vehicle update-list");

            // Null or empty values are rejected here. A whitespace-only version passes this check,
            // and DetailInfoUpdateListContentHandler rejects it with its own code if the chain
            // gets that far.
            if (String.IsNullOrEmpty(databaseVersion))
            {
                throw new ArgumentNullException(nameof(databaseVersion));
            }

            // These links fix the order in which the stages run, so swapping two of them changes
            // what each handler receives. No successor is assigned here to the detail handler.
            this._readUpdateListContentHandler.SetSuccessor(this._sortUpdateListContentHandler);
            this._sortUpdateListContentHandler.SetSuccessor(this._filterSortUpdateListContentHandler);
            this._filterSortUpdateListContentHandler.SetSuccessor(this._detailInfoUpdateListContentHandler);

            // Only the first handler is called directly; each later stage runs only if its
            // predecessor passes work on through Successor.
            return await this._readUpdateListContentHandler.HandleAsync(databaseVersion);
        }
    }
}
