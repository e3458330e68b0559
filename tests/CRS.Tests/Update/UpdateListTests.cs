using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.UpdateManagement;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;
using com.fennozo.CRSData.Local;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using CRS.Tests.Support;
using CrsServices.Hosts;
using Microsoft.Extensions.DependencyInjection;

namespace CRS.Tests.Update;

/// <summary>
/// Update management's vehicle list of a database version (the business service UpdateManagementViewModel calls):
/// update_list_&lt;version&gt;.xml in the data folder read, filtered to the licence's product, sorted by description
/// and detailed from the local database.
/// </summary>
public class UpdateListTests : IDisposable
{
    /// <summary>
    /// Version appears in the list's file name and in its version attribute, and is passed to
    /// ExecuteAsync.
    /// </summary>
    private const string Version = "2026.12.1";

    /// <summary>
    /// Entries are grouped by product target: all, roadassist and fireservice. One entry has an
    /// empty region, and two list more than one rec_id.
    /// </summary>
    private const string UpdateList = """
        <update_list version="2026.12.1">
          <product target="all">
            <vehicle_info><desc>Volkswagen Golf 8 GTE</desc><region>Europe</region><reason>new</reason><rec_ids><rec_id>1001</rec_id><rec_id>1002</rec_id></rec_ids></vehicle_info>
            <vehicle_info><desc>MAN Lion's City 12 E</desc><region></region><reason>modified</reason><rec_ids><rec_id>1005</rec_id></rec_ids></vehicle_info>
          </product>
          <product target="roadassist">
            <vehicle_info><desc>Audi e-tron (road assist)</desc><region>Europe</region><reason>new</reason><rec_ids><rec_id>1003</rec_id></rec_ids></vehicle_info>
          </product>
          <product target="fireservice">
            <vehicle_info><desc>Tesla Model 3</desc><region>Europe</region><reason>modified</reason><rec_ids><rec_id>1004</rec_id><rec_id>1008</rec_id></rec_ids></vehicle_info>
          </product>
        </update_list>
        """;

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder, and Dispose
    /// removes it.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("crs-updatelist-").FullName;

    [Fact]
    public async Task UpdateListOfAVersionIsFilteredToTheProductSortedAndDetailed()
    {
        using ServiceProvider services = await Build(CRSProduct.CRS_PRODUCTID_STD_FULL, writeList: true);

        IUpdateListResult result = await services.GetRequiredService<IProcessVehicleUpdateListBusinessService>().ExecuteAsync(Version);

        Assert.Equal(Version, result.DatabaseVersion);
        // The roadassist entry is missing because the full product filters it out. The rest are
        // sorted by description.
        Assert.Equal(["MAN Lion's City 12 E", "Tesla Model 3", "Volkswagen Golf 8 GTE"], result.UpdateList.Select(u => u.ModelInfo));
        var golf = result.UpdateList.Last();
        // Rec ids keep the order in which the file lists them.
        Assert.Equal([1001u, 1002u], golf.AvailableRecIds.Select(r => r.RecId.Value));
        // DetailInfo is the localised reason text, a space, then the region. Reading the resource
        // keeps the test valid in any UI culture.
        Assert.Equal($"{CRS.Fennozo.Resources.Windows.Resource.UPDATELIST_REASON_NEW} Europe", golf.DetailInfo);
        Assert.True(result.UpdateList.Single(u => u.ModelInfo == "Tesla Model 3").IsAvailableInMultipleRegions());
        // Under the full licence, every listed entry counts as included.
        Assert.All(result.UpdateList, u => Assert.True(u.IncludedInLicense));
    }

    [Fact]
    public async Task LiteLicenceMarksVehiclesOtherThanCarsAsNotIncluded()
    {
        using ServiceProvider services = await Build(CRSProduct.CRS_PRODUCTID_STD_LITE, writeList: true);

        IUpdateListResult result = await services.GetRequiredService<IProcessVehicleUpdateListBusinessService>().ExecuteAsync(Version);

        // Under the lite licence, entries stay listed but are marked as not included rather than
        // removed.
        Assert.False(result.UpdateList.Single(u => u.ModelInfo == "MAN Lion's City 12 E").IncludedInLicense);
        Assert.True(result.UpdateList.Single(u => u.ModelInfo == "Volkswagen Golf 8 GTE").IncludedInLicense);
    }

    [Fact]
    public async Task VersionWithoutUpdateListHasNoUpdates()
    {
        using ServiceProvider services = await Build(CRSProduct.CRS_PRODUCTID_STD_FULL, writeList: false);

        IUpdateListResult result = await services.GetRequiredService<IProcessVehicleUpdateListBusinessService>().ExecuteAsync(Version);

        // A missing update list gives an empty result, not an exception.
        Assert.False(result.HasUpdates);
    }

