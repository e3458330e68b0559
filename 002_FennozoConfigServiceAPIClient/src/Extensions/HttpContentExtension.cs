/*
 * Reads a response body shaped as an envelope with a Data member and deserializes that member's
 * JSON into T.
 */
using com.fennozo.CallaLin.Api.Responses;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace com.fennozo.CallaLin.Extensions
{
    static class HttpContentExtension
    {
        public static async Task<T> ReadAsync<T>(this HttpContent content)
        {
            // A declared length of zero returns default(T) unread; an unknown length still reads
            // the body.
            if (content.Headers.ContentLength == 0)
            {
                return default(T);
            }

            string stringContent = await content.ReadAsStringAsync();
            DataApiResponse apiResponse = JsonConvert.DeserializeObject<DataApiResponse>(stringContent);
            // No envelope or no Data also gives default(T), e.g. null for a class.
            if (apiResponse?.Data == null)
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(apiResponse.Data.ToString());
        }
    }
}
