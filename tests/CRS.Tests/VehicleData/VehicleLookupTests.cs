using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace CRS.Tests.VehicleData;

[Collection(nameof(AppConfiguration))]
public class VehicleLookupTests : IDisposable
{
    /// <summary>
    /// Each test builds its own local database through a new instance.
    /// </summary>
    private readonly VehicleDataSetup _setup = new(DatabaseSource.Local);

    public void Dispose() => _setup.Dispose();

    [Fact]
    public async Task GetVehicleByCrsId_FindsTheVehicleOfThatId()
    {
        var vehicle = await _setup.Router.GetVehicleByCrsId(1005);

        Assert.Equal(("MAN", "Lion's City", VehicleType.VEHICLE_TYPE_BUS), (vehicle.VehicleMake.MakeName, vehicle.VehicleModel.ModelName, vehicle.VehicleType));
    }

    [Fact]
    public async Task GetVehiclesByOemId_FindsEveryVehicleOfTheIdInTheRegionAndNoneForAMalformedId()
    {
        // Both records share this id in the EU region.
        var vehicles = await _setup.Router.GetVehiclesByOemId("12-345-6789", DBRegion.DB_REGION_EU);
        // This id is looked up in the USA region and gives record 1008 only.
        var otherRegion = await _setup.Router.GetVehiclesByOemId("34-567-8901", DBRegion.DB_REGION_USA);
        // This id has the same digits grouped 2-4-3 rather than 2-3-4, and no region is passed.
        var malformed = await _setup.Router.GetVehiclesByOemId("12-3456-789");

        Assert.Equal([1001u, 1002u], vehicles.Select(vehicle => vehicle.ModelRecId).Order());
        Assert.Equal(1008u, Assert.Single(otherRegion).ModelRecId);
        Assert.Empty(malformed);
    }

    [Fact]
    public async Task GetVehiclesByQrCode_FindsTheVehiclesOfTheScannedText()
    {
        // This is the scanned text as is. Two records of the same model answer it.
        var vehicles = await _setup.Router.GetVehiclesByQrCode("qr.crs.example/v/TESLA-MODEL3-LR");

        Assert.Equal([1004u, 1008u], vehicles.Select(vehicle => vehicle.ModelRecId).Order());
        Assert.All(vehicles, vehicle => Assert.Equal("Model 3", vehicle.VehicleModel.ModelName));
    }
}
