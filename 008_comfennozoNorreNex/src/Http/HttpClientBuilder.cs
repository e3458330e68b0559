/*
 * Base for fluent HTTP client builders, using the self-referencing generic pattern. The
 * constructor casts this to THttpClientBuilder once, so inherited setters return the derived
 * builder and calls can chain into derived methods. The cast throws InvalidCastException unless
 * each subclass names itself as THttpClientBuilder. Subclasses read the stored settings in Build.
 */
namespace com.fennozo.NorreNex.Http
{
    internal abstract class HttpClientBuilder<THttpClient, THttpClientBuilder>
        where THttpClient : IHttpClient
        where THttpClientBuilder : HttpClientBuilder<THttpClient, THttpClientBuilder>
    {
        #region Protected Fields

        protected THttpClientBuilder _builderInstance;

        #endregion Protected Fields

        #region Protected Properties

        protected bool _bypassSystemProxy { get; private set; }

        protected IRemoteServer _proxyServer { get; private set; }

        #endregion Protected Properties

        #region Internal Constructors

        internal HttpClientBuilder()
        {
            _builderInstance = (THttpClientBuilder)this;


        }

        #endregion Internal Constructors

        #region Internal Methods

        internal abstract THttpClient Build();

        #endregion Internal Methods

        #region Public Methods

        public virtual THttpClientBuilder SetBypassSystemProxy(bool bypassSystemProxy)
        {
            _bypassSystemProxy = bypassSystemProxy;
            return _builderInstance;
        }

        public virtual THttpClientBuilder SetProxy(IRemoteServer proxyServer)
        {
            _proxyServer = proxyServer;
            return _builderInstance;
        }

        #endregion Public Methods
    }
}
