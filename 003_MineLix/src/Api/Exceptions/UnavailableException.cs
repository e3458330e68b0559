/*
 * Failure for an HTTP 503 response. Both constructors preset HttpStatusCode to 503, and the
 * (string, Exception) constructor is the one ServiceException.Create needs to build it by
 * reflection.
 */
using System;
using System.Net;

namespace com.fennozo.MineLix.Api.Exceptions
{
    public class UnavailableException : ServiceException
    {
        public UnavailableException(string message)
            : base(message)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.ServiceUnavailable;
        }

        public UnavailableException(string message, Exception innerException)
            : base(message, innerException)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.ServiceUnavailable;
        }
    }
}
