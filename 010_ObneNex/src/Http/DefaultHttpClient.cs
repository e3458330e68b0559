/*
 * Posts any value as a UTF-8 JSON body through a client made once per instance by
 * CreateClientWithAuthAndProxy, with the base address, version header and optional Basic
 * credentials.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using com.fennozo.ObneNex.Extensions;

namespace com.fennozo.ObneNex.Http
{
    public class DefaultHttpClient : IHttpClient
    {
        private HttpClient _httpClient { get; }

        public DefaultHttpClient(string baseAddress, string apiVersion, IUserAuthentication userAuthentication, IHttpClientFactory httpClientFactory)
        {
            if (httpClientFactory == null)
            {
                throw new ArgumentNullException(nameof(httpClientFactory));
            }

            _httpClient = httpClientFactory.CreateClientWithAuthAndProxy(baseAddress, apiVersion, userAuthentication);
        }

        public async Task<HttpResponseMessage> PostAsync<T>(string operation, T value)
        {
            // The content is disposed only after the awaited post completes, because the using
            // block spans the await.
            using (var content = GetContent(value))
            {
                return await _httpClient.PostAsync(operation, content);
            }
        }

        public async Task<HttpResponseMessage> PostAsync<T>(string operation, T value, CancellationToken cancellationToken)
        {
            using (var content = GetContent(value))
            {
                return await _httpClient.PostAsync(operation, content, cancellationToken);
            }
        }

        /// <summary>
        /// Uses Newtonsoft defaults, so property names go out as declared and null values are
        /// included.
        /// </summary>
        private StringContent GetContent(Object obj)
        {
            return new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
        }
    }
}
