/*
 * Implements all five vehicle registration service calls on top of one injected IHttpClient, which
 * this class owns and disposes. Each POST call checks its request object, turns it into XML with
 * GenerateXml and sends it to a fixed operation name. The one GET call builds an
 * AvailableCountries path from the licence code and the language. Both transport helpers turn a
 * non-success status into a typed VehicleRegistrationServiceException, reject empty replies and
 * deserialise the XML body into the requested reply type with XmlSerializer.
 */
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.BriviDex.Http;
using com.fennozo.BriviDex.Models;
using com.fennozo.BriviDex.Models.VRSReply;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Serialization;
using com.fennozo.BriviDex.Api.Exceptions;

namespace com.fennozo.BriviDex.Api
{
    /// <summary>
    /// One instance serves all five interfaces, so disposing it through any of them closes the
    /// shared HTTP client for every other caller.
    /// </summary>
    internal class VehicleRegistrationApi : IDisposable, IDispatchCentreApi, ILicensePlateApi, IRegistrationDataApi, IVINApi, IVisSupportedCountriesApi
    {
        private readonly IHttpClient _serviceHttpClient = null;
        private bool disposedValue;

        public VehicleRegistrationApi(IHttpClient httpClient)
        {
            // Null is refused here, so every later call can use the client without checking it.
            _serviceHttpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        }

        /// <summary>
        /// disposedValue makes repeated calls harmless, and the client is disposed only on the
        /// explicit path where disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                    _serviceHttpClient?.Dispose();

