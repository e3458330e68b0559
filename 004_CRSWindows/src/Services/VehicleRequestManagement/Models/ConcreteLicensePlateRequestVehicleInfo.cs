/*
 * Runs a license plate lookup and turns the service reply into a VehicleInfoReply. The operation
 * service is first given the request, then asked whether a lookup may run. If it may, that service
 * supplies a client, the plate request is sent, and the plate reply business service converts the
 * raw reply; it is resent once if the converted reply asks for it. If a lookup may not run, a
 * fixed offline reply is built that carries the stored online-services preference.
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
    public class ConcreteLicensePlateRequestVehicleInfo : AbstractRequestVehicleInfo
    {
        /// <summary>
        /// Read only in the offline branch, to report whether online services are switched on.
        /// </summary>
        private readonly ICRSPreferenceService preferenceService;

        public ConcreteLicensePlateRequestVehicleInfo(IVehicleRequestOperationBusinessService vehicleRequestOperationBusinessService, IConcreteLicensePlateReplyBusinessService vehicleReplyBusinessService, ICRSPreferenceService preferenceService)
            : base(vehicleRequestOperationBusinessService, vehicleReplyBusinessService)
        {
            this.preferenceService = preferenceService;
        }

        public override async Task<VehicleInfoReply> RequestVehicleInfoAsync(VehicleRequestInfo vehicleRequestInfo)
        {
            if (vehicleRequestInfo == null)
                throw CRSException.Create(48301, new ArgumentNullException(nameof(vehicleRequestInfo)));

            // The request is handed to the operation service before it is asked whether a lookup
            // may run or asked for a client.
            VehicleRequestOperationBusinessService.InitialiseVehicleRequest(vehicleRequestInfo);

            VehicleInfoReply reply;
            // A false answer skips the network entirely and leads to the offline reply below.
            if (await VehicleRequestOperationBusinessService.CanRequestForVehicleInfoAsync())
            {
                reply = new VehicleInfoReply();

                // The using block disposes the client after both the first request and any resend,
                // so a resend goes through the same client.
                using (BriviDexClient vrsClient = VehicleRequestOperationBusinessService.CreateVRSClient())
                {
                    // ConfigureAwait(false) lets the code after this await continue without
                    // returning to the caller's synchronisation context.
                    ILicensePlateReply? vehicleReply = await vrsClient.LicensePlate.RequestLicensePlate(vehicleRequestInfo).ConfigureAwait(false);

                    reply = await VehicleReplyBusinessService.ExecuteAsync(vehicleReply);

                    // A null ShouldResendRequest counts as false. There is at most one resend: its
                    // converted reply is returned even if it asks for a resend again.
                    if (reply.ShouldResendRequest.HasValue && reply.ShouldResendRequest.Value)
                    {
                        vehicleReply = await vrsClient.LicensePlate.RequestLicensePlate(vehicleRequestInfo).ConfigureAwait(false);

                        reply = await VehicleReplyBusinessService.ExecuteAsync(vehicleReply);
                    }
                }
            }
            else
            {
                // Offline reply: the service is marked unreachable, no matches are reported and
                // the status code is 0. RequestStatus and VehicleResults are non-null objects, so
                // callers can read them without null checks.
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
