using System;

namespace com.fennozo.ObneNex.Api.Exceptions
{
    /// <summary>
    /// Raised for HTTP 503; both constructors preset the status, and ServiceException.Create may
    /// replace it.
    /// </summary>
    public class UnavailableException : ServiceException
    {
        public UnavailableException(string message)
            : base(message)
        {
            HttpStatusCode = 503;
        }

        public UnavailableException(string message, Exception innerException)
            : base(message, innerException)
        {
            HttpStatusCode = 503;
        }
    }
}
