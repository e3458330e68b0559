using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Sentry;

namespace com.fennozo.CRS.Windows.Extension; 

internal static class HttpClientBuilderExtensions
{
    /// <summary>
    /// UseProxy with a null Proxy makes the handler use the system default proxy. The client name
    /// must match the one requested in CreateClientWithAuthAndProxy.
    /// </summary>
    public static IServiceCollection AddHttpClientWithProxy(this IServiceCollection serviceCollection) =>
        serviceCollection
            .AddHttpClient("with-proxy-support")
            .ConfigurePrimaryHttpMessageHandler( () => new HttpClientHandler { UseProxy = true, Proxy = null } )
            .AddHttpMessageHandler<SentryHttpMessageHandler>()
            .Services;
    
    // Same as above, but as an extension for IHttpClientBuilder, so we can use it when there are multiple
    // HttpClients, and we sometimes need to set a proxy and other times not.
    public static IHttpClientBuilder UseSystemProxyServer(this IHttpClientBuilder builder) =>
        builder.ConfigurePrimaryHttpMessageHandler( () => new HttpClientHandler { UseProxy = true, Proxy = null } );
}
