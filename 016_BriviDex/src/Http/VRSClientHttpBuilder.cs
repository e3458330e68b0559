/*
 * Fluent builder for VRSClient. Build passes the address and credentials of the server given to
 * SetBaseServer, together with the factory.
 */
using System.Net.Http;

namespace com.fennozo.BriviDex.Http
{
    internal class VRSClientHttpBuilder : HttpClientBuilder<VRSClient, VRSClientHttpBuilder>
    {
        private IRemoteServer _baseServer = null;
        private IHttpClientFactory _httpClientFactory;

        internal VRSClientHttpBuilder SetBaseServer(IRemoteServer baseServer)
        {
            _baseServer = baseServer;
            return this;
        }

        internal VRSClientHttpBuilder SetHttpClientFactory(IHttpClientFactory baseServer)
        {
            _httpClientFactory = baseServer ?? throw new System.ArgumentNullException(nameof(baseServer));
            return this;
        }

        /// <summary>
        /// SetBaseServer must have been called with a non-null server first.
        /// </summary>
        internal override VRSClient Build()
            => new VRSClient(_baseServer.Address, _baseServer.Authentication, _httpClientFactory);
    }
}
