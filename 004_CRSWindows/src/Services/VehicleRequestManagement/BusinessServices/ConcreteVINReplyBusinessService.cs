/*
 * Converts a VIN reply into a VehicleInfoReply using four extractors created once in the
 * constructor. ExecuteAsync reads the request status first. An invalid-subscription status leads
 * to a site-licence re-registration attempt and possibly a resend-only reply. Any other status
 * leads to a match check, and the vehicle results and registration count are extracted only when
 * matches exist. Subscription checks and re-registration go through the operation service held by
 * the base class.
 */
using System;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices
{
    public class ConcreteVINReplyBusinessService : AbstractVINReplyBusinessService, IConcreteVINReplyBusinessService
    {
        #region Declarations

        /// <summary>
        /// These extractors are assigned only in the constructor and are used read-only by
        /// ExecuteAsync.
        /// </summary>
        AbstractGetRequestStatus _requestStatus;
        AbstractGetNumberOfRegistrations _numberOfRegistrations;
        AbstractHasRegistrationMatchesFound _registrationMatchesFound;
        AbstractGetVehicleResult _vehicleResult;
        #endregion

        #region Constructors

        public ConcreteVINReplyBusinessService(IVehicleReplyOperationBusinessService vehicleReplyOperationBusinessService) : base(vehicleReplyOperationBusinessService)
        {
            _requestStatus = new ConcreteVINGetRequestStatus();
            _numberOfRegistrations = new ConcreteVINGetNumberOfRegistrations();
            _registrationMatchesFound = new ConcreteVINHasRegistrationMatchesFound();
            _vehicleResult = new ConcreteVINGetVehicleResult();
        }
        #endregion

        #region Public methods

        public async override Task<VehicleInfoReply> ExecuteAsync(IVehicleReply vehicleReply)
        {
            // A null reply throws error 48651 before anything is read.
            if (vehicleReply == null) throw CRSException.Create(48651, new ArgumentNullException(nameof(vehicleReply)));

            // These defaults describe a reply with no matches and are returned as they are when
            // the match branch does not run.
            var hasRegistrationMatches = false;
            uint? nrOfRegistrations = default;
            Results<VehicleResult> vehicleResults = default;

            var requestStatus = _requestStatus.GetRequestStatus(vehicleReply);
            // The status counts as invalid subscription only for code 9 with extension 2, and then
            // the reply contents are skipped entirely.
            if (VehicleReplyOperationBusinessService.IsInvalidSubscriptionResponse(requestStatus))
            {
                // A false result here does not return early. The reply below then carries the
                // status with no matches and null results.
                if (await ShouldResendRequestAsync())
                {
                    return new VehicleInfoReply()
                    {
                        ShouldResendRequest = true,
                        IsOnlineServiceEnabled = true,
                        IsServiceReachable = true
                    };
                }
            }
            else
            {
                // Results and count are extracted only when a match was reported; otherwise both
                // stay null.
                hasRegistrationMatches = _registrationMatchesFound.HasRegistrationMatchesFound(vehicleReply);
                if (hasRegistrationMatches)
                {
                    vehicleResults = _vehicleResult.GetVehicleResult(vehicleReply);
                    nrOfRegistrations = _numberOfRegistrations.GetNumberOfRegistrations(vehicleReply);
                }
            }

            // IsOnlineServiceEnabled and IsServiceReachable are set true on every exit, and
            // RequestStatus is kept so callers can see an invalid subscription.
            return new VehicleInfoReply()
            {
                RegistrationMatchesFound = hasRegistrationMatches,
                VehicleResults = vehicleResults,
                NumberOfRegistrations = nrOfRegistrations,
                RequestStatus = requestStatus,
                IsOnlineServiceEnabled = true,
                IsServiceReachable = true
            };
        }

        #endregion

        #region Private methods

        /// <summary>
        /// True only when the activation is a site licence and the automatic registration reports
        /// success; for other licence types it returns false and registers nothing.
        /// </summary>
        private async Task<bool> ShouldResendRequestAsync()
        {
            var isSiteLicenceClient = await VehicleReplyOperationBusinessService.IsSiteLicenceClientAsync();
            if (isSiteLicenceClient)
            {
                return await VehicleReplyOperationBusinessService.RegisterSiteLicenceClientAsync();
            }

            return isSiteLicenceClient;
        }
        #endregion
    }
}
