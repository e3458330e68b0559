/*
 * Download error for HTTP 500 Internal Server Error; both constructors preset HttpStatusCode to
 * 500 so callers can branch on the code or the type.
 */
using System;
using System.Net;

namespace com.fennozo.DrasaZo.Api.Exceptions
{
    public class DownloadServerErrorException : DownloadException
    {
        public DownloadServerErrorException(string message) : base(message)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.InternalServerError;
        }

        public DownloadServerErrorException(string message, Exception innerException) : base(message, innerException)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.InternalServerError;
        }
    }
}
