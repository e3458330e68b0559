using System;
using System.Net.Http;
using com.fennozo.BriviDex.Http;
using com.fennozo.BriviDex;

namespace com.fennozo.BriviDex
{
    /// <summary>
    /// A builder used to create an instance of a <see cref="BriviDexClient">BriviDexClient</see>.
    /// 
    /// Construction of the instance requires:
    /// - to set the VRS Server url and authentication credentials via <see cref="BriviDexClientBuilder.SetVRSServer(string, string, string)">SetVRSServer</see> method.
    /// - registering a http client factory <see cref="IHttpClientFactory">IHttpClientFactory</see> instance via <see cref="BriviDexClientBuilder.SetHttpClientFactory(IHttpClientFactory)">SetHttpClientFactory</see> method.
    /// 
    /// Optional: extra server used which acts as a Gateway via <see cref="BriviDexClientBuilder.ConnectViaCRSGateway(bool)">ConnectViaCRSGateway</see> method.
    /// 
    /// After creating an instance you will be unable to change any properties of the instance.
    /// </summary>
    public class BriviDexClientBuilder
    {
        /// <summary>
        /// Stays null until SetVRSServer is called, and Build rejects a null value.
        /// </summary>
        internal IRemoteServer _vrsServer;
        private bool _connectViaCRSGateway = false;
        private IHttpClientFactory _httpClientFactory;

        /// <summary>
        /// Flag the server to communicate via the default CRS gateway rather than connecting directly.
        /// </summary>
        /// <param name="viaGateway"><see langword="true"/> to communicate via the gateway, otherwise <see langword="false"/>.</param>
        /// <returns>The current instance of a <see cref="BriviDexClientBuilder"/>.</returns>
        public BriviDexClientBuilder ConnectViaCRSGateway(bool viaGateway)
        {
            _connectViaCRSGateway = viaGateway;
            return this;
        }
        
        /// <summary>
        /// Set the instance of <see cref="IHttpClientFactory"/> used to retrieve a HttpClient.<br/>
        /// 
        /// This will be used to perform http calls.
        /// </summary>
        /// <param name="httpClientFactory">The instance of a <see cref="IHttpClientFactory"/></param>
        /// <returns>The current instance of a <see cref="BriviDexClientBuilder"/>.</returns>
        /// <exception cref="ArgumentNullException">No host client factory instance was provided.</exception>
        public BriviDexClientBuilder SetHttpClientFactory (IHttpClientFactory httpClientFactory)
        {
            // A null factory is rejected here, when it is set, rather than later in Build.
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException("httpClientFactory");
            return this;
        }
        
        /// <summary>
        /// Sets the initial address, user name and password to be used when connecting to the VRS Server.
        /// </summary>
        /// 
        /// <param name="address">The initial address to connect to the server.</param>
        /// <param name="userName">The username to authenticate with.</param>
        /// <param name="password">The user password to authenticate with.</param>
        /// 
        /// <returns>The current instance of a <see cref="BriviDexClientBuilder"/>.</returns>
        public BriviDexClientBuilder SetVRSServer(string address, string userName, string password)
        {
            // Credentials are attached only when both user name and password contain
            // non-whitespace text. Otherwise the server is created without authentication. Each
            // call replaces the server set by an earlier call.
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
            {
                _vrsServer = new RemoteServer(address);
                return this;
            }

            _vrsServer = new RemoteServer(address, new BasicUserAuthentication(userName, password));

            return this;
        }
        
        /// <summary>
        /// Build the instance of <see cref="BriviDexClient">BriviDexClient</see> with the values set via the various builder methods and properties.
        /// </summary>
        /// 
        /// <exception cref="InvalidOperationException">The building action was missing some required information.</exception>
        /// 
        /// <returns>An instance of <see cref="BriviDexClient">BriviDexClient</see>.</returns>
        public BriviDexClient Build()
        {
            IHttpClient httpClient = null;
            // Together these two checks reject any Build without a server. The gateway case is
            // tested first so that its message names the gateway.
            if (_connectViaCRSGateway && _vrsServer == null)
            {
                throw new InvalidOperationException("Cannot create an instance when connect via CRSGateway is set to true and no CRSGateway server details are set.");
            }

            if (_vrsServer == null && !_connectViaCRSGateway)
            {
                throw new InvalidOperationException("vrsServer is not set.");
            }

            // Both routes pass the same server and factory. They differ only in which HTTP builder
            // wraps them.
            if (_connectViaCRSGateway)
            {
                httpClient =
                    new GatewayVRSClientHttpBuilder()
                        .SetGatewayServer(_vrsServer)
                        .SetHttpClientFactory(_httpClientFactory)
                        .Build();
            }
            else
            {
                httpClient =
                    new VRSClientHttpBuilder()
                        .SetBaseServer(_vrsServer)
                        .SetHttpClientFactory(_httpClientFactory)
                        .Build();
            }

            // Every Build call creates a new HTTP client, so one builder can produce several
            // independent clients.
            return new BriviDexClient(httpClient);
        }
    }
}
