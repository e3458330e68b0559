/*
 * Generic base for fluent HTTP client builders, where each subclass passes itself as
 * THttpClientBuilder.
 */
namespace com.fennozo.BriviDex.Http
{
    internal abstract class HttpClientBuilder<THttpClient, THttpClientBuilder>
        where THttpClient : IHttpClient
        where THttpClientBuilder : HttpClientBuilder<THttpClient, THttpClientBuilder>
    {
        protected THttpClientBuilder _builderInstance = null;

        internal HttpClientBuilder()
        {
            // This cast fails unless the subclass is its own THttpClientBuilder.
            _builderInstance = (THttpClientBuilder)this;
        }

        internal abstract THttpClient Build();
    }
}