                disposedValue = true;
            }
        }

        public void Dispose()
            => Dispose(disposing: true);

        /// <summary>
        /// Shared by the licence plate and VIN calls. The action string becomes the last path
        /// segment of the POST and the request's XML becomes the body; callers have already
        /// rejected a null request.
        /// </summary>
        private async Task<T> vehicleRequestAction<T>(VehicleRequestInfo vehicleRequestInfo, string action)
            where T : class
        {
            string xmlRequest = null;
            if (string.IsNullOrWhiteSpace(action))
                throw new ArgumentNullException(nameof(action));

            xmlRequest = vehicleRequestInfo.GenerateXml();
            return await PostAsync<T>(action, xmlRequest);
        }

        /// <summary>
        /// Example: licence code "AB C" with a language whose numeric value is 2 becomes
        /// "AvailableCountries/AB+C?languageId=2". The D format writes the enum's number rather
        /// than its name, and UrlEncode stops the code from breaking the path or the query.
        /// </summary>
        private async Task<VisSupportedCountriesReply> VisSupportedCountriesRequestAction(string licenseCode, CRSLocale language)
        {
            ArgumentException.ThrowIfNullOrEmpty(licenseCode, nameof(licenseCode));
            licenseCode = HttpUtility.UrlEncode(licenseCode);
            return await GetAsync<VisSupportedCountriesReply>(string.Format("{0}/{1}?languageId={2:D}", "AvailableCountries", licenseCode, language));
        }

        private async Task<T> vrsDataRequestAction<T>(VrsDataRequestInfo vrsDataRequestInfo, string action)
            where T : class
        {
            string xmlRequest = null;
            if (string.IsNullOrWhiteSpace(action))
                throw new ArgumentNullException(nameof(action));

            xmlRequest = vrsDataRequestInfo.GenerateXml();
            return await PostAsync<T>(action, xmlRequest);
        }

        private async Task<T> vrdDataRequestAction<T>(VrdDataRequestInfo vrdDataRequestInfo, string action)
            where T : class
        {
            string xmlRequest = null;
            if (string.IsNullOrWhiteSpace(action))
                throw new ArgumentNullException(nameof(action));

            xmlRequest = vrdDataRequestInfo.GenerateXml();
            return await PostAsync<T>(action, xmlRequest);
        }

        /// <summary>
        /// The response is disposed when the using block ends, after the body has been read and
        /// deserialised. A non-success status becomes an exception that carries the body, and a
        /// body that is empty or only whitespace throws InvalidOperationException. The string is
        /// re-encoded as UTF-8 for XmlSerializer, and the as cast yields null if the root object is
        /// not a T.
        /// </summary>
        private async Task<T> PostAsync<T>(string operation, string vrsRequestInfo)
            where T : class
        {
            var content = string.Empty;
            using ( var response = await _serviceHttpClient.PostAsync(operation, vrsRequestInfo).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                    throw await createExceptionAsync(response).ConfigureAwait(false);

                content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(content))
                    throw new InvalidOperationException("Received empty reply");

                var xmlSerializer = new XmlSerializer(typeof(T));
                return xmlSerializer.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(content))) as T;
            }
        }

        /// <summary>
        /// Unlike PostAsync, this judges emptiness only by a Content-Length header of zero, so a
        /// reply without that header goes straight to the deserialiser.
        /// </summary>
        private async Task<T> GetAsync<T>(string operation)
            where T : class
        {
            using (HttpResponseMessage response = await _serviceHttpClient.GetAsync(operation, CancellationToken.None).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                    throw await createExceptionAsync(response).ConfigureAwait(false);

                if (response.Content.Headers.ContentLength.HasValue && response.Content.Headers.ContentLength.Value == 0)
                    throw new InvalidOperationException("Recieved empty reply");

                var xmlSerializer = new XmlSerializer(typeof(T));
                string content = await response.Content.ReadAsStringAsync();
                var contentStream = new MemoryStream(Encoding.UTF8.GetBytes(content));
                return xmlSerializer.Deserialize(contentStream) as T;
            }
        }

        /// <summary>
        /// Builds the exception for a failed response but does not throw it; the callers do. 400,
        /// 401, 403 and 500 map to their own subclasses, whose constructors set HttpStatusCode
        /// because Create is called without a code. Any other status, e.g. 404, gets the base class
        /// with the numeric code copied in. The request URL and the response body are attached in
        /// every case.
        /// </summary>
        private async Task<Exception> createExceptionAsync(HttpResponseMessage responseMessage)
        {
            string requestUrl = string.Empty;
            string responseContentString = string.Empty;
            int statusCode = (int)responseMessage.StatusCode;

            requestUrl = responseMessage.RequestMessage.RequestUri.ToString();
            responseContentString = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch ((HttpStatusCode)statusCode)
            {
                case HttpStatusCode.BadRequest:
                    return VehicleRegistrationServiceException.Create<VehicleRegistrationServiceBadRequestException>(@"The server could not understand the request due to invalid syntax.", requestUrl, responseContentString);

                case HttpStatusCode.Unauthorized:
                    return VehicleRegistrationServiceException.Create<VehicleRegistrationServiceAuthorisationException>(@"Access is denied due to invalid credentials.", requestUrl, responseContentString);

                case HttpStatusCode.Forbidden:
                    return VehicleRegistrationServiceException.Create<VehicleRegistrationServiceNotAuthorisedException>(@"The server understood the request but refuses to authorize it.", requestUrl, responseContentString);

                case HttpStatusCode.InternalServerError:
                    return VehicleRegistrationServiceException.Create<VehicleRegistrationServiceInternalServerException>(@"The server encountered an unexpected condition that prevented it from fulfilling the request.", requestUrl, responseContentString);

                default:
                    return new VehicleRegistrationServiceException(@"An error has occurred on the server.")
                    {
                        RequestUrl = requestUrl,
                        HttpStatusCode = statusCode,
                        ResponseContent = responseContentString
                    };
            }
        }

        /// <summary>
        /// Posts to vrsdatarequest and returns the deserialised VrsDataReply through its interface.
        /// </summary>
        public async Task<IVrsDataReply> RetrieveOnlineVrsResultsAsync(VrsDataRequestInfo vrsDataRequestInfo)
        {
            if (vrsDataRequestInfo == null)
                throw new ArgumentNullException("onlineVrsResultsRequestInfo");

            return await vrsDataRequestAction<VrsDataReply>(vrsDataRequestInfo, "vrsdatarequest").ConfigureAwait(false);
        }

        public async Task<ILicensePlateReply> RequestLicensePlate(VehicleRequestInfo licensePlateVehicleRequestInfo)
        {
            if (licensePlateVehicleRequestInfo == null)
                throw new ArgumentNullException(nameof(licensePlateVehicleRequestInfo));

            return await vehicleRequestAction<LicensePlateReply>(licensePlateVehicleRequestInfo, "licenseplaterequest").ConfigureAwait(false);
        }

        public async Task<IVrdDataReply> RetrieveRegistrationDataAsync(VrdDataRequestInfo vrdDataRequestInfo)
        {
            if (vrdDataRequestInfo == null)
                throw new ArgumentNullException(nameof(vrdDataRequestInfo));

            return await vrdDataRequestAction<VrdDataReply>(vrdDataRequestInfo, "vrddatarequest").ConfigureAwait(false);
        }

        public async Task<IVINReply> RequestVIN(VehicleRequestInfo vinVehicleRequestInfo)
        {
            if (vinVehicleRequestInfo == null)
                throw new ArgumentNullException(nameof(vinVehicleRequestInfo));

            return await vehicleRequestAction<VINReply>(vinVehicleRequestInfo, "vincoderequest").ConfigureAwait(false);
        }

        /// <summary>
        /// Validates before any HTTP call. A blank licence code throws ArgumentException, and a
        /// language value outside the named CRSLocale members, such as an integer cast, throws
        /// InvalidEnumArgumentException.
        /// </summary>
        public async Task<VisSupportedCountriesReply> RequestVisSupportedCountris(string licenseCode, CRSLocale language)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(licenseCode, nameof(licenseCode));

            if (!Enum.IsDefined(language))
                throw new InvalidEnumArgumentException(nameof(language), Convert.ToInt32(language), typeof(CRSLocale));

            return await VisSupportedCountriesRequestAction(licenseCode, language);
        }
    }
}
