using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.BriviDex.Http
{
    /// <summary>
    /// Created a fundamental http client
    /// </summary>
    public interface IHttpClient : IDisposable
    {
		/// <summary>
		/// Executes a post operation to the selected service with the provided vehicle request info.
		/// </summary>
		/// <param name="operation">url of the operation to post</param>
		/// <param name="vehicleRequestInfo">request containing information.</param>
		/// <returns>The response from the request</returns>
		Task<HttpResponseMessage> PostAsync(string operation, string vehicleRequestInfo);

		/// <summary>
		/// Executes a get operation to the selected service asynchronously, with the specified cancellation token.
		/// </summary>
		/// <param name="operation">url of the operation to get</param>
		/// <param name="cancellationToken">the cancellation token for the request.</param>
		/// <returns>The response from the request</returns>
		Task<HttpResponseMessage> GetAsync(string operation, CancellationToken cancellationToken);
    }
}
