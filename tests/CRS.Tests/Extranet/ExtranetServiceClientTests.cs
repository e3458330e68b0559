using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using com.fennozo.NorreNex;
using com.fennozo.NorreNex.Models.Builders;

namespace CRS.Tests.Extranet;

public class ExtranetServiceClientTests
{
    /// <summary>
    /// The system proxy is a listener here that counts the connections it gets; local addresses pass it by, so the
    /// other tests keep reaching the stand-ins while it is set.
    /// </summary>
    [Fact]
    public async Task BypassSystemProxy_SendsTheRequestPastTheSystemProxy()
    {
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        var connections = 0;
        _ = Task.Run(async () =>
        {
            while (true)
            {
                using var connection = await proxy.AcceptTcpClientAsync();
                Interlocked.Increment(ref connections);
                await connection.GetStream().WriteAsync("HTTP/1.1 503 Service Unavailable\r\nContent-Length: 0\r\n\r\n"u8.ToArray());
            }
        });
        var systemProxy = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{((IPEndPoint)proxy.LocalEndpoint).Port}") { BypassProxyOnLocal = true };
        try
        {
            using var client = new ExtranetServiceClientBuilder().SetServer("http://extranet.invalid/").SetBypassSystemProxy(true).Build();

            await Assert.ThrowsAnyAsync<Exception>(() => client.OnlineEdition.AuthenticateAsync("user", "password",
                new AccountInfoRequestBuilder().SetIdentificationCode("ABCD1234").SetPassword("password").Build()));

            Assert.Equal(0, connections);
        }
        finally
        {
            HttpClient.DefaultProxy = systemProxy;
            proxy.Stop();
        }
    }
}
