using com.fennozo.BriviDex.Models.VRSReply;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRSAppConfiguration;
using CRS.Tests.Support;
using CRS.Tests.VehicleData;
using Microsoft.Extensions.DependencyInjection;

namespace CRS.Tests.Vrs;

/// <summary>
/// VehicleDataSetup sets the shared AppConfiguration, hence this collection.
/// </summary>
[Collection(nameof(AppConfiguration))]
public class DispatchCenterResultsTests
{
    /// <summary>
    /// DCResults as DispatchCenterResultsViewModel makes it on a refresh: the activation (licence already checked) and
    /// the local vehicle database of VehicleDataSetup, the VRS of the stand-in.
    /// </summary>
    [Fact]
    public async Task GetDcResults_GivesTheSharedRegistrationsWithTheVehiclesOfTheDatabase()
    {
        using var data = new VehicleDataSetup(DatabaseSource.Local);
        var preferences = new CRSPreferences { VrsServiceBaseAddress = StubServer.Url("vrs/") };
        // The remaining fakes answer null to every member.
        var dcResults = new DCResults(Fake<ICRSPreferenceService>.Create((method, _) => method.Name == nameof(ICRSPreferenceService.Load) ? preferences : null),
            data.Services.GetRequiredService<IActivationHelperFunctions>(), VrsSetup.HttpClientFactory,
            Fake<ICheckFennozoServiceReachabilityBusinessService>.Create(), Fake<IDeviceHelperFunctions>.Create(), data.Router);

        var items = await dcResults.GetDcResults();

        var item = Assert.Single(items);
        var vehicleResult = Assert.IsType<VehicleResult>(item.ItemObject);
        Assert.Equal(("GH456J", "Tesla Model 3, 2021", 1847u), (item.RegNr, item.ItemDescription, item.WeightInKg));
        // The record ids come from the local database, and their order is asserted.
        Assert.Equal([1004u, 1008u], vehicleResult.CRSResults.Select(r => r.RecId));
        Assert.True(item.IsIncludedInLicense);
        // LastRefreshTime is static, so only its presence after a refresh is checked.
        Assert.NotNull(DCResults.LastRefreshTime);
    }
}
