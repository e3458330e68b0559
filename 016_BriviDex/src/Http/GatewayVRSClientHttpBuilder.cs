/*
 * Fluent builder for GatewayVRSClient. Build takes the address and credentials of the server given
 * to SetGatewayServer, plus the factory.
 */
using System.Net.Http;

namespace com.fennozo.BriviDex.Http
{
    internal class GatewayVRSClientHttpBuilder : HttpClientBuilder<GatewayVRSClient, GatewayVRSClientHttpBuilder>
    {
        private IRemoteServer _gatewayServer = null;
        private IHttpClientFactory _httpClientFactory;

        internal GatewayVRSClientHttpBuilder SetGatewayServer(IRemoteServer gatewayServer)
        {
            _gatewayServer = gatewayServer;
            return this;
        }

        internal GatewayVRSClientHttpBuilder SetHttpClientFactory(IHttpClientFactory baseServer)
        {
            _httpClientFactory = baseServer ?? throw new System.ArgumentNullException(nameof(baseServer));
            return this;
        }

        /// <summary>
        /// SetGatewayServer must have been called with a non-null server first; a missing factory
        /// is rejected by the client constructor.
        /// </summary>
        internal override GatewayVRSClient Build()
            => new GatewayVRSClient(_gatewayServer.Address, _gatewayServer.Authentication, _httpClientFactory);
    }
}
