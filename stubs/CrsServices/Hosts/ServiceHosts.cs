// Part of the stand-in server stubs/CrsServices: the path prefix of each host it serves and their reachability check.
namespace CrsServices.Hosts;

/// <summary>
/// The path prefix of each host the stand-in serves, and the reachability check every host answers.
/// </summary>
public static class ServiceHosts
{
    public const string Subscription = "subscription";
    public const string Config = "config";
    public const string UpdateApi = "updateapi";
    public const string Update = "update";
    public const string Files = "files";
    public const string Vrs = "vrs";
    public const string VehicleData = "vehicledata";
    public const string Graphic = "graphic";
    public const string Document = "document";
    public const string Ocr = "ocr";
    public const string Token = "token";
    public const string Handover = "handover";
    public const string AppConfig = "appconfig";
    public const string Telemetry = "telemetry";

    public static readonly string[] All =
    [
        Subscription, Config, UpdateApi, Update, Files, Vrs, VehicleData, Graphic, Document, Ocr, Token, Handover,
        AppConfig, Telemetry,
    ];

    /// <summary>
    /// The base address of a host, as seen by the caller: the scheme, host and port of its own request plus the prefix.
    /// </summary>
    public static string Address(HttpRequest request, string prefix)
        => $"{request.Scheme}://{request.Host}{request.PathBase}/{prefix}";

    /// <summary>
    /// The program's reachability check (HelperFunctions/Network.IsRemoteReachable) sends a GET to the host's base
    /// address and counts any success status as reachable: every host answers it with 200.
    /// </summary>
    public static void MapReachability(this WebApplication app)
    {
        foreach (var prefix in All)
        {
            app.MapGet($"/{prefix}", () => Results.Text($"CRS stand-in: {prefix}"));
        }
    }
}
