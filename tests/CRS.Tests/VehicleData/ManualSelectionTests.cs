using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;

namespace CRS.Tests.VehicleData;

/// <summary>
/// This collection keeps these tests from running alongside others that also set the shared
/// AppConfiguration.Instance.
/// </summary>
[Collection(nameof(AppConfiguration))]
public class ManualSelectionTests
{
    [Fact]
    public Task ManualSelection_OnTheLocalDatabase_WalksFromVehicleTypeToVehicle() => WalkFromVehicleTypeToVehicle(DatabaseSource.Local);

    [Fact]
    public Task ManualSelection_ThroughTheOnlineService_WalksFromVehicleTypeToVehicle() => WalkFromVehicleTypeToVehicle(DatabaseSource.Online);

    /// <summary>The steps of ManualSelectionViewModel through the router, as the preferences' database source chooses.</summary>
    private static async Task WalkFromVehicleTypeToVehicle(DatabaseSource source)
    {
        using var setup = new VehicleDataSetup(source);
        var router = setup.Router;
        var region = DBRegion.DB_REGION_EU;

        var vehicleTypes = await router.GetAvailableVehicleTypesForRegion(region);
        // This asserts the order of the types as well as the set.
        Assert.Equal([VehicleType.VEHICLE_TYPE_CAR, VehicleType.VEHICLE_TYPE_TRUCK, VehicleType.VEHICLE_TYPE_BUS, VehicleType.VEHICLE_TYPE_MOTOR], vehicleTypes);
        var car = VehicleType.VEHICLE_TYPE_CAR;

        var makes = await router.GetMakes(car, region);
        // Makes come back in alphabetical order.
        Assert.Equal(["Tesla", "Toyota", "Volkswagen"], makes.Select(make => make.MakeName));
        Make make = makes.Single(m => m.MakeName == "Volkswagen");
        // Each Assert.Single step needs exactly one choice at that level, or the walk fails there.
        Model model = Assert.Single(await router.GetModels(make, false, car, region));
        ModelInfo modelInfo = Assert.Single(await router.GetModelInfos(false, make, model, car, region));
        ExtraModelInfo extraModelInfo = Assert.Single(await router.GetExtraModelInfos(make, model, modelInfo, car, region));
        BodyStyle bodyStyle = Assert.Single(await router.GetBodyStyles(make, model, modelInfo, extraModelInfo, car, region));
        BodyStyleInfo bodyStyleInfo = Assert.Single(await router.GetBodyStyleInfos(make, model, modelInfo, extraModelInfo, bodyStyle, car, region));
        var rooftopTypes = await router.GetRooftopTypes(make, model, modelInfo, extraModelInfo, bodyStyle, bodyStyleInfo, car, region);
        // Rooftops are sorted before comparing, so the router's order is not asserted. Steel roof
        // is then picked by name.
        Assert.Equal(["Panoramic glass roof", "Steel roof"], rooftopTypes.Select(rooftop => rooftop.RooftopName).Order());
        RooftopType steelRoof = rooftopTypes.Single(rooftop => rooftop.RooftopName == "Steel roof");
        ModelYear modelYear = Assert.Single(await router.GetModelYears(false, make, model, modelInfo, extraModelInfo, bodyStyle, bodyStyleInfo, steelRoof, car, region));
        // The model year runs from March 2020 to December 2024; all four parts are unsigned.
        Assert.Equal((2020u, 3u, 2024u, 12u), (modelYear.ModelYearStart, modelYear.ModelMonthStart, modelYear.ModelYearEnd, modelYear.ModelMonthEnd));

        Vehicle vehicle = await router.GetVehicle(make, model, modelInfo, extraModelInfo, bodyStyle, bodyStyleInfo, steelRoof, modelYear, car, region);

        Assert.Equal(1001u, vehicle.ModelRecId);
        Assert.Equal(("Golf", "VIII", "GTE", "Hatchback", "5 doors"),
            (vehicle.VehicleModel.ModelName, vehicle.VehicleModelInfo.ModelInfoName, vehicle.VehicleExtraModelInfo.ExtraModelInfoName,
                vehicle.VehicleBodyStyle.BodyStyleName, vehicle.VehicleBodyStyleInfo.BodyStyleInfoName));
        // The vehicle keeps the region it was looked up in.
        Assert.Equal(region, vehicle.VehicleRegion);
    }
}
