/*
 * Forwards every vehicle-data query to either the local or the online data access service, chosen
 * afresh on each call from the current DatabaseSource preference. Because the choice is made per
 * call, changing the preference takes effect on the next query without rebuilding the router. Both
 * implementations come from the DI container; the local one is initialised before it is handed
 * out, the online one is not. Any other DatabaseSource value makes every method throw
 * ArgumentOutOfRangeException.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using Microsoft.Extensions.DependencyInjection;

namespace com.fennozo.CRS.Windows.Routers;

/// <summary>
/// Implements IDataAccessService itself, so the router can be passed wherever a data access service
/// is expected.
/// </summary>
public class DataAccessServiceRouter : IDataAccessServiceRouter, IDataAccessService
{
    private readonly ICRSPreferenceService preferenceService;
    private readonly IServiceProvider serviceProvider;

    public DataAccessServiceRouter(ICRSPreferenceService preferenceService, IServiceProvider serviceProvider)
    {
        this.preferenceService = preferenceService;
        this.serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Resolves the service from the container on each call; whether that yields the same instance
    /// each time depends on its registration lifetime.
    /// </summary>
    private IDataAccessService GetAccessService()
    {
        if (preferenceService.CRSPreferences.DatabaseSource == DatabaseSource.Local)
        {
            var localDataService = serviceProvider.GetRequiredService<ILocalDataAccessService>();
            // Runs on every local query, not just the first, so Initialise must tolerate being
            // called repeatedly.
            localDataService.Initialise();
            return localDataService;
        }

        if (preferenceService.CRSPreferences.DatabaseSource == DatabaseSource.Online)
        {
            return serviceProvider.GetRequiredService<IOnlineDataAccesService>();
        }

        // Reached for any value that is neither Local nor Online; nameof yields only the last
        // identifier, so the exception names "DatabaseSource".
        throw new ArgumentOutOfRangeException(nameof(preferenceService.CRSPreferences.DatabaseSource));
    }

    /// <summary>
    /// Each forwarding method returns the selected service's task directly without awaiting it, so
    /// a failure in choosing the service is thrown at call time rather than inside the returned
    /// task.
    /// </summary>
    public Task<IReadOnlyList<SearchVehicle>> GetAllSearchVehiclesAsync(DBRegion region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetAllSearchVehiclesAsync(region, cancellationToken);
    }

    public Task<IReadOnlyList<VehicleType>> GetAvailableVehicleTypesForRegion(DBRegion region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetAvailableVehicleTypesForRegion(region, cancellationToken);
    }

    /// <summary>
    /// In the cascading selection queries, each step takes the choices made so far, and the router
    /// passes them, nulls included, unchanged to the selected service.
    /// </summary>
    public Task<List<BodyStyleInfo>?> GetBodyStyleInfos(Make make, Model model, ModelInfo modelInfo, ExtraModelInfo? extraModelInfo, BodyStyle? bodyStyle, VehicleType vt, DBRegion region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetBodyStyleInfos(make, model, modelInfo, extraModelInfo, bodyStyle, vt, region, cancellationToken);
    }

    public Task<List<BodyStyle>?> GetBodyStyles(Make make, Model model, ModelInfo modelInfo, ExtraModelInfo? extraModelInfo, VehicleType vt, DBRegion region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetBodyStyles(make, model, modelInfo, extraModelInfo, vt, region, cancellationToken);
    }

    /// <summary>
    /// Takes no region or token; it reports the version of whichever source is selected at the
    /// moment of the call.
    /// </summary>
    public Task<string> GetCurrentDatabaseVersion()
    {
        return GetAccessService().GetCurrentDatabaseVersion();
    }

    public Task<List<ExtraModelInfo>?> GetExtraModelInfos(Make make, Model model, ModelInfo modelInfo, VehicleType vt, DBRegion region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetExtraModelInfos(make, model, modelInfo, vt, region, cancellationToken);
    }

    public Task<List<Make>?> GetMakes(VehicleType vt, DBRegion region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetMakes(vt, region, cancellationToken);
    }

    public Task<List<ModelInfo>?> GetModelInfos(bool worst_case, Make make, Model model, VehicleType vt, DBRegion region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetModelInfos(worst_case, make, model, vt, region, cancellationToken);
    }

    public Task<List<Model>?> GetModels(Make make, bool isWorstCase, VehicleType vt, DBRegion region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetModels(make, isWorstCase, vt, region, cancellationToken);
    }

    public Task<List<ModelYear>?> GetModelYears(bool show_uk_identifyer, Make? make, Model? model, ModelInfo? modelInfo, ExtraModelInfo? extraModelInfo, BodyStyle? bodyStyle, BodyStyleInfo? bodyStyleInfo, RooftopType? rooftopType, VehicleType vt, DBRegion region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetModelYears(show_uk_identifyer, make, model, modelInfo, extraModelInfo, bodyStyle, bodyStyleInfo, rooftopType, vt, region, cancellationToken);
    }

    public Task<List<RooftopType>?> GetRooftopTypes(Make? make, Model? model, ModelInfo? modelInfo, ExtraModelInfo? extraModelInfo, BodyStyle? bodyStyle, BodyStyleInfo? bodyStyleInfo, VehicleType vehicle_type, DBRegion region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetRooftopTypes(make, model, modelInfo, extraModelInfo, bodyStyle, bodyStyleInfo, vehicle_type, region, cancellationToken);
    }

    public Task<Vehicle> GetVehicle(Make? make, Model? model, ModelInfo? modelInfo, ExtraModelInfo? extraModelInfo, BodyStyle? bodyStyle, BodyStyleInfo? bodyStyleInfo, RooftopType rooftopType, ModelYear modelYear, VehicleType vt, DBRegion region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetVehicle(make, model, modelInfo, extraModelInfo, bodyStyle, bodyStyleInfo, rooftopType, modelYear, vt, region, cancellationToken);
    }

    /// <summary>
    /// Region is nullable here, unlike the cascading selection queries; the router passes null
    /// through unchanged.
    /// </summary>
    public Task<Vehicle?> GetVehicleByCrsId(uint recId, DBRegion? region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetVehicleByCrsId(recId, region, cancellationToken);
    }

    public Task<IReadOnlyList<Vehicle>?> GetVehiclesByOemId(string oemId, DBRegion? region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetVehiclesByOemId(oemId, region, cancellationToken);    
    }

    public Task<IReadOnlyList<Vehicle>?> GetVehiclesByQrCode(string qrCode, DBRegion? region, CancellationToken cancellationToken)
    {
        return GetAccessService().GetVehiclesByQrCode(qrCode, region, cancellationToken);    
    }

    /// <summary>
    /// Initialise is invoked on the selected service; for Local, GetAccessService has already
    /// called it once, so this is a second call, and its task is the one returned.
    /// </summary>
    public Task Initialise()
    {
        return GetAccessService().Initialise();
    }
}
