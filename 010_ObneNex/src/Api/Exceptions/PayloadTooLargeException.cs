/*
 * Exception for HTTP 413 replies, where the request body was too large. Both constructors preset
 * HttpStatusCode to 413, and ServiceException.Create keeps it unless an explicit code is passed.
 */
using System;

namespace com.fennozo.ObneNex.Api.Exceptions
{
    public class PayloadTooLargeException : ServiceException
    {
        public PayloadTooLargeException(string message)
            : base(message)
        {
            HttpStatusCode = 413;
        }
        public PayloadTooLargeException(string message, Exception innerException)
            : base(message, innerException)
        {
            HttpStatusCode = 413;
        }
    }
}
