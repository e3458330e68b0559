/*
 * Sends OCR requests and turns the replies into result models or typed exceptions. Each public
 * call posts to a fixed relative path through PostAsync, which gets a fresh IHttpClient from
 * GetHttpClient. A success reply is unwrapped from its Data envelope by ReadAsync. Any other
 * status goes through CreateException, which maps 400, 401, 413, 500 and 503 to their own
 * ServiceException subclasses. Fields never change after construction.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using com.fennozo.ObneNex.Http;
using com.fennozo.ObneNex.Extensions;
using com.fennozo.ObneNex.Api.Exceptions;
using com.fennozo.ObneNex.Api.Responses;
using com.fennozo.CRSOCRSBusinessEntities;
using com.fennozo.CRSGlobals;

namespace com.fennozo.ObneNex.Api
{
    internal class OCRServiceApi : INumberplateApi
    {
        private readonly string _baseAddress;
        private readonly string _apiVersion;
        private readonly IUserAuthentication _userAuthentication;
        private readonly IHttpClientFactory _httpClientFactory;

        /// <summary>
        /// baseAddress, apiVersion and httpClientFactory must not be null. userAuthentication may
        /// be null, and then requests carry no Authorization header.
        /// </summary>
        public OCRServiceApi(string baseAddress, string apiVersion, IUserAuthentication userAuthentication, IHttpClientFactory httpClientFactory)
        {
            _baseAddress = baseAddress ?? throw new ArgumentNullException(nameof(baseAddress));
            _apiVersion = apiVersion ?? throw new ArgumentNullException(nameof(apiVersion));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            _userAuthentication = userAuthentication;
        }

        /// <summary>
        /// Returns the Data payload of a success reply as T, or default(T) when the body is empty
        /// or has no Data. A non-success status throws the exception built by CreateException.
        /// </summary>
        private async Task<T> PostAsync<T>(string path, Object value)
        {
            using (var response = await GetHttpClient(path).PostAsync(path, value))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw await CreateException(response);
                }
                return await response.Content.ReadAsync<T>().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Same flow as the overload above, but the token is passed to the underlying post so a
        /// cancelled call ends early.
        /// </summary>
        private async Task<T> PostAsync<T>(string path, Object value, CancellationToken cancellationToken)
        {
            using (var response = await GetHttpClient(path).PostAsync(path, value, cancellationToken))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw await CreateException(response);
                }
                return await response.Content.ReadAsync<T>().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Builds, but does not throw, the exception for a failed reply. The text comes from the
        /// error body when it has a message, otherwise from the matching Constants text.
        /// </summary>
        private async Task<Exception> CreateException(HttpResponseMessage responseMessage)
        {
            var errorMessage = string.Empty;
            
            var status = (int)responseMessage.StatusCode;
            
            ErrorResponse errorResponse =null;

            // Only JSON media types are parsed, e.g. application/problem+json qualifies, while a
            // text/html error page leaves errorResponse null.
            if (responseMessage.Content.Headers.ContentType?.MediaType?.Contains("json") == true)
            {
                 // ReadAsync unwraps the Data envelope, so the message must sit at Data.Message. A
                 // top-level Message with no Data yields null, and the fallback text is used.
                 errorResponse = await responseMessage.Content.ReadAsync<ErrorResponse>().ConfigureAwait(false);
            }
            var requestUrl = responseMessage.RequestMessage.RequestUri.ToString();

            // The raw body is kept on the exception whatever its media type.
            var responseContent = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (errorResponse != null)
            {
                errorMessage = errorResponse.Message;
            }

            // Example: a 413 reply without a message becomes a PayloadTooLargeException with
            // MSG_PAYLOAD_TOO_LARGE_EXCEPTION and HttpStatusCode 413 from its constructor.
            switch (status)
            {
                case 400:
                    return ServiceException.Create<BadRequestException>(
                        message: !string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_BAD_REQUEST_EXCEPTION,
                        requestUrl: requestUrl,
                        responseContent: responseContent
                    );

                case 401:
                    return ServiceException.Create<UnauthorizedException>(
                        message: !string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_AUTHORISATION_EXCEPTION,
                        requestUrl: requestUrl,
                        responseContent: responseContent
                    );
                case 413:
                    return ServiceException.Create<PayloadTooLargeException>(
                        message: !string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_PAYLOAD_TOO_LARGE_EXCEPTION,
                        requestUrl: requestUrl,
                        responseContent: responseContent
                    );
                case 500:
                    return ServiceException.Create<InternalServerException>(
                        message: !string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_INTERNAL_SERVER_EXCEPTION,
                        requestUrl: requestUrl,
                        responseContent: responseContent
                    );
                case 503:
                    return ServiceException.Create<UnavailableException>(
                        message: !string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_UNAVAILABLE_EXCEPTION,
                        requestUrl: requestUrl,
                        responseContent: responseContent
                    );

                // Any other status, e.g. 404 or 502, becomes a plain ServiceException with the
                // status set here, because the base class presets none.
                default:
                    return new ServiceException(!string.IsNullOrWhiteSpace(errorMessage) ? errorMessage : Constants.MSG_DEFAULT_EXCEPTION)
                    {
                        RequestUrl = requestUrl,
                        HttpStatusCode = status,
                        ResponseContent = responseContent
                    };
            }
        }
        /// <summary>
        /// Creates a new client for each call. Only the exact path Numberplate/Recognise gets
        /// multipart encoding; every other path gets a JSON body.
        /// </summary>
        private IHttpClient GetHttpClient(string path)
        {
            if (path.Equals("Numberplate/Recognise"))
            {
                return new MultipartFormHttpClient(_baseAddress, _apiVersion, _userAuthentication, _httpClientFactory);
            }
            return new DefaultHttpClient(_baseAddress, _apiVersion, _userAuthentication, _httpClientFactory);
        }
        /// <summary>
        /// Both RetrieveAsync overloads post JSON to Numberplate/RecogniseBytes; only the request
        /// type differs.
        /// </summary>
        public Task<NumberplateOCRResultViewModel> RetrieveAsync(NumberplateRequestUploadData numberplateData, CancellationToken cancellationToken = default(CancellationToken))
        {
            return PostAsync<NumberplateOCRResultViewModel>("Numberplate/RecogniseBytes", numberplateData, cancellationToken);
        }

        public Task<NumberplateOCRResultViewModel> RetrieveAsync(NumberplateRequestEncodedData numberplateData, CancellationToken cancellationToken = default(CancellationToken))
        {
            return PostAsync<NumberplateOCRResultViewModel>("Numberplate/RecogniseBytes", numberplateData, cancellationToken);
        }

        /// <summary>
        /// The Austria variants mirror RetrieveAsync against the NumberplateAustria path and
        /// deserialize into the Austria result model.
        /// </summary>
        public Task<NumberplateAustriaOCRResultViewModel> RetrieveAustriaOCRAsync(NumberplateRequestUploadData numberplateData,
     CancellationToken cancellationToken)
        {
            return PostAsync<NumberplateAustriaOCRResultViewModel>("NumberplateAustria/RecogniseBytes", numberplateData, cancellationToken);
        }

        public Task<NumberplateAustriaOCRResultViewModel> RetrieveAustriaOCRAsync(NumberplateRequestEncodedData numberplateData, CancellationToken cancellationToken = default(CancellationToken))
        {
            return PostAsync<NumberplateAustriaOCRResultViewModel>("NumberplateAustria/RecogniseBytes", numberplateData, cancellationToken);
        }
        
        /// <summary>
        /// This call goes out as JSON, and the reply's Data must be a JSON array to fill the list.
        /// </summary>
        public async Task<List<VinOcrResult>> RetrieveVinOcrAsync(VinOcrRequestUploadData numberplateData,
             CancellationToken cancellationToken = default(CancellationToken))
        {
            return await PostAsync<List<VinOcrResult>>("Vin/Recognise", numberplateData, cancellationToken);
        }
    }
}
