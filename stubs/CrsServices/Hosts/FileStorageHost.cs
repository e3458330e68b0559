// Stand-in for the update file storage: the release files, with HTTP Range requests.
namespace CrsServices.Hosts;

/// <summary>
/// The file storage the program downloads updates from (DrasaZoApiClient: GET
/// &lt;AppSettings:FileStorageAddress&gt;crs-windows-production/&lt;key&gt;): the files of UpdateRelease under their keys,
/// with HTTP Range requests answered (206 Partial Content) so that a broken download resumes.
/// </summary>
public static class FileStorageHost
{
    public static void MapFileStorageHost(this WebApplication app)
    {
        app.MapGet($"/{ServiceHosts.Files}/{UpdateRelease.Container}/{{**key}}", (string key) =>
        {
            string root = Path.GetFullPath(UpdateRelease.StorageFolder);
            string path = Path.GetFullPath(Path.Combine(root, key ?? string.Empty));
            if (!path.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(path))
            {
                return Results.NotFound();
            }

            return Results.File(path, "application/octet-stream", enableRangeProcessing: true);
        });
    }
}
