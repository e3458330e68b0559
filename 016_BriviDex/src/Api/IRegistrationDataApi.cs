using com.fennozo.BriviDex.Models.VRSReply;
using System.Threading.Tasks;
using com.fennozo.BriviDex.Models;

namespace com.fennozo.BriviDex.Api
{
    /// <summary>
    /// Interface for RegistrationDataApi.
    /// </summary>
    public interface IRegistrationDataApi
    {
        /// <summary>
        /// Retrieves registration data asynchronously.
        /// </summary>
        /// <param name="requestInfo">The VRD data request information.</param>
        /// <returns>The task that represents the asynchronous operation. Returns the VRD data reply.</returns>
        Task<IVrdDataReply> RetrieveRegistrationDataAsync(VrdDataRequestInfo requestInfo);
    }
}
