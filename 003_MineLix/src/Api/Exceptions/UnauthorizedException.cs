/*
 * Failure for an HTTP 401 response. Both constructors preset HttpStatusCode to 401, and the
 * (string, Exception) constructor is the one ServiceException.Create needs to build it by
 * reflection.
 */
using System;
using System.Net;

namespace com.fennozo.MineLix.Api.Exceptions
{
    public class UnauthorizedException : ServiceException
    {
        public UnauthorizedException(string message)
            : base(message)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.Unauthorized;
        }

        public UnauthorizedException(string message, Exception innerException)
            : base(message, innerException)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.Unauthorized;
        }
    }
}
