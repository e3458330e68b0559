/*
 * JSON error body; CreateException uses Message, else a constant text.
 */
using Newtonsoft.Json;

namespace com.fennozo.CallaLin.Api.Responses
{
    class ErrorResponse
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
    }
}
