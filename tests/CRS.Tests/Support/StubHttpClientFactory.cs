using System.Net.Http;

namespace CRS.Tests.Support;

/// <summary>An <see cref="IHttpClientFactory"/> whose clients are answered by <paramref name="respond"/> instead of a server.</summary>
public sealed class StubHttpClientFactory(Func<HttpRequestMessage, Task<HttpResponseMessage>> respond) : IHttpClientFactory
{
    private readonly Handler _handler = new(respond);

    /// <summary>
    /// All clients share one handler, so disposing a client must not dispose it. The name is
    /// ignored, and every client answers the same way.
    /// </summary>
    public HttpClient CreateClient(string name) => new(_handler, disposeHandler: false);

    private sealed class Handler(Func<HttpRequestMessage, Task<HttpResponseMessage>> respond) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) => respond(request);
    }
}
