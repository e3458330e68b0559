/*
 * Base error for failed downloads, carrying the HTTP status code, request URL and response body.
 * CreateException builds T by reflection through a constructor taking one string, so every T used
 * with it needs a public message-only constructor. It then sets the URL and body, and overrides
 * the status code only when one is passed.
 */
using System;

namespace com.fennozo.DrasaZo.Api.Exceptions
{
    public class DownloadException : Exception
    {
        public DownloadException() : base()
        {
        }

        public DownloadException(string message) : base(message)
        {
        }

        public DownloadException(string message, Exception innerException) : base(message, innerException)
        {
        }


        public int? HttpStatusCode { get; set; }
        public string RequestUrl { get; set; }
        public string ResponseContent { get; set; }
        
        public static  DownloadException CreateException<T>(string message, string requestUrl, string responseContent, int? httpStatusCode = null) where T : DownloadException
        {
            var exception = (T)Activator.CreateInstance(typeof(T), message);

            exception.RequestUrl = requestUrl;
            exception.ResponseContent = responseContent;

            if (httpStatusCode.HasValue)
            {
                exception.HttpStatusCode = httpStatusCode;
            }

            return exception;
        }
    }
}
