/*
 * Turns a BriviDex vehicle reply into the application's VehicleInfoReply model in one asynchronous
 * call.
 */
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices
{
    public interface IVehicleReplyBusinessService
    {
        System.Threading.Tasks.Task<com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models.VehicleInfoReply> ExecuteAsync(IVehicleReply vehicleReply);
    }
}
