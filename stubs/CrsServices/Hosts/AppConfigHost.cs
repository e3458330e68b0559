// Stand-in for Azure App Configuration: the key-values the program reads at start-up.
using System.Security.Cryptography;
using System.Text;

namespace CrsServices.Hosts;

/// <summary>
/// Azure App Configuration: the key-value lookup of the Azure.Data.AppConfiguration client
/// (GET /kv/{key}?label=...&amp;api-version=...). The client signs each request with HMAC-SHA256 from the connection
/// string; the stand-in accepts any signature. Each key the program asks for names the address of one of the
/// stand-in's own hosts.
/// </summary>
public static class AppConfigHost
{
    /// <summary>
    /// The keys the program reads (CRSPreferenceService.SyncSettingsWithAzure) and the host each one points at; the
    /// addresses the program uses as HttpClient base addresses end in '/'.
    /// </summary>
    private static readonly Dictionary<string, string> AddressKeys = new()
    {
        ["subservice_base_address"] = ServiceHosts.Subscription,
        ["api_base_address"] = ServiceHosts.VehicleData + "/",
        ["vrs_base_address"] = ServiceHosts.Vrs + "/",
        ["update_address"] = ServiceHosts.Update + "/",
        ["default_update_address"] = ServiceHosts.UpdateApi,
        ["ocr_service_base_address"] = ServiceHosts.Ocr,
        ["config_base_address"] = ServiceHosts.Config + "/",
        ["documents_base_address"] = ServiceHosts.Document + "/",
        ["handoverprotocol_base_address"] = ServiceHosts.Handover + "/",
    };

    private static readonly DateTimeOffset LastModified = DateTimeOffset.UtcNow;

    public static void MapAppConfigHost(this WebApplication app)
    {
        app.MapGet($"/{ServiceHosts.AppConfig}/kv/{{key}}", (HttpRequest request, string key, string label) =>
        {
            if (!AddressKeys.TryGetValue(key, out var prefix))
            {
                return Results.NotFound();
            }

            var value = ServiceHosts.Address(request, prefix);
            var etag = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{key}\n{label}\n{value}")));
            var setting = new Dictionary<string, object>
            {
                ["etag"] = etag,
                ["key"] = key,
                ["label"] = label,
                ["content_type"] = null,
                ["value"] = value,
                ["tags"] = new Dictionary<string, string>(),
                ["locked"] = false,
                ["last_modified"] = LastModified.ToString("yyyy-MM-ddTHH:mm:ssZ"),
            };

            request.HttpContext.Response.Headers.ETag = $"\"{etag}\"";
            return Results.Json(setting, contentType: "application/vnd.microsoft.appconfig.kv+json; charset=utf-8");
        });
    }
}
