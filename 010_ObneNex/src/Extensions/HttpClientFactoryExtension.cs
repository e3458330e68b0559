/*
 * Creates the HttpClient behind both IHttpClient implementations: a named factory client with a
 * base address, a version header and, for Basic credentials only, an Authorization header.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using com.fennozo.ObneNex.Http;

namespace com.fennozo.ObneNex.Extensions
{
    internal static class HttpClientFactoryExtension
    {
        public static HttpClient CreateClientWithAuthAndProxy(this IHttpClientFactory httpClientFactory, string url, string apiVersion, IUserAuthentication userAuthentication)
        {
            var httpClient = httpClientFactory.CreateClient("with-proxy-support");
            // Relative paths resolve against this URI, so a base path without a trailing slash
            // loses its last segment. new Uri throws for a relative or malformed url.
            httpClient.BaseAddress = new Uri(url);
            httpClient.DefaultRequestHeaders.Add("version", apiVersion);
            if (userAuthentication != null &&
                userAuthentication is BasicUserAuthentication &&
                !string.IsNullOrWhiteSpace(userAuthentication.UserName) &&
                !string.IsNullOrWhiteSpace(userAuthentication.Password))
            {

                // Trimmed credentials are joined with a colon and Base64-encoded from UTF-8, e.g.
                // " user " and "pass" give "user:pass".
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($@"{userAuthentication.UserName.Trim()}:{userAuthentication.Password.Trim()}"))
            );
            }
            return httpClient;
        }
    }
}
