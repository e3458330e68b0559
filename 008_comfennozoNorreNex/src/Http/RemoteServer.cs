/*
 * Immutable server description: both constructors reject blank addresses. The one-argument form
 * leaves Authentication null, and DefaultHttpClient then sends no credentials.
 */
using System;

namespace com.fennozo.NorreNex.Http
{
    internal class RemoteServer : IRemoteServer
    {
        #region Public Constructors

        public RemoteServer(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                throw new ArgumentNullException(nameof(address));
            }
            Address = address;
        }
        public RemoteServer(string address, IUserAuthentication authentication)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                throw new ArgumentNullException(nameof(address));
            }
            Address = address;
            Authentication = authentication;
        }
        #endregion Public Constructors

        #region Public Properties

        public string Address { get; private set; }
        /// <summary>
        /// Getter-only, so only a constructor can set it. The scheme and IP checks on Address
        /// happen later, in DefaultHttpClient.
        /// </summary>
        public IUserAuthentication Authentication { get;  }

        #endregion Public Properties
    }
}
