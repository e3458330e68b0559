using com.fennozo.CallaLin.Api;
using com.fennozo.CallaLin.Http;
using System.Net.Http;

namespace com.fennozo.CallaLin
{
    /// <summary>
    /// Entry point for callers. Each instance builds one ConfigServiceApi, and therefore one
    /// HttpClient.
    /// </summary>
    public class ConfigServiceClient
    {
        private ConfigServiceApi _api;

        /// <summary>
        /// Functionalities related to predefined CRS configurations
        /// </summary>
        public IPredefinedCRSConfigApi PredefinedCRSConfig => _api;

        /// <summary>
        /// Creates a new instance of the ConfigServiceClient class for CRS requests.
        /// </summary>
        /// <param name="httpClientFactory">Implementation of the IHttpClientFactory used to create the client that performs the requests to the service.</param>
        /// <param name="baseAddress">The base address used in the requests to service.</param>
        /// <param name="apiVersion">The API version. If not provided the server will use the default service API version.</param>
        /// <param name="userAuthentication">The user credentials. If not provided the server will not use any authentication on service access.</param>
        public ConfigServiceClient(IHttpClientFactory httpClientFactory, string baseAddress = @"http://config.example/ConfigService/api/", string apiVersion = "v1", IUserAuthentication userAuthentication = null)
        {
            // A null httpClientFactory throws ArgumentNullException. baseAddress must be an
            // absolute URI, because new Uri rejects relative strings. A blank apiVersion sends no
            // version header, and a null userAuthentication sends no Authorization header.
            _api = new ConfigServiceApi(baseAddress, apiVersion, userAuthentication, httpClientFactory);
        }
    }
}
