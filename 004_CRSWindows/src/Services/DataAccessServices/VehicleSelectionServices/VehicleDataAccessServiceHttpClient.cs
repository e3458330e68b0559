/*
 * Wraps an injected HttpClient in the generated vehicle data service client, using the
 * HttpClient's base address as the service URL, or null when none is set.
 */
using System.Net.Http;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices;

public class VehicleDataAccessServiceHttpClient
{
#pragma warning disable CA1307
    public readonly VehicleDataAccessServices.VehicleDataAccessService Service;
#pragma warning restore CA1307

    public VehicleDataAccessServiceHttpClient(HttpClient httpClient)
    {
        Service = new VehicleDataAccessServices.VehicleDataAccessService(
            httpClient.BaseAddress?.ToString(),
            httpClient
        );
    }
}
