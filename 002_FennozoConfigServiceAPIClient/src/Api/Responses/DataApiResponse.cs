/*
 * Envelope whose Data member holds the payload that ReadAsync deserializes again.
 */
using Newtonsoft.Json;

namespace com.fennozo.CallaLin.Api.Responses
{
    class DataApiResponse
    {
        public object Data { get; set; }
    }
}
