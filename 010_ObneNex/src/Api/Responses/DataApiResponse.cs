/*
 * Envelope of service replies; ReadAsync deserializes its Data again as the requested type.
 */
namespace com.fennozo.ObneNex.Api.Responses
{
    internal class DataApiResponse
    {
        public object Data { get; set; }
    }
}
