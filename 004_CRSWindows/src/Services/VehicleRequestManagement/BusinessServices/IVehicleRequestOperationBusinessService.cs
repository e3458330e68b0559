/*
 * Groups the steps of a vehicle request: building request settings from request info
 * asynchronously, creating a BriviDex client, initialising the request info, and checking
 * asynchronously whether a lookup may be made.
 */
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.BriviDex;
using com.fennozo.BriviDex.Models;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;

public interface IVehicleRequestOperationBusinessService
{
    Task<VehicleRequestSettings> CreateVehicleRequestSettingsAsync(IRequestInfo requestInfo);
    BriviDexClient CreateVRSClient();
    void InitialiseVehicleRequest(VehicleRequestInfo vehicleRequestInfo);

    Task<bool> CanRequestForVehicleInfoAsync();
}
