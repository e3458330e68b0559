/*
 * Wraps an HttpClient bound to a base address, which one of four constructors builds and
 * configures: they check the address, choose whether the system proxy or a given proxy is used,
 * and may add a Basic Authorization header to every request. Three of the constructors reject
 * addresses that fail the scheme check or that isUnsafeHttpsAddress flags. The generic PostAsync
 * turns an object's public properties into form-urlencoded content and posts it to a path resolved
 * against the base address. The wrapped client lives until Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;


namespace com.fennozo.NorreNex.Http
{
    internal class DefaultHttpClient : IHttpClient, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Set by the first call to Dispose(bool) so that later calls do not dispose the client
        /// again.
        /// </summary>
        private bool disposedValue;

        #endregion Private Fields

        #region Protected Fields

        /// <summary>
        /// Assigned in every constructor and used by PostAsync and Dispose, so it is never null
        /// after construction.
        /// </summary>
        protected HttpClient HttpClient;

        #endregion Protected Fields

        #region Public Properties

        /// <summary>
        /// Only the four-argument constructor assigns this, and only when it receives a non-null
        /// value; the other constructors leave it null.
        /// </summary>
        public IUserAuthentication UserAuthentication { get; set; }

        #endregion Public Properties

        #region Private Methods

        private bool isUnsafeHttpsAddress(string address)
        {
            bool result = false;
            if (!string.IsNullOrWhiteSpace(address) && address.Length > 5 && address.ToLower().StartsWith("https"))
            {
                Regex reg = new Regex(@"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b");
                result = reg.Matches(address).Count > 0;

            }

            return result;

        }

        #endregion Private Methods

        #region Internal Constructors

        /// <summary>
        /// Checks only that the address is not blank; malformed text fails in the Uri constructor,
        /// and the default handler keeps its own proxy settings.
        /// </summary>
        internal DefaultHttpClient(string baseAddress)
        {
            if (string.IsNullOrWhiteSpace(baseAddress))
            {
                throw new ArgumentNullException(nameof(baseAddress));
            }

            HttpClient = new HttpClient();
            HttpClient.BaseAddress = new Uri(baseAddress);
        }

        internal DefaultHttpClient(string baseAddress, bool bypassSystemProxy)
        {
            HttpClientHandler clientHandler = null;
            Uri baseUri = null;
            if (string.IsNullOrWhiteSpace(baseAddress))
            {
                throw new ArgumentNullException(nameof(baseAddress));
            }

            // The prefix test also accepts "https", which is then passed to isUnsafeHttpsAddress.
            if (!baseAddress.ToLower().StartsWith("http"))
            {
                throw new FormatException(nameof(baseAddress));
            }

            if (isUnsafeHttpsAddress(baseAddress))
            {
                throw new FormatException(nameof(baseAddress));
            }

            baseUri = new Uri(baseAddress);

            clientHandler = new HttpClientHandler();
            if (bypassSystemProxy)
            {
                clientHandler.UseProxy = false;
            }
            else
            {
                clientHandler.UseProxy = true;
            }
            // Passing true makes the client dispose the handler when it is disposed itself.
            HttpClient = new HttpClient(clientHandler, true);
            HttpClient.BaseAddress = baseUri;
        }

        internal DefaultHttpClient(string baseAddress, string userName, string password)
        {
            if (!baseAddress.ToLower().StartsWith("http"))
            {
                throw new FormatException(nameof(baseAddress));
            }

            if (isUnsafeHttpsAddress(baseAddress))
            {
                throw new FormatException(nameof(baseAddress));
            }

            HttpClient = new HttpClient();
            // The header is added when either part is non-blank, so user "a" with an empty
            // password encodes "a:"; the values are not trimmed here.
            if (!string.IsNullOrWhiteSpace(userName) || !string.IsNullOrWhiteSpace(password))
            {
                HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userName}:{password}")));
            }
            HttpClient.BaseAddress = new Uri(baseAddress);
        }

        internal DefaultHttpClient(string baseAddress, IUserAuthentication userAuthentication, bool bypassSystemProxy, IRemoteServer proxyServer)
        {
            HttpClientHandler clientHandler = null;
            Uri baseUri = null;
            if (string.IsNullOrWhiteSpace(baseAddress))
            {
                throw new ArgumentNullException(nameof(baseAddress));
            }

            if (!baseAddress.ToLower().StartsWith("http"))
            {
                throw new FormatException(nameof(baseAddress));
            }

            if (isUnsafeHttpsAddress(baseAddress))
            {
                throw new FormatException(nameof(baseAddress));
            }

            baseUri = new Uri(baseAddress);

            clientHandler = new HttpClientHandler();
            if (bypassSystemProxy)
            {
                clientHandler.UseProxy = false;
            }
            else
            {
                clientHandler.UseProxy = true;
            }
            // A supplied proxy server turns proxy use back on even when bypassSystemProxy was
            // true; credentials are attached only if the server has an Authentication object.
            if (proxyServer != null)
            {
                clientHandler.UseProxy = true;
                clientHandler.Proxy = new WebProxy(proxyServer.Address) { Credentials = proxyServer.Authentication == null ? null : new NetworkCredential(proxyServer.Authentication.UserName, proxyServer.Authentication.Password) };
            }
            HttpClient = new HttpClient(clientHandler, true);
            HttpClient.BaseAddress = baseUri;
            if (userAuthentication != null)
            {
                UserAuthentication = userAuthentication;
                // Only a BasicUserAuthentication with both parts non-blank produces the header,
                // and both parts are trimmed first, so " bob " is sent as "bob".
                if (userAuthentication is BasicUserAuthentication && !string.IsNullOrWhiteSpace(userAuthentication.UserName) && !string.IsNullOrWhiteSpace(userAuthentication.Password))
                {
                    HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userAuthentication.UserName.Trim()}:{userAuthentication.Password.Trim()}")));
                }
            }
        }

        #endregion Internal Constructors

        #region Protected Methods

        /// <summary>
        /// Disposes the client only when called with disposing true, and only once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    HttpClient.Dispose();
                }

                disposedValue = true;
            }
        }

        #endregion Protected Methods

        #region Public Methods

        public void Dispose()
        {
            Dispose(true);
        }

        public System.Threading.Tasks.Task<HttpResponseMessage> PostAsync(string operation, string request)
        {
            // This overload always throws; use the generic overload to post form data.
            throw new NotSupportedException();
        }

        public System.Threading.Tasks.Task<HttpResponseMessage> PostAsync<T>(string operation, T value)
        {
            // The operation is resolved against BaseAddress, so it may be a relative path.
            HttpContent content = getFormUrlEncodedContent(value);
            return HttpClient.PostAsync(operation, content);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Reads every public instance property by reflection and uses its name as the key and
        /// ToString() as the value, dropping null values, so an object with Id = 5 and Name = null
        /// is posted as "Id=5".
        /// </summary>
        private FormUrlEncodedContent getFormUrlEncodedContent(object obj) => new FormUrlEncodedContent(
                                                                                  obj.GetType().GetProperties()
                                                                                      .Select(prop => new KeyValuePair<string, string>(prop.Name, prop.GetValue(obj, null)?.ToString()))
                                                                                      .Where(p => p.Value != null));

        #endregion Private Methods
    }
}
