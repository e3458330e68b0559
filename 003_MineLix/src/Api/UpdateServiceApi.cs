/*
 * Implements the update-service queries. Each public method pairs a relative endpoint with its
 * filter object and hands them to GetAsync. GetAsync builds the query path with PathBuilder, sends
 * a GET through the shared IHttpClient, and either unwraps the JSON Data envelope into T or throws
 * the exception built by CreateException. The non-generic overloads only fix T to the matching
 * view model.
 */
using com.fennozo.MineLix.Api.Exceptions;
using com.fennozo.MineLix.Api.Responses;
using com.fennozo.MineLix.Extensions;
using com.fennozo.MineLix.Http;
using com.fennozo.UpdateBusinessEntities;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.MineLix.Api
{
    internal class UpdateServiceApi : ICRSUpdateConfig 
    {
        /// <summary>
        /// Created once in the constructor and used for every request, so the base address, version
        /// header, timeout and authentication are fixed from then on.
        /// </summary>
        private IHttpClient _client { get; }

        /// <summary>
        /// A null httpClientFactory makes DefaultHttpClient throw ArgumentNullException here.
        /// </summary>
        internal UpdateServiceApi(string baseAddress, string apiVersion, IUserAuthentication userAuthentication, IHttpClientFactory httpClientFactory)
        {
            _client = new DefaultHttpClient(baseAddress, apiVersion, userAuthentication, httpClientFactory);
        }

        #region Methods
        /// <summary>
        /// For example, a ConfigFilter with one non-null property becomes
        /// "Update/LatestAvailableConfig/?name=value", resolved against the client's base address.
        /// </summary>
        public Task<T> GetLatestAvailableCRSUpdateConfigAsync<T>(ConfigFilter configFilter,
                                                                            CancellationToken ct)
        {
            return this.GetAsync<T>("Update/LatestAvailableConfig", ct, new RequestOptions { CustomData = configFilter });
        }

        public Task<ConfigResultViewModel> GetLatestAvailableCRSUpdateConfigAsync(ConfigFilter configFilter,
                                                                            CancellationToken ct)
        {
            return this.GetLatestAvailableCRSUpdateConfigAsync<ConfigResultViewModel>(configFilter, ct);
        }
        #endregion

        #region CRS_Update

        public Task<T> GetAvailableUpdatesAsync<T>(VehicleFilterData vehicleFilter,
                                                                            CancellationToken ct)
        {
            return this.GetAsync<T>("Update/AvailableUpdates", ct, new RequestOptions { CustomData = vehicleFilter });
        }

        /// <summary>
        /// Delegates to the generic form with AvailableUpdateViewModel as T.
        /// </summary>
        public Task<AvailableUpdateViewModel> GetAvailableUpdatesAsync(VehicleFilterData vehicleFilter,
                                                                            CancellationToken ct)
        {
            return this.GetAvailableUpdatesAsync<AvailableUpdateViewModel>(vehicleFilter, ct);
        }

        public Task<AvailableSoftwareUpdateViewModel> GetAvailableSoftwareUpdateAsync(SoftwareUpdateFilter softwareUpdateFilter,
                                                                            CancellationToken ct)
        {
            return this.GetAvailableSoftwareUpdateAsync<AvailableSoftwareUpdateViewModel>(softwareUpdateFilter,
                                                                        ct);
        }

        public Task<T> GetAvailableSoftwareUpdateAsync<T>(SoftwareUpdateFilter softwareUpdateFilter,
                                                                            CancellationToken ct)
        {
            return this.GetAsync<T>("Update/AvailableSoftwareUpdate", ct, new RequestOptions { CustomData = softwareUpdateFilter });
        }

        #endregion

        /// <summary>
        /// With null requestOptions the path only gains a trailing slash. The body is fully read
        /// inside the using block before the response is disposed. A success with an empty body or
        /// a null Data yields default(T).
        /// </summary>
        private async Task<T> GetAsync<T>(string path, CancellationToken ct, RequestOptions requestOptions = null)
        {
            string requestPath = PathBuilder.BuildPath(path, requestOptions);

            using (HttpResponseMessage response = await _client.GetAsync(requestPath, ct).ConfigureAwait(false))
            {
                // Any status outside 200 to 299 is turned into a typed exception and thrown here.
                if (!response.IsSuccessStatusCode)
                    throw await CreateException(response);

                return await response.Content.ReadAsync<T>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Builds, but does not throw, the exception for a failed response; GetAsync throws it.
        /// </summary>
        private async Task<Exception> CreateException(HttpResponseMessage responseMessage)
        {
            ErrorResponse errorResponse = null;

            // The body is parsed only when its media type contains "json", and through the Data
            // envelope. The message is therefore taken from the object under Data, and any other
            // body leaves errorMessage empty.
            if (responseMessage.Content.Headers.ContentType?.MediaType?.Contains("json") == true)
                errorResponse = await responseMessage.Content.ReadAsync<ErrorResponse>().ConfigureAwait(false);

            string requestUrl = responseMessage.RequestMessage.RequestUri.ToString();
            // The raw body is kept on the exception whatever its format, alongside the request
            // URL.
            string responseContent = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);

            string errorMessage = string.Empty;
            if (errorResponse != null)
                errorMessage = errorResponse.Message;

            int statusCode = (int)responseMessage.StatusCode;

            // Four statuses map to dedicated subclasses and every other failure, such as 404 or
            // 403, becomes a plain ServiceException. In each case a non-blank server message wins,
            // otherwise the matching Constants text is used.
            switch (responseMessage.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    // Passing statusCode explicitly overrides the value the subclass constructor
                    // preset; here the two are equal.
                    return ServiceException.Create<BadRequestException>(!string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_BAD_REQUEST_EXCEPTION, requestUrl, responseContent, null, statusCode);
                case HttpStatusCode.Unauthorized:
                    return ServiceException.Create<UnauthorizedException>(!string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_AUTHORISATION_EXCEPTION, requestUrl, responseContent, null, statusCode);
                case HttpStatusCode.InternalServerError:
                    return ServiceException.Create<InternalServerException>(!string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_INTERNAL_SERVER_EXCEPTION, requestUrl, responseContent, null, statusCode);
                case HttpStatusCode.ServiceUnavailable:
                    return ServiceException.Create<UnavailableException>(!string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_UNAVAILABLE_EXCEPTION, requestUrl, responseContent, null, statusCode);
                default:
                    // Built directly and records the actual status, for example 404, through the
                    // internal setters.
                    return new ServiceException(!string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_DEFAULT_EXCEPTION)
                    {
                        RequestUrl = requestUrl,
                        HttpStatusCode = statusCode,
                        ResponseContent = responseContent
                    };
            }
        }
    }
}
