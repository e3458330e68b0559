/*
 * Holds a non-blank server address and, with the second constructor, credentials. The one-argument
 * constructor leaves Authentication null, which DefaultHttpClient treats as no Authorization
 * header.
 */
using System;

namespace com.fennozo.BriviDex.Http
{
    internal class RemoteServer : IRemoteServer
    {
        public string Address { get; private set; }

        public IUserAuthentication Authentication { get; }

        public RemoteServer(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                throw new ArgumentNullException(nameof(address));

            Address = address;
        }

        public RemoteServer(string address, IUserAuthentication authentication)
        {
            if (string.IsNullOrWhiteSpace(address))
                throw new ArgumentNullException(nameof(address));

            Address = address;
            Authentication = authentication;
        }
    }
}
