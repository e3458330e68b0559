/*
 * Server error body; createException uses its Error text as the exception message.
 */
namespace com.fennozo.DrasaZo.Api.Responses
{
    internal class ErrorResponse
    {
        public string Error { get; set; }
    }
}
