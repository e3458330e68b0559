/*
 * Envelope whose Data member holds the actual payload.
 */
namespace com.fennozo.MineLix.Api.Responses
{
    class DataApiResponse
    {
        public object Data { get; set; }
    }
}
