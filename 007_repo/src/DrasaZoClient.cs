using System;
using com.fennozo.DrasaZo.Api;
using com.fennozo.DrasaZo.Http;

namespace com.fennozo.DrasaZo
{
    /// <summary>
    /// Client for the DrasaZo update server: downloads data files and checks for database updates.
    /// 
    /// The available APIs are exposed via public properties.
    /// </summary>
    public class DrasaZoClient : IDisposable
    {
        private bool disposedValue;

        private readonly DownloadApi _api;

        /// <summary>
        /// Both properties return the same DownloadApi instance, so they share one HTTP client and
        /// its range state.
        /// </summary>
        public IDataApi Data
        {
            get { return _api; }
        }

        public IDbApi Database
        {
            get { return _api; }
        }

        /// <summary>
        /// Takes ownership of httpClient. Disposing this object disposes the API and, through it,
        /// the HTTP client.
        /// </summary>
        internal DrasaZoClient(IHttpClient httpClient)
        {
            _api = new DownloadApi(httpClient);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _api?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
