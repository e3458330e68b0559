using System;

namespace com.fennozo.ObneNex.Api.Exceptions
{
    /// <summary>
    /// Raised for HTTP 401; both constructors preset the status, and ServiceException.Create may
    /// replace it.
    /// </summary>
    public class UnauthorizedException : ServiceException
    {
        public UnauthorizedException(string message)
            : base(message)
        {
            HttpStatusCode = 401;
        }

        public UnauthorizedException(string message, Exception innerException)
            : base(message, innerException)
        {
            HttpStatusCode = 401;
        }
    }
}
