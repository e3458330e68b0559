using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.BriviDex.Models.VRSReply;
using System.Threading.Tasks;

namespace com.fennozo.BriviDex.Api
{
    /// <summary>
    /// Interface for Vis Supported Countries API.
    /// </summary>
    public interface IVisSupportedCountriesApi
    {
        /// <summary>
        /// Requests the list of countries that support Vis.
        /// </summary>
        /// <param name="licenseCode">The license code.</param>
        /// <param name="language">The CRS language.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the list of Vis supported countries.</returns>
        Task<VisSupportedCountriesReply> RequestVisSupportedCountris(string licenseCode, CRSLocale language);
    }
}
