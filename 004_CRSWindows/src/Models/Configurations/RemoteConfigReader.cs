/*
 * Fetches the configuration JSON from a remote config service instead of from disk, using a
 * CRSConfigFilter to select which predefined configuration to retrieve. GetRawJson makes a
 * blocking request on every call, so ReadConfigFile and each inherited getter, such as
 * GetConfigFileVersion, send their own request. Any failure, or a configuration reported as
 * unavailable, yields an empty string, which callers turn into a null file or version.
 */
using com.fennozo.ConfigBusinessEntities;
using com.fennozo.CallaLin;
using com.fennozo.CallaLin.Api.Exceptions;
using com.fennozo.CallaLin.Http;
using com.fennozo.CRSAppConfiguration;
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class RemoteConfigReader : ConfigReader
    {
        private string _baseAddress;
        private string _apiVersion;
        private IUserAuthentication _userAuthentication;
        private IHttpClientFactory _httpClientFactory;

        public CRSConfigFilter RemoteConfigFilter { get; private set; }

        public RemoteConfigReader(CRSConfigFilter filter, IHttpClientFactory httpClientFactory) {
            RemoteConfigFilter = filter ?? throw new ArgumentNullException(nameof(filter));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));

            // This constructor takes the base address from the AppConfiguration singleton and
            // fixes the API version and the credentials; the other constructor lets callers supply
            // them.
            _baseAddress = AppConfiguration.Instance.ConfigServiceBaseAddress;

            _apiVersion = "v1";
            _userAuthentication = new BasicUserAuthentication("configapi", "<config-api-password>");
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filter">Filter object to filter out the correct config file</param>
        /// <param name="baseAddress">Base address of the API</param>
        /// <param name="apiVersion">Version of the API</param>
        /// <param name="userAuthentication">IUserAuthentication describing the authentication method</param>
        /// <param name="httpClientFactory">Microsoft defined HttpClientFactory</param>
        public RemoteConfigReader(CRSConfigFilter filter, string baseAddress, string apiVersion, IUserAuthentication userAuthentication, IHttpClientFactory httpClientFactory)
        {
            RemoteConfigFilter = filter ?? throw new ArgumentNullException(nameof(filter));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));

            this._baseAddress = baseAddress;
            // A null API version or authentication falls back to the same defaults that the
            // shorter constructor uses, while a null base address is kept as it is.
            this._apiVersion = apiVersion ?? "v1";
            this._userAuthentication = userAuthentication ?? new BasicUserAuthentication("configapi", "<config-api-password>");
        }

        /// <summary>
        /// Reads the configfile from the "server"
        /// </summary>
        /// <returns>EmbeddedConfigFile</returns>
        public override EmbeddedConfigFile ReadConfigFile()
        {
            EmbeddedConfigFile embeddedConfigFile = null;
            string raw = GetRawJson();
            if (!string.IsNullOrWhiteSpace(raw))
            {
                // There is no file check here, unlike the local reader: an empty response gives a
                // null result.
                embeddedConfigFile = JsonConvert.DeserializeObject<EmbeddedConfigFile>(raw);
            }
            return embeddedConfigFile;
        }
        /// <summary>
        /// Calls the ConfigurationClient API with our filterobject and reads out the config position set.
        /// </summary>
        /// <returns>raw json</returns>
        protected override string GetRawJson()
        {
            string config = string.Empty;
            try
            {
                // .Result blocks the calling thread until the request finishes; the client is
                // built on each call from the factory, with "/ConfigService/api/" appended to the
                // base address.
                PredefinedCRSConfigurationViewModel configviewmodel = new ConfigServiceClient(
                    this._httpClientFactory,
                    _baseAddress + "/ConfigService/api/",
                    this._apiVersion,
                    this._userAuthentication).PredefinedCRSConfig.RetrieveLatestAvailablePredefinedCRSConfigAsync(RemoteConfigFilter).Result;
                // The content is only taken when the service reports a configuration as available;
                // otherwise the empty string stays.
                if (configviewmodel != null && configviewmodel.CRSConfigurationAvailable)
                {
                   config = configviewmodel.ConfigurationContent;
                }
            }
            catch (ServiceException)
            {
                config = string.Empty;
            }
            catch (Exception)
            {
                // Every other exception type ends up here, so callers never see a network or
                // service error, only an empty result.
                config = string.Empty;
            }
            return config;
        }
    }
}
