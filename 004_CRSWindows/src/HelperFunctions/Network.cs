using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Markup;

using com.fennozo.CRS.Windows.Extension;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
	public static class Network
	{
		public static async Task<bool> IsRemoteReachable(string host, IHttpClientFactory httpClientFactory)
		{
			//  Credentials wordt in dit geval niet gebruikt, maar we gebruiken toch de utiliteitsmethode
			//  die credentials zou toevoegen, gewoon omdat het een goed idee is om telkens dezelfde methode te gebruiken

			try
			{
				using var client = httpClientFactory.CreateClientWithAuthAndProxy(host);
				// ResponseHeadersRead completes once the headers arrive, so the body is never
				// downloaded; only the status code decides reachability.
				using var response = await client.SendAsync(new HttpRequestMessage() { Method = HttpMethod.Get }, HttpCompletionOption.ResponseHeadersRead);

				return response.IsSuccessStatusCode;
			}
			catch
			{ }
			// Any exception, such as a connection failure or timeout, counts as unreachable.
			return false;
		}
	}
}
