/*
 * Configures one HttpClient from a factory with a base address, a five-second timeout, optional
 * Basic credentials and a version header, then forwards GET and send calls to it. Headers set in
 * the constructor go with every request. Dispose releases the HttpClient once; later calls do
 * nothing.
 */
using com.fennozo.CallaLin.Http;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace com.fennozo.CallaLin.Http
{
    internal class DefaultHttpClient : IHttpClient, IDisposable
    {
        private bool disposedValue;
        private HttpClient _httpClient;

        internal DefaultHttpClient(
            string baseAddress, 
            string apiVersion, 
            IUserAuthentication userAuthentication, 
            IHttpClientFactory httpClientFactory)
        {
            if (httpClientFactory == null)
            {
                throw new ArgumentNullException(nameof(httpClientFactory));
            }
            // The client comes from the factory's named configuration 'with-proxy-support', so
            // handler settings registered under that name apply.
            _httpClient = httpClientFactory.CreateClient("with-proxy-support");
            // Relative paths from BuildPath resolve against this address, so it needs a trailing
            // '/', e.g. '.../api' plus 'Config/x' gives '.../Config/x'.
            _httpClient.BaseAddress = new Uri(baseAddress);
            _httpClient.Timeout = new TimeSpan(0, 0, 5);

            // Only BasicUserAuthentication with non-blank name and password sets the header; both
            // parts are trimmed, joined by ':' and Base64-encoded from UTF-8.
            if (userAuthentication != null && userAuthentication is BasicUserAuthentication &&
                !string.IsNullOrWhiteSpace(userAuthentication.UserName) && !string.IsNullOrWhiteSpace(userAuthentication.Password))
            {
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "Basic",
                    Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(userAuthentication.UserName.Trim() + ":" + userAuthentication.Password.Trim())
                        )
                    );  
            }

            if (!string.IsNullOrWhiteSpace(apiVersion))
            {
                AddHeaderApiVersion(apiVersion);
            }
        }

        private void AddHeaderApiVersion(string apiVersion)
        {
            _httpClient.DefaultRequestHeaders.Add("version", apiVersion);
        }

        public Task<HttpResponseMessage> GetAsync(string operation)
        {
            return _httpClient.GetAsync(operation);
        }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage, HttpCompletionOption httpCompletionOption)
        {
            return _httpClient.SendAsync(httpRequestMessage, httpCompletionOption);
        }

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
            Dispose(disposing: true);
        }
    }
}
