/*
 * Download error for HTTP 400 Bad Request; both constructors preset HttpStatusCode to 400, which
 * DownloadException.CreateException keeps unless given another code.
 */
using System;
using System.Net;

namespace com.fennozo.DrasaZo.Api.Exceptions
{
    public class DownloadBadRequestException : DownloadException
    {
        public DownloadBadRequestException(string message) : base(message)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.BadRequest;
        }

        public DownloadBadRequestException(string message, Exception innerException) : base(message, innerException)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.BadRequest;
        }
    }
}
