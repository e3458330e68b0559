/*
 * Collects the settings for a RemoteConfigReader through chained setters and chooses one of two
 * reader constructors in Build. SetRemoteConfig supplies the required config filter.
 * SetRemoteConnection adds a base address, an API version and user authentication. Both setters
 * store the HTTP client factory, so the one called last decides which factory is used.
 */
using System.Net.Http;

using com.fennozo.ConfigBusinessEntities;
using com.fennozo.CallaLin.Http;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class RemoteConfigReaderBuilder : ConfigReaderBuilder<RemoteConfigReader, RemoteConfigReaderBuilder>
    {
        private CRSConfigFilter _remoteConfig;

        private string _baseAddress;
        private string _apiVersion;
        private IUserAuthentication _userAuthentication;
        private IHttpClientFactory _httpClientFactory;

        public RemoteConfigReaderBuilder SetRemoteConfig(CRSConfigFilter remoteConfig, IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory ?? throw new System.ArgumentNullException(nameof(httpClientFactory));
            _remoteConfig = remoteConfig;
            return this;
        }

        public RemoteConfigReaderBuilder SetRemoteConnection(string baseAddress,
                                                             string apiVersion,
                                                             IUserAuthentication userAuthentication,
                                                             IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory ?? throw new System.ArgumentNullException(nameof(httpClientFactory));
            _baseAddress = baseAddress;
            _apiVersion = apiVersion;
            _userAuthentication = userAuthentication;
            return this;
        }

        public override RemoteConfigReader Build()
        {
            // Build needs SetRemoteConfig to have been called with a non-null filter; otherwise it
            // throws before any reader is created.
            if (_remoteConfig == null)
            {
                throw new System.InvalidOperationException("No remote config defined");
            }

            // Without a base address, the shorter constructor is used and the stored API version
            // and authentication are dropped. For example, passing "  " as the base address still
            // produces the short form.
            if (string.IsNullOrWhiteSpace(_baseAddress))
            {
                return new RemoteConfigReader(_remoteConfig, _httpClientFactory);
            }
            return new RemoteConfigReader(_remoteConfig, _baseAddress, _apiVersion, _userAuthentication, _httpClientFactory);
        }
    }
}
