/*
 * Builds a client for an extranet service: the builder records a server address, optional form
 * credentials and a proxy-bypass flag, and Build turns them into an HTTP client wrapped in one API
 * object. SetServer must be called before Build. Both service properties return that one object,
 * and disposing the client disposes it.
 */
using com.fennozo.NorreNex.Api;
using com.fennozo.NorreNex.Http;
using System;

namespace com.fennozo.NorreNex
{

    public class ExtranetServiceClient: IDisposable
    {
        /// <summary>
        /// OnlineEdition and AppStore both return _api, so they are two views of the same object.
        /// </summary>
        public IOnlineEditionServiceApi OnlineEdition { get { return _api; } }

        public IAppStoreServiceApi AppStore { get { return _api; } }
        private ExtranetServiceApi _api; 

        public ExtranetServiceClient(IHttpClient httpClient)
        {
            _api = new ExtranetServiceApi(httpClient);
        }


        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // Once the flag is set, later Dispose calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _api?.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }

    public class ExtranetServiceClientBuilder
    {
        
        internal IRemoteServer _extranetServer;
        private bool _bypassSystemProxy;

        public ExtranetServiceClientBuilder SetBypassSystemProxy(bool viaProxy)
        { 
            _bypassSystemProxy = viaProxy;
            return this;
        }

        public ExtranetServiceClientBuilder SetServer(string address, string userName, string password)
        {
            // If either credential is null, empty or whitespace, both are dropped, so a user name
            // with a blank password gives a server without FormAuthentication.
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
            {
                _extranetServer = new RemoteServer(address);
                return this;
            }
            _extranetServer = new RemoteServer(address, new FormAuthentication(userName, password));
            return this;
        }

        public ExtranetServiceClientBuilder SetServer(string address)
        {
            _extranetServer = new RemoteServer(address);
            return this;
        }

        public ExtranetServiceClient Build() { 
            // Fails when neither SetServer overload has run; the proxy flag stays false if never
            // set.
            if(_extranetServer == null)
            {
                throw new InvalidOperationException("extranetServer is not set.");
            }
            return new ExtranetServiceClient(new ExtranetServiceClientHttpBuilder()
                .SetBaseServer(_extranetServer)
                .SetBypassSystemProxy(_bypassSystemProxy)
                .Build());

        }

    }

}
