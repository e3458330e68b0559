/*
 * Failure for an HTTP 400 response. Both constructors preset HttpStatusCode to 400, and the
 * two-argument form lets ServiceException.Create build it through reflection.
 */
using System;
using System.Net;

namespace com.fennozo.MineLix.Api.Exceptions
{
    public class BadRequestException : ServiceException
    {
        public BadRequestException(string message)
            : base(message)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.BadRequest;
        }

        public BadRequestException(string message, Exception innerException)
            : base(message, innerException)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.BadRequest;
        }
    }
}
