using com.fennozo.BriviDex.Models.VRSReply;
using System.Threading.Tasks;
using com.fennozo.BriviDex.Models;

namespace com.fennozo.BriviDex.Api
{
    /// <summary>
    /// Interface for VIN API.
    /// </summary>
    public interface IVINApi
    {
        /// <summary>
        /// Requests the VIN (Vehicle Identification Number) for a given vehicle.
        /// </summary>
        /// <param name="vinVehicleRequestInfo">The vehicle request information for VIN.</param>
        /// <returns>The asynchronous task containing the VIN reply.</returns>
        Task<IVINReply> RequestVIN(VehicleRequestInfo vinVehicleRequestInfo);
    }
}
