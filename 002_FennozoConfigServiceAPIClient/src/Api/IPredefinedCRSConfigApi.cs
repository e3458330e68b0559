using System;
using System.Threading.Tasks;
using com.fennozo.CallaLin.Api.Responses;
using com.fennozo.ConfigBusinessEntities;

namespace com.fennozo.CallaLin.Api
{

    /// <summary>
    /// This is the public surface exposed as ConfigServiceClient.PredefinedCRSConfig. The obsolete
    /// members and the Async members call the same endpoint with the same query. The obsolete ones
    /// only produce compiler warnings, because the error flag is false. Failed requests throw
    /// ServiceException or a subtype that carries the status, request URL and raw body.
    /// IsReachableAsync reports failures as false instead.
    /// </summary>
    public interface IPredefinedCRSConfigApi
    {
        /// <summary>
        /// Returns the predefined CRS configuration.
        /// </summary>
        /// <param name="configFilter">Object to filter the predefined CRS configuration.</param>
        /// <returns></returns>
        [Obsolete("RetrieveLatestAvailablePredefinedCRSConfig is deprecated, please use RetrieveLatestAvailablePredefinedCRSConfigAsync instead", false)]
        Task<PredefinedCRSConfigurationViewModel> RetrieveLatestAvailablePredefinedCRSConfig(CRSConfigFilter configFilter);

        /// <summary>
        /// Returns the predefined CRS configuration.
        /// </summary>
        /// <param name="configFilter">Object to filter the predefined CRS configuration.</param>
        /// <typeparam name="T">PredefinedCRSConfigurationViewModel used to filter the predefined CRS configuration.</typeparam>
        /// <returns></returns>
        [Obsolete("RetrieveLatestAvailablePredefinedCRSConfig<T> is deprecated, please use RetrieveLatestAvailablePredefinedCRSConfigAsync<T> instead", false)]
        Task<T> RetrieveLatestAvailablePredefinedCRSConfig<T>(CRSConfigFilter configFilter);

        /// <summary>
        /// Returns the predefined CRS configuration.
        /// </summary>
        /// <param name="configFilter">Object to filter the predefined CRS configuration.</param>
        /// <typeparam name="T">object type</typeparam>
        /// <returns></returns>
        Task<T> RetrieveLatestAvailablePredefinedCRSConfigAsync<T>(CRSConfigFilter configFilter);

        /// <summary>
        /// Returns the predefined CRS configuration.
        /// </summary>
        /// <param name="configFilter">Object to filter the predefined CRS configuration.</param>
        /// <returns>PredefinedCRSConfigurationViewModel used to filter the predefined CRS configuration.</returns>
        Task<PredefinedCRSConfigurationViewModel> RetrieveLatestAvailablePredefinedCRSConfigAsync(CRSConfigFilter configFilter);

        /// <summary>
        /// Returns true if the service is available and returns false when it is not available or it is not reachable.
        /// </summary>
        /// <returns></returns>
        Task<bool> IsReachableAsync();

    }


}
