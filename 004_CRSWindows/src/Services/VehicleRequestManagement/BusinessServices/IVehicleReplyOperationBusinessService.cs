/*
 * Reply-side checks: whether a request status means an invalid subscription, and whether this
 * client is, or can register as, a site licence client.
 */
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices
{
    public interface IVehicleReplyOperationBusinessService
    {
        bool IsInvalidSubscriptionResponse(RequestStatus requestStatus);
        System.Threading.Tasks.Task<bool> IsSiteLicenceClientAsync();
        System.Threading.Tasks.Task<bool> RegisterSiteLicenceClientAsync();
    }
}
