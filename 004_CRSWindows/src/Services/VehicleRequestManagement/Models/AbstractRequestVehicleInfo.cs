/*
 * Base for sending a VehicleRequestInfo and returning a VehicleInfoReply through
 * IRequestVehicleInfo. The constructor takes a request-operation service and a reply service,
 * which subclasses reach through read-only properties when implementing RequestVehicleInfoAsync.
 */
using System;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.BriviDex.Models;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public abstract class AbstractRequestVehicleInfo : IRequestVehicleInfo
    {
        public abstract Task<VehicleInfoReply> RequestVehicleInfoAsync(VehicleRequestInfo vehicleRequestInfo);

        public IVehicleRequestOperationBusinessService VehicleRequestOperationBusinessService { get; }
        public IVehicleReplyBusinessService VehicleReplyBusinessService { get; }

        /// <summary>
        /// Both services are required; a null argument throws ArgumentNullException, so neither
        /// property is null after construction.
        /// </summary>
        public AbstractRequestVehicleInfo(IVehicleRequestOperationBusinessService vehicleRequestOperationBusinessService,
                                            IVehicleReplyBusinessService vehicleReplyBusinessService)
        {
            VehicleRequestOperationBusinessService = vehicleRequestOperationBusinessService ?? throw new ArgumentNullException(nameof(vehicleRequestOperationBusinessService));
            VehicleReplyBusinessService = vehicleReplyBusinessService ?? throw new ArgumentNullException(nameof(vehicleReplyBusinessService));
        }

        /// <summary>
        /// Codes start at 48301; the second member takes 48302.
        /// </summary>
        protected enum Errors
        {
            LPRVI_VEHICLEREQUESTINFO_NULL = 48301,
            VINVI_VEHICLEREQUESTINFO_NULL
        }
    }
}
