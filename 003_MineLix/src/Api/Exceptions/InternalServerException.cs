/*
 * Failure for an HTTP 500 response. Both constructors preset HttpStatusCode to 500, and the
 * (string, Exception) constructor is the one ServiceException.Create needs to build it by
 * reflection.
 */
using System;
using System.Net;

namespace com.fennozo.MineLix.Api.Exceptions
{
    public class InternalServerException : ServiceException
    {
        public InternalServerException(string message)
            : base(message)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.InternalServerError;
        }

        public InternalServerException(string message, Exception innerException)
            : base(message, innerException)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.InternalServerError;
        }
    }
}
