/*
 * Reads a JSON body shaped as an object with a Data member and deserialises that member into T.
 */
using com.fennozo.MineLix.Api.Responses;
using Newtonsoft.Json;
using System.Dynamic;
using System.Net.Http;
using System.Threading.Tasks;

namespace com.fennozo.MineLix.Extensions
{
    static class HttpContentExtension
    {
        public static async Task<T> ReadAsync<T>(this HttpContent content)
        {
            // A declared length of zero returns default(T) without reading; an unknown length
            // proceeds.
            if (content.Headers.ContentLength == 0)
                return default;

            string response = await content.ReadAsStringAsync();

            DataApiResponse dataApiResponse = JsonConvert.DeserializeObject<DataApiResponse>(response);

            if (dataApiResponse?.Data == null)
                return default;

            // Data is held untyped, so for an object or array its ToString() gives JSON text that
            // is parsed a second time into T.
            return JsonConvert.DeserializeObject<T>(dataApiResponse.Data.ToString());
        }
    }
}
