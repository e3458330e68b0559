/*
 * Download error for HTTP 416 Range Not Satisfiable, the status for a requested byte range the
 * server cannot serve; both constructors preset HttpStatusCode to 416.
 */
using System;
using System.Net;

namespace com.fennozo.DrasaZo.Api.Exceptions
{
    public class DownloadRangeNotSatisfiableException : DownloadException
    {
        public DownloadRangeNotSatisfiableException(string message) : base(message)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.RequestedRangeNotSatisfiable;
        }

        public DownloadRangeNotSatisfiableException(string message, Exception innerException) : base(message, innerException)
        {
            HttpStatusCode = (int)System.Net.HttpStatusCode.RequestedRangeNotSatisfiable;
        }
    }
}
