using System;
using com.fennozo.DrasaZo.Http;

namespace com.fennozo.DrasaZo
{
    /// <summary>
    /// A builder used to create an instance of a <see cref="DrasaZoClient">DrasaZoClient</see>.
    /// 
    /// Construction of the instance requires to set the download server url and, optionally, its credentials
    /// via <see cref="DrasaZoClientBuilder.SetDownloadServer(string, string, string)">SetDownloadServer</see>.
    /// </summary>
    public class DrasaZoClientBuilder
    {
        /// <summary>
        /// Null until SetDownloadServer runs; Build refuses to continue while it is still null.
        /// </summary>
        internal IRemoteServer _downloadServer;

        /// <summary>
        /// Sets the address, user name and password to be used when connecting to the download server.
        /// </summary>
        /// <param name="address">The address of the server.</param>
        /// <param name="userName">The username to authenticate with.</param>
        /// <param name="password">The user password to authenticate with.</param>
        /// <returns>The current instance of a <see cref="DrasaZoClientBuilder"/>.</returns>
        public DrasaZoClientBuilder SetDownloadServer(string address, string userName = null, string password = null)
        {
            // Credentials are used only when both are non-blank; if either one is blank, the
            // server is set up without authentication.
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
            {
                _downloadServer = new RemoteServer(address);
                return this;
            }

            _downloadServer = new RemoteServer(address, new BasicUserAuthentication(userName, password));

            return this;
        }

        /// <summary>
        /// Build the instance of <see cref="DrasaZoClient">DrasaZoClient</see> with the values set via the builder methods.
        /// </summary>
        /// <exception cref="InvalidOperationException">The download server is not set.</exception>
        /// <returns>An instance of <see cref="DrasaZoClient">DrasaZoClient</see>.</returns>
        public DrasaZoClient Build()
        {
            if (_downloadServer == null)
            {
                throw new InvalidOperationException("downloadServer is not set.");
            }

            // Each call creates a new client with its own HttpClient. A blank address is only
            // rejected here, by the DefaultHttpClient constructor.
            return new DrasaZoClient(new DefaultHttpClient(_downloadServer.Address, _downloadServer.Authentication));
        }
    }
}
