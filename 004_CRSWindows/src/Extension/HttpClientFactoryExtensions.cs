/*
 * Creates a named client from the factory with response caching disabled and a base address set.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace com.fennozo.CRS.Windows.Extension; 

internal static class HttpClientFactoryExtensions
{
    public static HttpClient CreateClientWithAuthAndProxy(this IHttpClientFactory httpClientFactory, string url)
    {
        // Prepare endpoint for calling EMO backend
        var client = httpClientFactory.CreateClient("with-proxy-support");
        client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = true };
        // The url must be an absolute URI, otherwise the Uri constructor throws before any client
        // is returned.
        client.BaseAddress = new Uri(url);
        return client;
    }
}
