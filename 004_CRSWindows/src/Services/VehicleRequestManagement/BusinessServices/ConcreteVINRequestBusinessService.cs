/*
 * Runs a VIN vehicle lookup. The request info is checked for null and turned into a platform
 * VehicleRequestInfo by the create helper, which must finish before the request helper sends it
 * and returns the VehicleInfoReply. Both helpers are built in the constructor and share the
 * operation service; the request helper also gets the VIN reply service and the preference
 * service.
 */
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using System;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.CRS.Windows.Models.Exceptions;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices
{
    public class ConcreteVINRequestBusinessService : AbstractVINRequestBusinessService, IConcreteVINRequestBusinessService
    {
        #region Declarations

        AbstractRequestVehicleInfo _requestVehicleInfo;
        AbstractCreateVehicleRequestInfo _createVehicleRequestInfo;
        #endregion

        #region Constructors

        /// <summary>
        /// Both helpers are created here around the same operation service instance that the base
        /// class receives.
        /// </summary>
        public ConcreteVINRequestBusinessService(IVehicleRequestOperationBusinessService vehicleRequestOperationBusinessService, IConcreteVINReplyBusinessService vehicleReplyBusinessService, ICRSPreferenceService preferenceService) : base(vehicleRequestOperationBusinessService)
        {
            _requestVehicleInfo = new ConcreteVINRequestVehicleInfo(vehicleRequestOperationBusinessService, vehicleReplyBusinessService, preferenceService);
            _createVehicleRequestInfo = new ConcreteVINCreateVehicleRequestInfo(vehicleRequestOperationBusinessService);
        }
        #endregion

        #region Public methods

        public async override Task<VehicleInfoReply> ExecuteAsync(IRequestInfo requestInfo)
        {
            // A null request fails with error 48701 before any request is built.
            if (requestInfo == null) throw CRSException.Create(48701, new ArgumentNullException(nameof(requestInfo)));

            // The built request is the send step's only input, so it is awaited first; the reply
            // is passed back as returned.
            var platformRequest = await PrepareVehicleRequestAsync(requestInfo);
            return await _requestVehicleInfo.RequestVehicleInfoAsync(platformRequest);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Delegates to the create helper and returns its result.
        /// </summary>
        private async Task<BriviDex.Models.VehicleRequestInfo> PrepareVehicleRequestAsync(IRequestInfo requestInfo)
        {
            return await _createVehicleRequestInfo.CreateVehicleRequestInfoAsync(requestInfo);
        }
        #endregion
    }
}
