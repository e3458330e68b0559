/*
 * Base exception for failed service calls, carrying the status code, request URL and response
 * body. The setters are internal, so only this assembly fills them, mostly through Create.
 */
using System;

namespace com.fennozo.NorreNex.Api.Exceptions
{
    public class ServiceException : Exception
    {
        public ServiceException() { }
        public ServiceException(string message) : base(message) { }
        public ServiceException(string message, Exception innerException) : base(message, innerException) { }

        public int? HttpStatusCode { get; internal set; }

        public string RequestUrl { get; internal set; }

        public string ResponseContent { get; internal set; }

        /// <summary>
        /// Builds a T through reflection with its (message, inner) constructor, so each T must
        /// declare one. Blank detail text leaves the inner exception null. A null status keeps
        /// whatever the constructor set, for example 400 for BadRequestException.
        /// </summary>
        internal static ServiceException Create<T>(string message, string requestUrl, string responseContent, string detailedInformation = null, int? httpStatusCode = null) where T : ServiceException
        {
            Exception detailedException = null;

            if (!string.IsNullOrWhiteSpace(detailedInformation))
            {
                detailedException = new Exception(detailedInformation);
            }

            T exception = (T)Activator.CreateInstance(typeof(T), message, detailedException);
            if (httpStatusCode.HasValue)
            {
                exception.HttpStatusCode = httpStatusCode;
            }
            exception.RequestUrl = requestUrl;
            exception.ResponseContent = responseContent;
            return exception;
        }
    }
}
