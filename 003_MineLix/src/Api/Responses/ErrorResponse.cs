/*
 * Error payload read from the Data envelope of a failed JSON response.
 */
using com.fennozo.MineLix.Api.Exceptions;

namespace com.fennozo.MineLix.Api.Responses
{
    class ErrorResponse
    {
        public int StatusCode { get; set; }

        public string Message { get; set; }
    }
}
