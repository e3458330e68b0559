using com.fennozo.ConfigBusinessEntities;
using com.fennozo.CallaLin.Api.Exceptions;
using com.fennozo.CallaLin.Api.Responses;
using com.fennozo.CallaLin.Extensions;
using com.fennozo.CallaLin.Http;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace com.fennozo.CallaLin.Api
{

    /// <summary>
    /// Implements the predefined CRS configuration API over a single HTTP client. Every non-success
    /// status becomes a ServiceException or one of its subtypes.
    /// </summary>
    internal class ConfigServiceApi : IPredefinedCRSConfigApi
    {
        private IHttpClient _client { get; }

        internal ConfigServiceApi(string baseAddress, string apiVersion, IUserAuthentication userAuthentication, IHttpClientFactory httpClientFactory)
        {
            // The base address, version header, basic authentication and five-second timeout are
            // fixed here. They are shared by every request this instance sends.
            _client = new DefaultHttpClient(
                baseAddress,
                apiVersion,
                userAuthentication,
                httpClientFactory);
        }

        // Generic Http GET request
        private async Task<T> GetAsync<T>(string path, RequestOptions requestOptions = null)
        {
            // The path is relative to the client's base address. The filter's properties are
            // appended as query parameters.
            string requestPath = PathBuilder.BuildPath(path, requestOptions);
            using (HttpResponseMessage response = await _client.GetAsync(requestPath).ConfigureAwait(false))
            {
                // Any non-2xx status throws. The body is deserialized into T only on success.
                if (!response.IsSuccessStatusCode)
                {
                    // This is awaited inside the using block, so the response content can still be
                    // read while the exception is built.
                    throw await CreateException(response);
                }
                return await response.Content.ReadAsync<T>().ConfigureAwait(false);
            }
        }

        // Check if the connection to the service is possible
        private async Task<bool> IsReachable()
        {
            bool isReachable = false;
            try
            {
                // With no RequestUri, the request targets the client's BaseAddress itself.
                // ResponseHeadersRead completes once the headers arrive, without waiting for the
                // body.
                using (HttpResponseMessage response = await _client.SendAsync(new HttpRequestMessage { Method = HttpMethod.Get }, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        isReachable = true;
                    }
                }
            }
            catch
            {
                // Any failure, such as a timeout, a refused connection or a name resolution error,
                // is reported as false rather than thrown.
                isReachable = false;
            }
            return isReachable;
        }


        // Creates the exception matching the failed response
        private async Task<Exception> CreateException(HttpResponseMessage responseMessage)
        {
            string requestUrl = string.Empty;
            string responseContent = string.Empty;
            string errorMessage = string.Empty;
            int status = (int)responseMessage.StatusCode;

            // Retrieves the error message from the service
            ErrorResponse errorResponse = null;
            // The body is parsed as ErrorResponse only when the media type contains "json", for
            // example "application/json". Otherwise the message falls back to a constant.
            if (responseMessage.Content.Headers.ContentType?.MediaType?.Contains("json") == true)
            {
                errorResponse = await responseMessage.Content.ReadAsync<ErrorResponse>().ConfigureAwait(false);
            }

            requestUrl = responseMessage.RequestMessage.RequestUri.ToString();
            // The raw body is kept on the exception whatever its content type.
            responseContent = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (errorResponse != null)
            {
                errorMessage = errorResponse.Message;
            }

            // Only 400, 401, 500 and 503 get dedicated types. Any other status, for example 404,
            // becomes a plain ServiceException that carries the numeric status. In every branch, a
            // blank service message falls back to the matching Constants text.
            switch (status)
            {
                case (int)HttpStatusCode.BadRequest:
                    return ServiceException.Create<BadRequestException>(!string.IsNullOrWhiteSpace(errorMessage) ? errorMessage: Constants.MSG_BAD_REQUEST_EXCEPTION, requestUrl, responseContent);
                case (int)HttpStatusCode.Unauthorized:
                    return ServiceException.Create<UnauthorizedException>(!string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_AUTHORISATION_EXCEPTION, requestUrl, responseContent);
                case (int)HttpStatusCode.InternalServerError:
                    return ServiceException.Create<InternalServerException>(!string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_INTERNAL_SERVER_EXCEPTION, requestUrl, responseContent);
                case (int)HttpStatusCode.ServiceUnavailable:
                    return ServiceException.Create<UnavailableException>(!string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_UNAVAILABLE_EXCEPTION, requestUrl, responseContent);
                default:
                    // The status is set here because the base type has no default status.
                    return new ServiceException(!string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_DEFAULT_EXCEPTION)
                    {
                        RequestUrl = requestUrl,
                        HttpStatusCode = status,
                        ResponseContent = responseContent
                    };
            };
        }

        /// <summary>
        /// Returns the predefined CRS configuration.
        /// </summary>
        /// <param name="configFilter">Object to filter the predefined CRS configuration.</param>
        /// <returns></returns>
        [Obsolete("RetrieveLatestAvailablePredefinedCRSConfig is deprecated, please use RetrieveLatestAvailablePredefinedCRSConfigAsync instead", false)]
        public Task<PredefinedCRSConfigurationViewModel> RetrieveLatestAvailablePredefinedCRSConfig(CRSConfigFilter configFilter)
        {
            // Delegates to the generic overload with the view model as the result type.
            return RetrieveLatestAvailablePredefinedCRSConfig<PredefinedCRSConfigurationViewModel>(configFilter);
        }

        /// <summary>
        /// Returns the predefined CRS configuration.
        /// </summary>
        /// <param name="configFilter">Object to filter the predefined CRS configuration.</param>
        /// <typeparam name="T">PredefinedCRSConfigurationViewModel used to filter the predefined CRS configuration.</typeparam>
        /// <returns></returns>
        [Obsolete("RetrieveLatestAvailablePredefinedCRSConfig<T> is deprecated, please use RetrieveLatestAvailablePredefinedCRSConfigAsync<T> instead", false)]
        public Task<T> RetrieveLatestAvailablePredefinedCRSConfig<T>(CRSConfigFilter configFilter)
        {
            // Same endpoint and query as the Async variant.
            return GetAsync<T>("Config/LatestAvailableCRSConfig", new RequestOptions() { CustomData = configFilter });
        }

        /// <summary>
        /// Returns the predefined CRS configuration.
        /// </summary>
        /// <param name="configFilter">Object to filter the predefined CRS configuration.</param>
        /// <returns>PredefinedCRSConfigurationViewModel used to filter the predefined CRS configuration.</returns>
        public Task<PredefinedCRSConfigurationViewModel> RetrieveLatestAvailablePredefinedCRSConfigAsync(CRSConfigFilter configFilter)
        {
            return RetrieveLatestAvailablePredefinedCRSConfigAsync<PredefinedCRSConfigurationViewModel>(configFilter);
        }

        /// <summary>
        /// Returns the predefined CRS configuration.
        /// </summary>
        /// <param name="configFilter">Object to filter the predefined CRS configuration.</param>
        /// <typeparam name="T">object type</typeparam>
        /// <returns>Type used to filter the predefined CRS configuration.</returns>
        public Task<T> RetrieveLatestAvailablePredefinedCRSConfigAsync<T>(CRSConfigFilter configFilter)
        {
            return GetAsync<T>("Config/LatestAvailableCRSConfig", new RequestOptions() { CustomData = configFilter });
        }

        /// <summary>
        /// Returns true if the service is available and returns false when it is not available or it is not reachable.
        /// </summary>
        /// <returns></returns>
        public Task<bool> IsReachableAsync()
        {
            // Network failures give false instead of an exception.
            return IsReachable();
        }
    }
}
