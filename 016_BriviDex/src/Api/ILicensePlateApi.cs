using com.fennozo.BriviDex.Models.VRSReply;
using System.Threading.Tasks;
using com.fennozo.BriviDex.Models;

namespace com.fennozo.BriviDex.Api
{
    /// <summary>
    /// Interface for License Plate API.
    /// </summary>
    public interface ILicensePlateApi
    {
        /// <summary>
        /// Requests a license plate for a vehicle.
        /// </summary>
        /// <param name="licensePlateVehicleRequestInfo">The vehicle request information for license plate.</param>
        /// <returns>The asynchronous task containing the license plate reply.</returns>
        Task<ILicensePlateReply> RequestLicensePlate(VehicleRequestInfo licensePlateVehicleRequestInfo);
    }
}
