/*
 * Error details read from a failed reply's Data envelope; a non-blank Message becomes the
 * exception text.
 */
namespace com.fennozo.ObneNex.Api.Responses
{
    internal class ErrorResponse
    {
        public ErrorResponse()
        {

        }

        public int StatusCode { get; set; }
        public string Message { get; set; }
        
    }
}