    [Fact]
    public async Task DatabaseVersionsWithAnUpdateListAreOfferedNewestFirst()
    {
        using ServiceProvider services = await Build(CRSProduct.CRS_PRODUCTID_STD_FULL, writeList: true);
        string dataFolder = Path.Combine(_folder, "Data");
        // Pooling=False releases the database file when the connection is disposed, so Dispose can
        // delete the folder.
        using (var connection = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={Path.Combine(dataFolder, VehicleDatabase.FileName)};Pooling=False"))
        {
            connection.Open();
            using var insert = connection.CreateCommand();
            // A second version row, and below it its own update list. Both versions then have a
            // list, so both must be offered, newest first.
            insert.CommandText = "INSERT INTO version_history (id, label) VALUES (2, '2026.12.2')";
            insert.ExecuteNonQuery();
        }
        // Version occurs only in the version attribute, so Replace changes nothing else.
        File.WriteAllText(Path.Combine(dataFolder, "update_list_2026.12.2.xml"), UpdateList.Replace(Version, "2026.12.2"));

        IDatabaseVersionHistoryResult result = await services.GetRequiredService<IProcessDatabaseVersionHistoryListBusinessService>().ExecuteAsync();

        Assert.Equal(["2026.12.2", Version], result.DatabaseVersions);
    }

    /// <summary>
    /// This is only the update-management part of the container, over a freshly built database.
    /// </summary>
    private async Task<ServiceProvider> Build(CRSProduct product, bool writeList)
    {
        string dataFolder = Path.Combine(_folder, "Data");
        string database = Path.Combine(dataFolder, VehicleDatabase.FileName);
        Directory.CreateDirectory(dataFolder);
        VehicleDatabase.Build(database);
        if (writeList)
        {
            File.WriteAllText(Path.Combine(dataFolder, $"update_list_{Version}.xml"), UpdateList);
        }

        var activation = ActivationFactory.Make(ActivationInformationStoreType.XML, new StubHttpClientFactory(_ => throw new HttpRequestException("no server")));
        activation.StoreSettings.SetInfoSettings(_folder);
        SubscriptionInfo subscriptionInfo = SubscriptionInfoFactory.Make(activation.StoreSettings);
        subscriptionInfo.Product = product;
        // Only the SubscriptionInfo getter is answered; every other member of IActivation returns
        // its default.
        IActivation activated = Fake<IActivation>.Create((method, _) => method.Name == "get_SubscriptionInfo" ? subscriptionInfo : null);
        var preferences = new CRSPreferences();

        var services = new ServiceCollection();
        services.AddLogging();
        // The property and Load return the same object, so a change made through one is seen
        // through the other.
        services.AddSingleton(Fake<ICRSPreferenceService>.Create((method, _) => method.Name is "get_CRSPreferences" or "Load" ? preferences : null));
        services.AddSingleton(Fake<IDeviceHelperFunctions>.Create((method, _) => method.Name switch
        {
            "GetDataFolderPath" => dataFolder,
            "GetDatabasePath" => database,
            _ => null,
        }));
        services.AddSingleton(Fake<IActivationHelperFunctions>.Create((method, _) => method.Name is "get_Activation" or "InitialiseActivationObject" ? activated : null));
        services.AddSingleton<IFileSystemService, FileSystemService>();
        services.AddTransient<ILocalCRSDataAccess, LocalCRSDataAccess>();
        services.AddSingleton<ILocalDataAccessService, LocalVehicleDataAccessService>();
        services.AddSingleton<IReadUpdateListContentHandler, ReadUpdateListContentHandler>();
        services.AddSingleton<ISortUpdateListContentHandler, SortUpdateListContentHandler>();
        services.AddSingleton<IFilterSortUpdateListContentHandler, FilterSortUpdateListContentHandler>();
        services.AddSingleton<IDetailInfoUpdateListContentHandler, DetailInfoUpdateListContentHandler>();
        services.AddSingleton<IProcessVehicleUpdateListBusinessService, ProcessVehicleUpdateListBusinessService>();
        services.AddSingleton<IGetDatabaseVersionHistoryHandler, GetDatabaseVersionHistoryHandler>();
        services.AddSingleton<IGetDatabaseVersionHistoryUpdateListHandler, GetDatabaseVersionHistoryUpdateListHandler>();
        services.AddSingleton<IProcessDatabaseVersionHistoryListBusinessService, ProcessDatabaseVersionHistoryListBusinessService>();
        ServiceProvider provider = services.BuildServiceProvider();

        // The data-access router initialises the local database service before update management reads from it.
        await provider.GetRequiredService<ILocalDataAccessService>().Initialise();
        return provider;
    }

    /// <summary>
    /// The delete fails if a file in the folder is still open, hence Pooling=False above.
    /// </summary>
    public void Dispose() => Directory.Delete(_folder, recursive: true);
}
