/*
 * Runs a vehicle lookup from request info, holding a country code and registration number, and
 * returns a VehicleInfoReply asynchronously.
 */
namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices
{
    public interface IVehicleRequestBusinessService
    {
        System.Threading.Tasks.Task<com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models.VehicleInfoReply> ExecuteAsync(com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models.IRequestInfo requestInfo);
    }
}
