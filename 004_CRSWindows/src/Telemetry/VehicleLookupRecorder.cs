using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.CRSGlobals.Models;

namespace com.fennozo.CRS.Windows.Telemetry;

/// <summary>
/// Runs a vehicle lookup and records it as one domain span, through the shared telemetry
/// facade: a found result, no match, or an error, with the timing histogram and the
/// lookup and found counters.
/// </summary>
/// <remarks>
/// Constructed once per process by the DI container. Both entry points
/// (<see cref="MainWindow"/> and the favourites flow) receive this instance as a
/// constructor argument, so the lookup span names of the three vehicle lookup methods
/// and both recording paths live in exactly one place.
/// </remarks>
public sealed class VehicleLookupRecorder(ICrsTelemetry telemetry, ICRSPreferenceService preferenceService)
{
    /// <summary>
    /// The current data source chosen in the application preferences.
    /// </summary>
    private DatabaseSource CurrentDataSource => preferenceService.CRSPreferences.DatabaseSource;

    /// <summary>
    /// Runs a single-vehicle lookup and records its outcome as a span, recording an
    /// error outcome and rethrowing when the lookup throws.
    /// </summary>
    /// <param name="method">The lookup method the span is named after.</param>
    /// <param name="lookup">The lookup itself, run once.</param>
    /// <returns>The looked-up vehicle, or null when nothing matched.</returns>
    public async Task<Vehicle?> TrackVehicleAsync(VehicleLookupMethod method, Func<Task<Vehicle?>> lookup)
        => await TrackAsync(method, CurrentDataSource, lookup, OutcomeOf);

    /// <summary>
    /// Runs a multi-vehicle lookup and records its outcome as a span, recording an error
    /// outcome and rethrowing when the lookup throws.
    /// </summary>
    /// <param name="method">The lookup method the span is named after.</param>
    /// <param name="lookup">The lookup itself, run once.</param>
    /// <returns>The looked-up vehicles, possibly empty.</returns>
    public async Task<IReadOnlyList<Vehicle>> TrackVehiclesAsync(VehicleLookupMethod method, Func<Task<IReadOnlyList<Vehicle>>> lookup)
        => await TrackAsync(method, CurrentDataSource, lookup, OutcomeOf);

    /// <summary>
    /// Tracks the online vehicle information request, recorded against the online data source.
    /// </summary>
    public async Task<VehicleInfoReply> TrackVehicleRequestAsync(VehicleLookupMethod method, Func<Task<VehicleInfoReply>> request)
        => await TrackAsync(method, DatabaseSource.Online, request, OutcomeOf);

    /// <summary>
    /// Records an opened favourite as a found lookup on the current data source.
    /// </summary>
    public void FavouriteOpened()
        => telemetry.VehicleLookupCompleted(
            VehicleLookupMethod.Favourite, VehicleLookupOutcome.Found, CurrentDataSource, null);

    /// <summary>
    /// Shared timing/outcome wrapper: records the elapsed time and the outcome the callbacks
    /// report, recording an error outcome and rethrowing when the lookup throws.
    /// </summary>
    private async Task<T> TrackAsync<T>(VehicleLookupMethod method, DatabaseSource dataSource, Func<Task<T>> lookup, Func<T, VehicleLookupOutcome> outcomeOf)
    {
        var stopwatch = Stopwatch.StartNew();
        T result;
        try
        {
            result = await lookup();
        }
        catch
        {
            telemetry.VehicleLookupCompleted(method, VehicleLookupOutcome.Error, dataSource, stopwatch.Elapsed);
            throw;
        }

        telemetry.VehicleLookupCompleted(method, outcomeOf(result), dataSource, stopwatch.Elapsed);
        return result;
    }

    /// <summary>
    /// Maps a single-vehicle result: found when one came back, otherwise no match.
    /// </summary>
    private static VehicleLookupOutcome OutcomeOf(Vehicle? vehicle) => vehicle is null
        ? VehicleLookupOutcome.NotFound
        : VehicleLookupOutcome.Found;

    /// <summary>
    /// Maps a vehicle-list result: found when at least one came back, otherwise no match.
    /// </summary>
    private static VehicleLookupOutcome OutcomeOf(IReadOnlyList<Vehicle>? vehicles) => vehicles is { Count: > 0 }
        ? VehicleLookupOutcome.Found
        : VehicleLookupOutcome.NotFound;

    /// <summary>
    /// Maps the online reply: an error when it is missing, the service was unreachable or
    /// disabled; found when registration matches came back; otherwise no match.
    /// </summary>
    private static VehicleLookupOutcome OutcomeOf(VehicleInfoReply? reply) => reply switch
    {
        null => VehicleLookupOutcome.Error,
        { IsServiceReachable: false } or { IsOnlineServiceEnabled: false } => VehicleLookupOutcome.Error,
        { RegistrationMatchesFound: true, NoCRSMatchesFound: false } => VehicleLookupOutcome.Found,
        _ => VehicleLookupOutcome.NotFound,
    };
}
