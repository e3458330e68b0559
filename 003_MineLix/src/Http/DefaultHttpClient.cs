/*
 * Wraps one configured HttpClient behind IHttpClient. The client is created at construction and
 * owned by this object, which disposes it.
 */
using com.fennozo.MineLix.Extensions;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.MineLix.Http
{
    internal class DefaultHttpClient : IHttpClient, IDisposable
    {
        /// <summary>
        /// Holds the client that carries the base address, version header and authentication, so
        /// every GetAsync shares them.
        /// </summary>
        HttpClient _httpClient;

        internal DefaultHttpClient(string baseAddress, string apiVersion, IUserAuthentication userAuthentication, IHttpClientFactory httpClientFactory)
        {
            if (httpClientFactory == null)
                throw new ArgumentNullException("httpClientFactory");

            _httpClient = httpClientFactory.CreateClientWithAuthAndProxy(baseAddress, apiVersion, userAuthentication);
        }

        /// <summary>
        /// A relative operation is resolved against the client's base address, and ct cancels the
        /// request.
        /// </summary>
        public Task<HttpResponseMessage> GetAsync(string operation, CancellationToken ct)
        {
            return _httpClient.GetAsync(operation, ct);
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// The disposed flag makes repeated calls do nothing after the first. The client is
        /// disposed only on the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _httpClient.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

    }
}
