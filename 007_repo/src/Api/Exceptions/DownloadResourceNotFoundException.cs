/*
 * Download error for HTTP 404 Not Found; both constructors preset HttpStatusCode to 404, and
 * createException always gives it a fixed message.
 */
using System;
using System.Net;

namespace com.fennozo.DrasaZo.Api.Exceptions
{
    public class DownloadResourceNotFoundException : DownloadException
    {
        public DownloadResourceNotFoundException(string message) : base(message)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.NotFound;
        }

        public DownloadResourceNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.NotFound;
        }
    }
}
