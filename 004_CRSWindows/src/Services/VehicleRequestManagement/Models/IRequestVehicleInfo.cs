/*
 * Requests vehicle information, exposing the operation service that handles request-side steps and
 * the reply service that converts the answer into a VehicleInfoReply.
 */
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.BriviDex.Models;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public interface IRequestVehicleInfo
    {
        IVehicleRequestOperationBusinessService VehicleRequestOperationBusinessService { get; }
        IVehicleReplyBusinessService VehicleReplyBusinessService { get; }

        Task<VehicleInfoReply> RequestVehicleInfoAsync(VehicleRequestInfo vehicleRequestInfo);
    }
}
