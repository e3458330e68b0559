using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.DrasaZo.Http
{
    /// <summary>
    /// Owns one HttpClient for its whole lifetime and disposes it together with itself.
    /// </summary>
    internal class DefaultHttpClient : IHttpClient
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Applies to every later DownloadDataAsync call until SetRange changes it; null sends no
        /// Range header.
        /// </summary>
        private RangeHeaderValue _range;
        private bool disposedValue;

        internal DefaultHttpClient(string baseAddress, IUserAuthentication userAuthentication)
        {
            if (string.IsNullOrWhiteSpace(baseAddress))
            {
                throw new ArgumentNullException(nameof(baseAddress));
            }

            _httpClient = new HttpClient();
            _httpClient.BaseAddress = new Uri(baseAddress);

            if (userAuthentication != null)
            {
                // Both values are trimmed before encoding, so " user " with "pw" is sent as the
                // Base64 of "user:pw".
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userAuthentication.UserName.Trim()}:{userAuthentication.Password.Trim()}")));
            }
        }

        /// <summary>
        /// Sends a GET request which returns as soon as the headers are read, using the range set by <see cref="SetRange(long, long)"/>.
        /// </summary>
        public Task<HttpResponseMessage> DownloadDataAsync(string url, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Range = _range;

            // The body is not buffered, so the caller must dispose the response to release the
            // connection.
            return _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        }

        public Task<HttpResponseMessage> GetAsync(string method, CancellationToken cancellationToken)
        {
            return _httpClient.GetAsync(method, cancellationToken);
        }

        public Task<HttpResponseMessage> PostAsync(string requestUri, object value, CancellationToken cancellationToken)
        {
            var content = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");

            return _httpClient.PostAsync(requestUri, content, cancellationToken);
        }

        /// <summary>
        /// Sets the byte range of the following downloads; (0, 0) downloads the whole file, a 0 as end reads to the end of the file.
        /// </summary>
        public void SetRange(long from, long to)
        {
            if (from == 0 && to == 0)
            {
                _range = null;
            }
            else
            {
                // A zero end leaves the range open: SetRange(100, 0) sends "bytes=100-", and
                // SetRange(0, 99) sends "bytes=0-99".
                _range = new RangeHeaderValue(from, to == 0 ? null : to);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _httpClient.Dispose();
                }

                // Calls after the first one do nothing.
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
