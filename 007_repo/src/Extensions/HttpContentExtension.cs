using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace com.fennozo.DrasaZo.Extensions
{
    static class HttpContentExtension
    {
        public static async Task<T> ReadAsync<T>(this HttpContent content)
        {
            // Only an explicit zero length returns early; an unknown length still goes to the JSON
            // parser.
            if (content.Headers.ContentLength == 0)
            {
                return default(T);
            }

            string stringContent = await content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(stringContent);
        }
    }
}
