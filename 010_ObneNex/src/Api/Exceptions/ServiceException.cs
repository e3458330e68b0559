/*
 * Base exception for failed service calls, holding the HTTP status, the request URL and the raw
 * response body. Subclasses preset a status code in their constructors. Create builds any subclass
 * by reflection and then fills in the remaining details.
 */
using System;

namespace com.fennozo.ObneNex.Api.Exceptions
{
    public class ServiceException : Exception
    {
        public int? HttpStatusCode { get; internal set; }
        public string RequestUrl { get; internal set; }
        public string ResponseContent { get; internal set; }

        public ServiceException()
            : base()
        {
        }

        public ServiceException(string message)
            : base(message)
        {
        }

        public ServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Instantiates T through its (string, Exception) constructor, so every T must declare one.
        /// A non-blank detailedInformation becomes a plain inner exception.
        /// </summary>
        internal static ServiceException Create<T>(string message,
            string requestUrl,
            string responseContent,
            string detailedInformation=null,
            int? httpStatusCode = null) where T : ServiceException
        {
            Exception innerException = null;
            if(!string.IsNullOrWhiteSpace(detailedInformation))
            {
                innerException = new Exception(detailedInformation);
            }
            var exception = (T)Activator.CreateInstance(typeof(T), message, innerException);
            // A null argument keeps the code the subclass constructor set, e.g.
            // UnauthorizedException stays 401.
            exception.HttpStatusCode = httpStatusCode ?? exception.HttpStatusCode;
            exception.RequestUrl = requestUrl;
            exception.ResponseContent = responseContent;
            return exception;
        }
    }
}
