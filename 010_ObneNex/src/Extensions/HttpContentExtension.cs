/*
 * Reads a body wrapped in the service's Data envelope and returns its Data part as T.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using com.fennozo.ObneNex.Api.Responses;

namespace com.fennozo.ObneNex.Extensions
{
	internal static class HttpContentExtension
    {
        public static async Task<T> ReadAsync<T>(this HttpContent content)
        {
            // Only a declared length of zero returns early; an unknown (null) length still reads
            // the body.
            if (content.Headers.ContentLength == 0)
            {
                return default(T);
            }
            var dataApiResponse = JsonConvert.DeserializeObject<DataApiResponse>(await content.ReadAsStringAsync());
            if (dataApiResponse?.Data == null)
            {
                return default(T);
            }
            // Data arrives as a JSON token, so ToString yields its JSON text, which is then
            // deserialized into T.
            return JsonConvert.DeserializeObject<T>(dataApiResponse.Data.ToString());
        }
    }
}
