/*
 * Public entry point. It validates the base address and API version, then builds the API object,
 * which creates its HTTP client at once.
 */
using com.fennozo.MineLix.Api;
using com.fennozo.MineLix.Http;
using System;
using System.Net.Http;

namespace com.fennozo.MineLix
{
    public class UpdateServiceClient
    {
        UpdateServiceApi _api;

        /// <summary>
        /// Exposes the internal UpdateServiceApi only through its ICRSUpdateConfig contract.
        /// </summary>
        public ICRSUpdateConfig CrsUpdate
        {
            get
            { return _api; }
        }

        /// <summary>
        /// A null or blank baseAddress or apiVersion throws ArgumentNullException. Leaving
        /// userAuthentication null sends requests without an Authorization header.
        /// </summary>
        public UpdateServiceClient(IHttpClientFactory httpClientFactory, string baseAddress, string apiVersion, IUserAuthentication userAuthentication = default)
        {
            if (string.IsNullOrWhiteSpace(baseAddress))
                throw new ArgumentNullException("baseAddress");

            if (string.IsNullOrWhiteSpace(apiVersion))
                throw new ArgumentNullException("apiVersion");

            _api = new UpdateServiceApi(baseAddress, apiVersion, userAuthentication, httpClientFactory);
        }
    }
}
