/*
 * Posting abstraction that lets OCRServiceApi pick JSON or multipart encoding per path; callers
 * dispose the returned response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.ObneNex.Http
{
	public interface IHttpClient
	{
        Task<HttpResponseMessage> PostAsync<T>(string operation, T value);
        Task<HttpResponseMessage> PostAsync<T>(string operation, T value, CancellationToken cancellationToken);
    }
}
