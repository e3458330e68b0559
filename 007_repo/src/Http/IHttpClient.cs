/*
 * HTTP abstraction used by DownloadApi, which calls SetRange before requests and relies on that
 * range applying to the following DownloadDataAsync calls.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.DrasaZo.Http
{
    public interface IHttpClient : IDisposable
    {
        Task<HttpResponseMessage> DownloadDataAsync(string url, CancellationToken cancellationToken);

        Task<HttpResponseMessage> GetAsync(string method, CancellationToken cancellationToken);

        Task<HttpResponseMessage> PostAsync(string requestUri, object value, CancellationToken cancellationToken);

        void SetRange(long from, long to);
    }
}
