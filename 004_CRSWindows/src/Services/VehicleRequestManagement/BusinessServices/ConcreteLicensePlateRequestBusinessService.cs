/*
 * Runs a licence-plate vehicle lookup in two awaited steps. A create helper turns the caller's
 * request info into a platform VehicleRequestInfo, and a request helper sends it and produces the
 * VehicleInfoReply. Both helpers are built in the constructor around the same operation service,
 * and the request helper also receives the plate reply service and the preference service.
 */
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.CRSSubscription;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices
{
    public class ConcreteLicensePlateRequestBusinessService : AbstractLicensePlateRequestBusinessService, IConcreteLicensePlateRequestBusinessService
    {
        #region Declarations

        AbstractRequestVehicleInfo _requestVehicleInfo;
        AbstractCreateVehicleRequestInfo _createVehicleRequestInfo;
        #endregion

        #region Constructors

        /// <summary>
        /// The logger goes only to the base class; both helpers share the operation service
        /// instance passed here.
        /// </summary>
        public ConcreteLicensePlateRequestBusinessService(ILogger<IVehicleRequestBusinessService> logger, IVehicleRequestOperationBusinessService vehicleRequestOperationBusinessService, IConcreteLicensePlateReplyBusinessService vehicleReplyBusinessService, ICRSPreferenceService preferenceService) : base(logger, vehicleRequestOperationBusinessService)
        {
            _requestVehicleInfo = new ConcreteLicensePlateRequestVehicleInfo(vehicleRequestOperationBusinessService, vehicleReplyBusinessService, preferenceService);
            _createVehicleRequestInfo = new ConcreteLicensePlateCreateVehicleRequestInfo(vehicleRequestOperationBusinessService);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Sending takes the built VehicleRequestInfo as its only input, so preparation is awaited
        /// first, and the request helper's reply is returned unchanged.
        /// </summary>
        public async override Task<VehicleInfoReply> ExecuteAsync(IRequestInfo requestInfo)
        {
            var platformRequest = await PrepareVehicleRequestAsync(requestInfo);
            return await _requestVehicleInfo.RequestVehicleInfoAsync(platformRequest);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Delegates straight to the create helper and returns its result.
        /// </summary>
        private async Task<BriviDex.Models.VehicleRequestInfo> PrepareVehicleRequestAsync(IRequestInfo requestInfo)
        {
            return await _createVehicleRequestInfo.CreateVehicleRequestInfoAsync(requestInfo);
        }
        #endregion
    }
}
