/*
 * Exception for HTTP 400 replies. Both constructors preset HttpStatusCode to 400, and
 * ServiceException.Create keeps it unless an explicit code is passed.
 */
using System;

namespace com.fennozo.ObneNex.Api.Exceptions
{
    public class BadRequestException : ServiceException
    {
        public BadRequestException(string message)
            : base(message)
        {
            HttpStatusCode = 400;
        }
        public BadRequestException(string message, Exception innerException)
            : base(message, innerException)
        {
            HttpStatusCode = 400;
        }
    }
}
