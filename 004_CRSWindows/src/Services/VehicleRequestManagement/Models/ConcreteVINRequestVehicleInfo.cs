/*
 * Performs a VIN lookup with the same flow as the plate version. It creates an empty reply,
 * initialises the operation service with the request and checks whether a lookup may run. If it
 * may, it sends the VIN request through a client from that service, converts the reply with the
 * VIN reply business service and resends once if asked. When a lookup may not run, a fixed offline
 * reply reports the stored online-services setting.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.BriviDex;
using com.fennozo.BriviDex.Models;
using com.fennozo.BriviDex.Models.VRSReply;
using System;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class ConcreteVINRequestVehicleInfo : AbstractRequestVehicleInfo
    {
        /// <summary>
        /// Used only when building the offline reply, to report whether online services are
        /// enabled.
        /// </summary>
        private readonly ICRSPreferenceService preferenceService;

        public ConcreteVINRequestVehicleInfo(IVehicleRequestOperationBusinessService vehicleRequestOperationBusinessService, IConcreteVINReplyBusinessService vehicleReplyBusinessService, ICRSPreferenceService preferenceService)
            : base(vehicleRequestOperationBusinessService, vehicleReplyBusinessService)
        {
            this.preferenceService = preferenceService;
        }

        public override async Task<VehicleInfoReply> RequestVehicleInfoAsync(VehicleRequestInfo vehicleRequestInfo)
        {
            if (vehicleRequestInfo == null)
                throw CRSException.Create(48302, new ArgumentNullException(nameof(vehicleRequestInfo)));

            VehicleInfoReply reply = new VehicleInfoReply();

            // The operation service gets the request before the permission check and before it is
            // asked for a client.
            VehicleRequestOperationBusinessService.InitialiseVehicleRequest(vehicleRequestInfo);

            if (await VehicleRequestOperationBusinessService.CanRequestForVehicleInfoAsync())
            {
                // Disposing the client at the end of the block covers both the first request and
                // an optional resend on the same client.
                using (BriviDexClient vrsClient = VehicleRequestOperationBusinessService.CreateVRSClient())
                {
                    IVINReply? vehicleReply = await vrsClient.VIN.RequestVIN(vehicleRequestInfo).ConfigureAwait(false);

                    reply = await VehicleReplyBusinessService.ExecuteAsync(vehicleReply);

                    // A null ShouldResendRequest is treated as false. The second converted reply
                    // is returned as is, so at most two requests are sent.
                    if (reply.ShouldResendRequest.HasValue && reply.ShouldResendRequest.Value)
                    {
                        vehicleReply = await vrsClient.VIN.RequestVIN(vehicleRequestInfo).ConfigureAwait(false);

                        reply = await VehicleReplyBusinessService.ExecuteAsync(vehicleReply);
                    }
                }
            }
            else
            {
                // Offline reply: unreachable service, no matches, status code 0, and non-null
                // status and result objects, so callers need no null checks.
                reply = new VehicleInfoReply
                {
                    IsOnlineServiceEnabled = preferenceService.Load().OnlineServicesEnabled,
                    IsServiceReachable = false,
                    NumberOfRegistrations = null,
                    RegistrationMatchesFound = false,
                    RequestStatus = new RequestStatus
                    {
                        StatusCode = 0,
                        StatusCodeExt = 0,
                        StatusDescription = null,
                        StatusDescriptionExt = null
                    },
                    ShouldResendRequest = false,
                    VehicleResults = new Results<VehicleResult>()
                };
            }

            return reply;
        }
    }
}
