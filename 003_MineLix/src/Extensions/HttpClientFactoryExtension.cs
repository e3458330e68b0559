/*
 * Produces the configured HttpClient behind DefaultHttpClient. It sets the base address and a
 * "version" header on every request, and adds Basic authentication when credentials allow.
 */
using com.fennozo.MineLix.Http;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace com.fennozo.MineLix.Extensions
{
    static class HttpClientFactoryExtension
    {
        public static HttpClient CreateClientWithAuthAndProxy(this IHttpClientFactory httpClientFactory, string url, string apiVersion, IUserAuthentication userAuthentication)
        {
            // Takes the named client "with-proxy-support" from the factory, so handler setup for
            // that name is decided where the factory is configured.
            HttpClient httpClient = httpClientFactory.CreateClient("with-proxy-support");

            httpClient.BaseAddress = new Uri(url);
            // Any request taking longer than five seconds is cancelled by HttpClient.
            httpClient.Timeout = TimeSpan.FromSeconds(5);
            httpClient.DefaultRequestHeaders.Add("version", apiVersion);

            // The header is added only for BasicUserAuthentication with both values non-blank,
            // since the public setters can blank them after construction. Values are trimmed, so "
            // u " and "p" send Base64 of UTF-8 "u:p".
            if (userAuthentication != null && userAuthentication is BasicUserAuthentication && !string.IsNullOrWhiteSpace(userAuthentication.UserName) && !string.IsNullOrWhiteSpace(userAuthentication.Password))
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userAuthentication.UserName.Trim()}:{userAuthentication.Password.Trim()}")));

            return httpClient;
        }
    }
}
