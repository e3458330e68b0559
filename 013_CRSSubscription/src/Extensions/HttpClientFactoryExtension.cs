/*
 * Adds a shortcut that asks an IHttpClientFactory for the client registered under the
 * proxy-support name.
 */
using System.Net.Http;

namespace com.fennozo.CRSSubscription.Extensions
{
    internal static class HttpClientFactoryExtension
    {
        public static HttpClient CreateClientWithProxy(this IHttpClientFactory httpClientFactory)
        {
            return httpClientFactory.CreateClient("with-proxy-support");
        }
    }
}
