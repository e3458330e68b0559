/*
 * Entry point for callers: checks the address and version, then exposes the request methods
 * through the Numberplate property.
 */
using System;
using System.Net.Http;
using com.fennozo.ObneNex.Api;
using com.fennozo.ObneNex.Http;
using com.fennozo.ObneNex.Extensions;

namespace com.fennozo.ObneNex
{
    public class OCRServiceClient
    {
        private OCRServiceApi _api;

        public INumberplateApi Numberplate
        {
            get { return _api; }
        }

        /// <summary>
        /// A blank or whitespace address or version throws ArgumentNullException, and OCRServiceApi
        /// rejects a null httpClientFactory. Without userAuthentication, requests are sent with no
        /// credentials.
        /// </summary>
        public OCRServiceClient(IHttpClientFactory httpClientFactory, string baseAddress, string apiVersion,  IUserAuthentication userAuthentication = null)
        {
            if (string.IsNullOrWhiteSpace(baseAddress))
            {
                throw new ArgumentNullException(nameof(baseAddress));
            }
            if (string.IsNullOrWhiteSpace(apiVersion))
            {
                throw new ArgumentNullException(nameof(apiVersion));
            }
            _api = new OCRServiceApi(baseAddress, apiVersion, userAuthentication, httpClientFactory);
        }
    }
}
