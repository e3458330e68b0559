/*
 * Wraps a named HttpClient from IHttpClientFactory, fixed to one base address, with a User-Agent
 * taken from the entry assembly and an optional Basic Authorization header. The abstract base
 * routes GET operations under VehicleRegistrationService/VehicleRegistrationService/. Each
 * subclass chooses where POST operations go and sends the request string as a UTF-8 XML body:
 * GatewayVRSClient posts under /CRSProxyService/VehicleRegistrationService/, and VRSClient under
 * the same path as the GETs.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.BriviDex.Http
{
    internal abstract class DefaultHttpClient : IHttpClient
    {
        /// <summary>
        /// Read once per process. GetEntryAssembly can return null, and then no User-Agent product
        /// header is added.
        /// </summary>
        private readonly static AssemblyName entryAssemblyName = Assembly.GetEntryAssembly()?.GetName();

        private bool disposedValue;

        protected HttpClient HttpClient;

        /// <summary>
        /// The factory is checked before the address. new Uri throws UriFormatException when the
        /// address is not absolute.
        /// </summary>
        internal DefaultHttpClient(string baseAddress, IUserAuthentication userAuthentication, IHttpClientFactory httpClientFactory)
        {
            if (httpClientFactory == null)
                throw new ArgumentNullException(nameof(httpClientFactory));

            Uri uri = null;

            if (string.IsNullOrWhiteSpace(baseAddress))
                throw new ArgumentNullException(nameof(baseAddress));

            uri = new Uri(baseAddress);

            // The client comes from the factory under a fixed name, so its handler setup is
            // whatever is registered for that name.
            HttpClient = httpClientFactory.CreateClient("with-proxy-support");

            HttpClient.BaseAddress = uri;

            if (entryAssemblyName is not null)
            {
                var productName = entryAssemblyName.Name;
                var productVersion = entryAssemblyName.Version;
                if (productName != null && productVersion != null)
                {
                    var productHeader = new ProductInfoHeaderValue(productName ?? "", productVersion.ToString());
                    HttpClient.DefaultRequestHeaders.UserAgent.Add(productHeader);
                }
            }
            
            // Credentials are trimmed, joined with a colon and Base64-encoded from UTF-8, e.g.
            // "user" and "pw" give "Basic dXNlcjpwdw==". A blank user name or password, or no
            // authentication object, leaves the header unset.
            if (userAuthentication != null && !string.IsNullOrWhiteSpace(userAuthentication.UserName) && !string.IsNullOrWhiteSpace(userAuthentication.Password))
                HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes($"{userAuthentication.UserName.Trim()}:{userAuthentication.Password.Trim()}")));
        }

        /// <summary>
        /// This class owns the HttpClient it got from the factory and disposes it once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                    HttpClient?.Dispose();

                disposedValue = true;
            }
        }

        public void Dispose()
            => Dispose(disposing: true);

        protected async Task<HttpResponseMessage> PostAsyncInternal(string url, HttpContent httpContent)
        {
            if (string.IsNullOrWhiteSpace(url))
                throw new ArgumentNullException(nameof(url));

            if (httpContent == null)
                throw new ArgumentNullException(nameof(httpContent));

            return await HttpClient.PostAsync(url, httpContent).ConfigureAwait(false);
        }

        protected async Task<HttpResponseMessage> GetAsyncInternal(string url, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(url, nameof(url));
            return await HttpClient.GetAsync(url, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Relative paths resolve against BaseAddress by standard URI rules, so the last segment of
        /// the base address is replaced unless it ends with a slash.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string operation, CancellationToken cancellationToken)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(operation, nameof(operation));

            return await GetAsyncInternal($"VehicleRegistrationService/VehicleRegistrationService/{operation:G}", cancellationToken).ConfigureAwait(false);
        }

        public abstract Task<HttpResponseMessage> PostAsync(string operation, string vehicleRequestInfo);
    }

    internal class GatewayVRSClient : DefaultHttpClient
    {
        internal GatewayVRSClient(string baseAddress, IUserAuthentication userAuthentication, IHttpClientFactory httpClientFactory)
            : base(baseAddress, userAuthentication, httpClientFactory)
        { }

        public override async Task<HttpResponseMessage> PostAsync(string operation, string vehicleRequestInfo)
        {
            HttpContent httpContent = null;

            if (string.IsNullOrWhiteSpace(operation))
                throw new ArgumentNullException(nameof(operation));

            if (string.IsNullOrWhiteSpace(nameof(vehicleRequestInfo)))
                throw new ArgumentNullException(nameof(vehicleRequestInfo));

            // The leading slash makes the path resolve from the host root and drops any path in
            // the base address. The content is disposed once the awaited response has arrived.
            using (httpContent = new StringContent(vehicleRequestInfo, System.Text.UTF8Encoding.UTF8, @"application/xml"))
            {
                return await PostAsyncInternal($"/CRSProxyService/VehicleRegistrationService/{operation:G}", httpContent).ConfigureAwait(false);
            }
        }
    }

    internal class VRSClient : DefaultHttpClient
    {
        internal VRSClient(string baseAddress, IUserAuthentication userAuthentication, IHttpClientFactory httpClientFactory)
            : base(baseAddress, userAuthentication, httpClientFactory)
        { }

        public override async Task<HttpResponseMessage> PostAsync(string operation, string vehicleRequestInfo)
        {
            HttpContent httpContent = null;

            if (string.IsNullOrWhiteSpace(operation))
                throw new ArgumentNullException(nameof(operation));

            if (string.IsNullOrWhiteSpace(nameof(vehicleRequestInfo)))
                throw new ArgumentNullException(nameof(vehicleRequestInfo));

            // Same body as the gateway client, but the path has no leading slash and so resolves
            // under the base address.
            using (httpContent = new StringContent(vehicleRequestInfo, System.Text.UTF8Encoding.UTF8, @"application/xml"))
            {
                return await PostAsyncInternal($"VehicleRegistrationService/VehicleRegistrationService/{operation:G}", httpContent).ConfigureAwait(false);
            }
        }
    }
}
