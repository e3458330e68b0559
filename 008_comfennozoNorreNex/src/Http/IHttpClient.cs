/*
 * Transport contract for the service API: it posts to operation paths and exposes the credentials
 * the API reads for app store authentication. Implementations are disposable.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace com.fennozo.NorreNex.Http
{
    public interface IHttpClient : IDisposable
    {
        #region Public Properties

        IUserAuthentication UserAuthentication { get; set; }
        #endregion Public Properties

        #region Public Methods

        Task<HttpResponseMessage> PostAsync(string operation, string request);

        Task<HttpResponseMessage> PostAsync<T>(string operation, T value);

        #endregion Public Methods
    }
}
