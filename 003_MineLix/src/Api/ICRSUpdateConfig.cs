/*
 * Contract exposed to callers as UpdateServiceClient.CrsUpdate. It has three queries, each sending
 * a filter object as query parameters. Each query comes in a fixed view-model form and a generic
 * form.
 */
using com.fennozo.UpdateBusinessEntities;
using Newtonsoft.Json;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.MineLix.Api
{
    public interface ICRSUpdateConfig
    {
        Task<ConfigResultViewModel> GetLatestAvailableCRSUpdateConfigAsync(ConfigFilter configFilter, CancellationToken ct);
        /// <summary>
        /// The generic forms deserialise the response's Data payload into the caller's own type T
        /// instead of the default view model.
        /// </summary>
        Task<T> GetLatestAvailableCRSUpdateConfigAsync<T>(ConfigFilter configFilter, CancellationToken ct);
        Task<AvailableUpdateViewModel> GetAvailableUpdatesAsync(VehicleFilterData vehicleFilter, CancellationToken ct);
        Task<T> GetAvailableUpdatesAsync<T>(VehicleFilterData vehicleFilter, CancellationToken ct);
        Task<AvailableSoftwareUpdateViewModel> GetAvailableSoftwareUpdateAsync(SoftwareUpdateFilter softwareUpdateFilter, CancellationToken ct);
        Task<T> GetAvailableSoftwareUpdateAsync<T>(SoftwareUpdateFilter softwareUpdateFilter, CancellationToken ct);
    }
}
