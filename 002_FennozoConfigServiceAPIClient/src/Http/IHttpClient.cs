/*
 * Abstraction over the two HttpClient calls ConfigServiceApi makes: a relative GET and a raw send.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace com.fennozo.CallaLin.Http
{
    public interface IHttpClient
    {
        Task<HttpResponseMessage> GetAsync(string operation);
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage, HttpCompletionOption option);
    }
}
