using com.fennozo.CRS.Windows.AppSettingsOptions;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.FileSystem;
using CRS.Tests.Support;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace CRS.Tests.VehicleData;

public class VehicleFavouriteServiceTests : IDisposable
{
    /// <summary>
    /// xUnit makes one instance per test, so each test gets its own folder, removed in Dispose.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("crs-favourites-").FullName;

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    [Fact]
    public void SaveThenLoad_ReadsBackTheFavouritesFromTheFavouritesFile()
    {
        // The folder starts empty, so Load gives no favourites.
        var favourites = NewService().Load();
        Assert.False(favourites.HasFavourites);
        favourites.Favourites.Add(new VehicleFavouriteModel { RecId = 1001 });
        favourites.Favourites.Add(new VehicleFavouriteModel { RecId = 1005, IsExtraModelInfoNameIncluded = true });

        // Save and Load use separate services, so the result comes from the file and not from
        // memory.
        NewService().Save(favourites);
        var loaded = NewService().Load();

        // The relative setting resolves under RootPath.
        Assert.True(File.Exists(Path.Combine(_folder, "Settings", "CRSVehicleFavourites.json")));
        // Order and the flag survive the round trip; the first favourite's flag stays false.
        Assert.Equal([(1001u, false), (1005u, true)], loaded.Favourites.Select(favourite => (favourite.RecId, favourite.IsExtraModelInfoNameIncluded)));
    }

    private CRSVehicleFavouriteService NewService() => new(
        Options.Create(new AppSettings { CRSVehicleFavouriteFile = "Settings/CRSVehicleFavourites.json" }),
        Fake<IDeviceHelperFunctions>.Create((method, _) => method.Name == "get_RootPath" ? _folder : null),
        new FileSystemService(NullLogger<FileSystemService>.Instance));
}
