using com.fennozo.BriviDex.Models;
using com.fennozo.BriviDex.Models.VRSReply;
using System.Threading.Tasks;

namespace com.fennozo.BriviDex.Api
{
    /// <summary>
    /// Interface for Dispatch Centre API.
    /// </summary>
    public interface IDispatchCentreApi
    {
        /// <summary>
        /// Retrieves online Vehicle Safety Records (VSR) results asynchronously.
        /// </summary>
        /// <param name="requestInfo">The Vehicle Safety Record (VSR) data request information.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the Vehicle Safety Record (VSR) data reply.</returns>
        Task<IVrsDataReply> RetrieveOnlineVrsResultsAsync(VrsDataRequestInfo requestInfo);
    }
}
