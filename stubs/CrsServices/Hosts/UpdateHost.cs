// Stand-in for the DrasaZo update server: the dataConfig.json of a software version.
namespace CrsServices.Hosts;

/// <summary>
/// The update (DrasaZo) server (DrasaZoClient, base address &lt;update_address&gt;): GET
/// CRSUpdates/win/&lt;software version&gt;/dataConfig.json, the data configuration of the release for that software
/// version (DbDataConfig), read as plain JSON. It names the full release of UpdateRelease; the files it names are
/// downloaded from the file storage (FileStorageHost) under their own names.
/// </summary>
public static class UpdateHost
{
    public static void MapUpdateHost(this WebApplication app)
    {
        app.MapGet($"/{ServiceHosts.Update}/CRSUpdates/win/{{version}}/dataConfig.json",
            (string version) => Results.Json(UpdateApiHost.DataConfig(UpdateRelease.FullDatabase)));
    }
}
