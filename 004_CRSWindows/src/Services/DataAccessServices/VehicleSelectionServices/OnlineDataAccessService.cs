/*
 * Retrieves vehicle-selection data from a remote vehicle data web service and maps it to the app's
 * model types. Each method turns the region and vehicle type into integers, adds the two-letter
 * language code of the current preference culture, calls the service client, and converts the
 * returned names or records. The selection methods form a cascade: each takes every choice made
 * above it (make, model, model info, extra model info, body style, body style info, rooftop type,
 * model year) and returns the options for the next level, ending in GetVehicle. A 404 from the
 * service becomes an empty list or null, and other exceptions propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using CRS.Fennozo.Resources.Windows;
using VehicleDataAccessServices;
using DBRegion = com.fennozo.CRSGlobals.Constants.Enums.DBRegion;
using Vehicle = com.fennozo.CRSGlobals.Models.Vehicle;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices;

/// <summary>
/// The preference service is read again on every request, so a change of culture affects the next
/// call without rebuilding this object.
/// </summary>
public class OnlineDataAccessService(
    ICRSPreferenceService preferenceService,
    VehicleDataAccessServiceHttpClient dataAccessServiceHttpClient
) : IOnlineDataAccesService
{
    private readonly ICRSPreferenceService preferenceService = preferenceService;
    #pragma warning disable CA1307
    /// <summary>
    /// The service client is taken from the HTTP wrapper once, at construction, and shared by all
    /// calls.
    /// </summary>
    private readonly VehicleDataAccessService vehicleAccessService =
        dataAccessServiceHttpClient.Service;
    #pragma warning restore CA1307

    /// <summary>
    /// Online access needs no local setup, so initialisation completes at once.
    /// </summary>
    public Task Initialise() => Task.CompletedTask;

    public async Task<List<Make>> GetMakes(
        VehicleType vt,
        DBRegion region,
        CancellationToken cancellationToken
    )
    {
        // Starts empty so the variable is assigned on every path; it is replaced by the service
        // result, or the method returns early on 404.
        ICollection<string> makes = [];
        try
        {
            // Region and vehicle type go out as their integer values, and the language as a
            // two-letter ISO code, e.g. "de" for a German culture.
            makes = await vehicleAccessService.GetManualSelectionMakesAsync(
                Convert.ToInt32(region),
                Convert.ToInt32(vt),
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            // A 404 means the service has nothing for this region and vehicle type, and it is
            // reported as an empty list rather than as an error.
            return new List<Make>();
        }

        // Each returned name becomes one Make, in the order the service sent them.
        return makes.Select(makeName => (new Make(makeName))).ToList();
    }

    public async Task<List<Model>> GetModels(
        Make make,
        bool isWorstCase,
        VehicleType vt,
        DBRegion region,
        CancellationToken cancellationToken
    )
    {
        ICollection<string> models = [];
        try
        {
            // The models are narrowed by the chosen make; isWorstCase is passed to the service
            // unchanged.
            models = await vehicleAccessService.GetModelsAsync(
                Convert.ToInt32(region),
                Convert.ToInt32(vt),
                make.MakeName,
                isWorstCase,
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return new List<Model>();
        }

        // Same name-to-wrapper mapping as for makes, giving one Model per returned name.
        return models.Select(modelName => new Model(modelName)).ToList();
    }

    public async Task<List<ModelInfo>> GetModelInfos(
        bool worst_case,
        Make make,
        Model model,
        VehicleType vt,
        DBRegion region,
        CancellationToken cancellationToken
    )
    {
        ICollection<string> modelInfos = [];
        try
        {
            // Adds the chosen model to the filter, so the results depend on both make and model.
            modelInfos = await vehicleAccessService.GetModelInfosAsync(
                Convert.ToInt32(region),
                Convert.ToInt32(vt),
                make.MakeName,
                model.ModelName,
                worst_case,
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return new List<ModelInfo>();
        }

        return modelInfos.Select(modelInfoName => new ModelInfo(modelInfoName)).ToList();
    }

    public async Task<List<ExtraModelInfo>> GetExtraModelInfos(
        Make make,
        Model model,
        ModelInfo modelInfo,
        VehicleType vt,
        DBRegion region,
        CancellationToken cancellationToken
    )
    {
        ICollection<string> extraModelInfos = [];
        try
        {
            // Each deeper level sends every name chosen above it; here that is the make, the model
            // and the model info.
            extraModelInfos = await vehicleAccessService.GetExtraModelInfosAsync(
                Convert.ToInt32(region),
                Convert.ToInt32(vt),
                make.MakeName,
                model.ModelName,
                modelInfo.ModelInfoName,
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return new List<ExtraModelInfo>();
        }

        return extraModelInfos
            .Select(extraModelInfo => new ExtraModelInfo(extraModelInfo))
            .ToList();
    }

    public async Task<List<BodyStyle>> GetBodyStyles(
        Make make,
        Model model,
        ModelInfo modelInfo,
        ExtraModelInfo extraModelInfo,
        VehicleType vt,
        DBRegion region,
        CancellationToken cancellationToken
    )
    {
        ICollection<string> bodyStyles = [];
        try
        {
            // The body style lookup also needs the extra model info chosen at the previous level.
            bodyStyles = await vehicleAccessService.GetBodyStylesAsync(
                Convert.ToInt32(region),
                Convert.ToInt32(vt),
                make.MakeName,
                model.ModelName,
                modelInfo.ModelInfoName,
                extraModelInfo.ExtraModelInfoName,
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return new List<BodyStyle>();
        }

        return bodyStyles.Select(bodyStyle => new BodyStyle(bodyStyle)).ToList();
    }

    public async Task<List<BodyStyleInfo>> GetBodyStyleInfos(
        Make make,
        Model model,
        ModelInfo modelInfo,
        ExtraModelInfo extraModelInfo,
        BodyStyle bodyStyle,
        VehicleType vt,
        DBRegion region,
        CancellationToken cancellationToken
    )
    {
        ICollection<string> bodyStyleInfos = [];
        try
        {
            // Adds the chosen body style to the filter before the body style infos are asked for.
            bodyStyleInfos = await vehicleAccessService.GetBodyStyleInfosAsync(
                Convert.ToInt32(region),
                Convert.ToInt32(vt),
                make.MakeName,
                model.ModelName,
                modelInfo.ModelInfoName,
                extraModelInfo.ExtraModelInfoName,
                bodyStyle.BodyStyleName,
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return new List<BodyStyleInfo>();
        }

        return bodyStyleInfos
            .Select(bodyStyleInfo => new BodyStyleInfo(bodyStyleInfo))
            .ToList();
    }

    public async Task<List<RooftopType>> GetRooftopTypes(
        Make make,
        Model model,
        ModelInfo modelInfo,
        ExtraModelInfo extraModelInfo,
        BodyStyle bodyStyle,
        BodyStyleInfo bodyStyleInfo,
        VehicleType vehicle_type,
        DBRegion region,
        CancellationToken cancellationToken
    )
    {
        ICollection<string> rooftopTypes = [];
        try
        {
            // The rooftop lookup is the last name-based level before model years and sends all six
            // names chosen above it.
            rooftopTypes = await vehicleAccessService.GetRooftopTypesAsync(
                Convert.ToInt32(region),
                Convert.ToInt32(vehicle_type),
                make.MakeName,
                model.ModelName,
                modelInfo.ModelInfoName,
                extraModelInfo.ExtraModelInfoName,
                bodyStyle.BodyStyleName,
                bodyStyleInfo.BodyStyleInfoName,
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return new List<RooftopType>();
        }

        return rooftopTypes.Select(rooftopType => new RooftopType(rooftopType)).ToList();
    }

    public async Task<List<ModelYear>> GetModelYears(
        bool show_uk_identifyer,
        Make make,
        Model model,
        ModelInfo modelInfo,
        ExtraModelInfo extraModelInfo,
        BodyStyle bodyStyle,
        BodyStyleInfo bodyStyleInfo,
        RooftopType rooftopType,
        VehicleType vt,
        DBRegion region,
        CancellationToken cancellationToken
    )
    {
        // Model years come back as structured ranges rather than names, so they are mapped field
        // by field below.
        ICollection<VehicleDataAccessServices.ModelYears> modelYears = [];
        try
        {
            modelYears = await vehicleAccessService.GetModelYearsAsync(
                Convert.ToInt32(region),
                Convert.ToInt32(vt),
                make.MakeName,
                model.ModelName,
                modelInfo.ModelInfoName,
                extraModelInfo.ExtraModelInfoName,
                bodyStyle.BodyStyleName,
                bodyStyleInfo.BodyStyleInfoName,
                rooftopType.RooftopName,
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                CancellationToken.None
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return new List<ModelYear>();
        }

        // Years and months are converted to unsigned values, and a null end month stays null for
        // an open range. For example, start 2015/3 with end 2019/null gives ModelYear(2015, 2019,
        // 3, null, identifier). Convert.ToUInt32 throws OverflowException for a negative value.
        // Every item gets the same ShowModelUkModelYearIdentifier flag from the parameter.
        return modelYears
            .Select(modelYear => new ModelYear(
                Convert.ToUInt32(modelYear.Start.Year),
                Convert.ToUInt32(modelYear.End.Year),
                Convert.ToUInt32(modelYear.Start.Month),
                modelYear.End.Month != null
                    ? Convert.ToUInt32(modelYear.End.Month)
                    : null,
                modelYear.UkIdentifier
            ) { ShowModelUkModelYearIdentifier = show_uk_identifyer })
            .ToList();
    }

    public async Task<IReadOnlyList<SearchVehicle>> GetAllSearchVehiclesAsync(
        DBRegion region,
        CancellationToken cancellationToken
    )
    {
        ICollection<MakeWithModels> searchVehicles = [];
        try
        {
            // The search list covers all vehicle types, so only the region and the language are
            // sent.
            searchVehicles = await vehicleAccessService.GetMakesWithModelsAsync(
                region.As<int>(),
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return [];
        }

        // Flattens each make and its models into one SearchVehicle per make/model pair, so a make
        // with three models gives three entries. NormalizedItemDescription is built by creating a
        // temporary SearchVehicle with the same make, model and type, reading its
        // SearchItemDescription, and removing accents from it, which gives an accent-free copy for
        // matching.
        var searchVehiclesList = searchVehicles.SelectMany(makeWithItsModels =>
            makeWithItsModels.Models.Select(model => new SearchVehicle
            {
                MakeName = makeWithItsModels.Make,
                ModelName = model.Model,
                VehicleType = model.VehicleType,
                NormalizedItemDescription = new SearchVehicle()
                {
                    MakeName = makeWithItsModels.Make,
                    ModelName = model.Model,
                    VehicleType = model.VehicleType,
                }.SearchItemDescription.RemoveAccents(),
            })
        );

        // The query is materialised once and wrapped read-only, so callers cannot add or remove
        // entries.
        return searchVehiclesList.ToList().AsReadOnly();
    }

    public async Task<IReadOnlyList<Vehicle>> GetVehiclesByOemId(
        string oemId,
        DBRegion? region,
        CancellationToken cancellationToken
    )
    {
        // Only a positive region number is sent. A null region, or one whose value is zero or
        // below, is sent as null, e.g. a region with value 0 becomes null and one with value 3
        // stays 3.
        int? dbregion = region?.As<int>() is int regionId and > 0 ? regionId : null;
        ICollection<VehicleDataAccessServices.Vehicle> vehicles = [];
        try
        {
            vehicles = await vehicleAccessService.GetVehiclesByOemIdAsync(
                oemId,
                dbregion,
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return [];
        }

        var returnedVehicles = new List<Vehicle>();
        // Each service vehicle is converted by ToVehicle, in the order returned.
        returnedVehicles.AddRange(vehicles.Select(ToVehicle));

        return (returnedVehicles).AsReadOnly();
    }

    public async Task<IReadOnlyList<Vehicle>> GetVehiclesByQrCode(
        string qrCode,
        DBRegion? region,
        CancellationToken cancellationToken
    )
    {
        // Same positive-only region rule as the OEM-id lookup.
        int? dbregion = region?.As<int>() is int regionId and > 0 ? regionId : null;
        ICollection<VehicleDataAccessServices.Vehicle> vehicles = [];
        try
        {
            vehicles = await vehicleAccessService.GetVehiclesByQrCodeAsync(
                qrCode,
                dbregion,
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return [];
        }

        var returnedVehicles = new List<Vehicle>();
        // Each service vehicle is converted by ToVehicle, as in the OEM-id lookup.
        returnedVehicles.AddRange(vehicles.Select(ToVehicle));

        return (returnedVehicles).AsReadOnly();
    }

    public async Task<Vehicle?> GetVehicleByCrsId(
        uint recId,
        DBRegion? region,
        CancellationToken cancellationToken
    )
    {
        // Same positive-only region rule as the other id-based lookups.
        int? dbregion = region?.As<int>() is int regionId and > 0 ? regionId : null;
        ICollection<VehicleDataAccessServices.Vehicle> vehicles = [];
        try
        {
            // The unsigned record id is converted to the int the service expects.
            vehicles = await vehicleAccessService.GetVehiclesByCrsIdAsync(
                recId.As<int>(),
                dbregion,
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return null;
        }

        // Only the first vehicle returned for the id is mapped and returned.
        return vehicles.Select(ToVehicle).First();
    }

    public async Task<Vehicle?> GetVehicle(
        Make make,
        Model model,
        ModelInfo modelInfo,
        ExtraModelInfo extraModelInfo,
        BodyStyle bodyStyle,
        BodyStyleInfo bodyStyleInfo,
        RooftopType rooftopType,
        ModelYear modelYear,
        VehicleType vt,
        DBRegion region,
        CancellationToken cancellationToken
    )
    {
        // Declared without a value because every path either assigns it from the service or
        // returns null.
        VehicleDataAccessServices.Vehicle vehicle;
        try
        {
            // The chosen ModelYear is sent back as a ModelYears range. Its unsigned start and end
            // values are converted to int, and a missing end month stays null. Its UK identifier
            // is not included in the request.
            vehicle = await vehicleAccessService.GetVehicleAsync(
                Convert.ToInt32(region),
                Convert.ToInt32(vt),
                make.MakeName,
                model.ModelName,
                modelInfo.ModelInfoName,
                extraModelInfo.ExtraModelInfoName,
                bodyStyle.BodyStyleName,
                bodyStyleInfo.BodyStyleInfoName,
                rooftopType.RooftopName,
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                new ModelYears
                {
                    Start = new ModelYearStart
                    {
                        Month = Convert.ToInt32(modelYear.ModelMonthStart),
                        Year = Convert.ToInt32(modelYear.ModelYearStart),
                    },
                    End = new ModelYearEnd
                    {
                        Month = (modelYear.ModelMonthEnd != null)
                            ? Convert.ToInt32(modelYear.ModelMonthEnd.Value)
                            : null,
                        Year = Convert.ToInt32(modelYear.ModelYearEnd),
                    },
                },
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return null;
        }

        // A found vehicle is mapped the same way as in the id-based lookups.
        return ToVehicle(vehicle);
    }

    public async Task<IReadOnlyList<VehicleType>> GetAvailableVehicleTypesForRegion(
        DBRegion region,
        CancellationToken cancellationToken
    )
    {
        ICollection<int> vehicleTypes = [];
        try
        {
            // Region and language are the only filters for this lookup.
            vehicleTypes = await vehicleAccessService.GetAvailableVehicleTypesForRegionAsync(
                region.As<int>(),
                preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                cancellationToken
            );
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return [];
        }

        // Each integer is cast to VehicleType by value, so a number with no named member still
        // yields a VehicleType.
        return vehicleTypes.Cast<VehicleType>().ToList().AsReadOnly();
    }

    /// <summary>
    /// Online mode has no local database version, so a fixed resource text is reported instead.
    /// </summary>
    public Task<string> GetCurrentDatabaseVersion() => Task.FromResult(Resource.ONLINE);

    /// <summary>
    /// Maps a service vehicle record to the app's Vehicle. Each name becomes its wrapper type, the
    /// year range is rebuilt as a ModelYear, and the region, type and CRS id are converted from the
    /// service's numbers. Every method here that returns whole vehicles goes through it.
    /// </summary>
    static Vehicle ToVehicle(VehicleDataAccessServices.Vehicle vehicle)
	{
		Vehicle veh = new()
		{
			VehicleMake = new Make(vehicle.Make),
			VehicleModel = new Model(vehicle.Model),
			VehicleModelInfo = new ModelInfo(vehicle.ModelInfo),
			VehicleExtraModelInfo = new ExtraModelInfo(vehicle.ExtraModelInfo),
			VehicleBodyStyle = new BodyStyle(vehicle.BodyStyle),
			VehicleBodyStyleInfo = new BodyStyleInfo(vehicle.BodyStyleInfo),
			VehicleRooftopType = new RooftopType(vehicle.RooftopType),
		};

		// The end month may be null for an open range, and the null-conditional call keeps it null
		// instead of converting it.
		veh.VehicleModelYear = new ModelYear(
			ModelYearStart: vehicle.ModelYears.Start.Year.As<uint>(),
			ModelYearEnd: vehicle.ModelYears.End.Year.As<uint>(),
			ModelMonthStart: vehicle.ModelYears.Start.Month.As<uint>(),
			ModelMonthEnd: vehicle.ModelYears.End.Month?.As<uint>(),
			UkIdentifier: vehicle.ModelYears.UkIdentifier
		);

		// Region and vehicle type arrive as numbers and are turned into the app's enums.
		veh.VehicleRegion = vehicle.Region.As<DBRegion>();
		veh.VehicleType = vehicle.VehicleType.As<VehicleType>();
		veh.ModelRecId = vehicle.CrsId.As<uint>();
		veh.IsAuthorizedForRescueSheet = vehicle.IsAuthorizedForRescueSheet;

		return veh;
	}
}
