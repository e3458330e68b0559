/*
 * Exception for HTTP 500 replies. Both constructors preset HttpStatusCode to 500, and
 * ServiceException.Create keeps it unless an explicit code is passed.
 */
using System;

namespace com.fennozo.ObneNex.Api.Exceptions
{
    public class InternalServerException : ServiceException
    {
        public InternalServerException(string message)
            : base(message)
        {
            HttpStatusCode = 500;
        }

        public InternalServerException(string message, Exception innerException)
            : base(message, innerException)
        {
            HttpStatusCode = 500;
        }
    }
}
