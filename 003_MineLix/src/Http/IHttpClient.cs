/*
 * Minimal GET abstraction that UpdateServiceApi sends requests through.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.MineLix.Http
{
    public interface IHttpClient
    {
        Task<HttpResponseMessage> GetAsync(string operation, CancellationToken ct);
    }
}
