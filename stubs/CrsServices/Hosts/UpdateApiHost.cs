// Stand-in for the update service API: latest configuration, available data and software updates.
namespace CrsServices.Hosts;

/// <summary>
/// The update service API (MineLix UpdateServiceClient, base address &lt;default_update_address&gt;/UpdateService/api/):
/// GET Update/LatestAvailableConfig, Update/AvailableUpdates and Update/AvailableSoftwareUpdate with the filter's
/// properties as lower-case query parameters; every reply is wrapped in <c>data</c>. The answers come from
/// UpdateRelease: the full data release, the incremental update after it and the latest software version.
/// </summary>
public static class UpdateApiHost
{
    public static void MapUpdateApiHost(this WebApplication app)
    {
        string api = $"/{ServiceHosts.UpdateApi}/UpdateService/api/Update";

        // ConfigFilter (currentdb, softwareversion, os, osversionnumber, buildtype) -> ConfigResultViewModel.
        app.MapGet($"{api}/LatestAvailableConfig", (HttpRequest request) =>
        {
            string currentDb = request.Query["currentdb"];
            return Data(new
            {
                appConfig = new { version = UpdateRelease.SoftwareVersion, minOS = "10.0", source = UpdateRelease.InstallerKey },
                dataConfig = DataConfig(UpdateRelease.IncrementalDatabase),
                newSoftwareUpdateAvailable = IsOlder(request.Query["softwareversion"], UpdateRelease.SoftwareVersion),
                newDatabaseUpdateAvailable = currentDb != UpdateRelease.IncrementalDatabase,
            });
        });

        // VehicleFilterData (currentdb, latestavailabledb) -> AvailableUpdateViewModel: from the full release's
        // database the incremental update's files, from any other database the full release and its database.
        app.MapGet($"{api}/AvailableUpdates", (HttpRequest request) =>
        {
            string currentDb = request.Query["currentdb"];
            string release = UpdateRelease.Release;
            if (currentDb == UpdateRelease.IncrementalDatabase)
            {
                return Data(new { });
            }

            if (currentDb == UpdateRelease.FullDatabase)
            {
                string incremental = UpdateRelease.IncrementalDatabase;
                string folder = $"CRSUpdates/{release}/{incremental}/";
                return Data(new
                {
                    databaseSelectionFile = new { name = incremental, release },
                    databaseInfoFiles = new[] { new { name = incremental, release } },
                    databaseFiles = UpdateRelease.IncrementalVehicleFiles.Select(file => new
                    {
                        name = file,
                        release,
                        version = incremental,
                        updatePackage = incremental,
                        vehicleFileNr = file,
                    }),
                    updateInfo = new
                    {
                        totalDownloadSize = UpdateRelease.Size($"{folder}crs_selection_{incremental}.zip")
                            + UpdateRelease.Size($"{folder}update_list_{incremental}.xml")
                            + UpdateRelease.IncrementalVehicleFiles.Sum(file => UpdateRelease.Size($"{folder}{file}.mpfz")),
                    },
                });
            }

            string full = UpdateRelease.FullDatabase;
            return Data(new
            {
                databaseSelectionFile = new { name = full, release },
                databaseInfoFiles = new[] { new { name = full, release } },
                releaseFile = new { name = release, release },
                updateInfo = new
                {
                    totalDownloadSize = UpdateRelease.Size($"CRSUpdates/{release}/{full}/crs_selection_{full}.zip")
                        + UpdateRelease.Size($"CRSUpdates/{release}/{full}/update_list_{full}.xml")
                        + UpdateRelease.Size($"CRSUpdates/{release}/{UpdateRelease.ReleaseFileName}"),
                },
            });
        });

        // SoftwareUpdateFilter (os, osversionnumber, buildtype, softwareversion) -> AvailableSoftwareUpdateViewModel:
        // version and source (the installer's key in the file storage) when a later version exists, else both empty.
        app.MapGet($"{api}/AvailableSoftwareUpdate", (HttpRequest request) =>
            IsOlder(request.Query["softwareversion"], UpdateRelease.SoftwareVersion)
                ? Data(new { version = UpdateRelease.SoftwareVersion, source = UpdateRelease.InstallerKey })
                : Data(new { version = (string)null, source = (string)null }));
    }

    /// <summary>
    /// The data configuration of the release (DataConfigViewModel): the update (DrasaZo) server's dataConfig.json
    /// names the full release's database as the latest one, the update service API the incremental update's.
    /// </summary>
    public static object DataConfig(string latestDatabase) => new
    {
        dataRelease = UpdateRelease.Release,
        latestDatabase,
        releaseFileName = UpdateRelease.ReleaseFileName,
        releaseFileSize = UpdateRelease.Size(UpdateRelease.ReleaseFileName),
        firstUpdate = UpdateRelease.IncrementalDatabase,
        finalUpdate = false,
    };

    private static IResult Data(object data) => Results.Json(new { data });

    private static bool IsOlder(string version, string latest)
        => !Version.TryParse(version, out Version current) || current < Version.Parse(latest);
}
