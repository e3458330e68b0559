/*
 * Wraps the given HttpClient in one GraphicService, passing its base address as a string, or null
 * when none is set, and exposes it read-only.
 */
using System.Net.Http;
using GraphicDataAccess = GraphicServices;

namespace com.fennozo.CRS.Windows.Services.GraphicService
{
    public sealed class GraphicServiceHttpClient
    {
        public readonly GraphicDataAccess.GraphicService Service;

        public GraphicServiceHttpClient(HttpClient httpClient)
        {
            Service = new GraphicDataAccess.GraphicService(httpClient.BaseAddress?.ToString(), httpClient);
        }
    }
}
