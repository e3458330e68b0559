// Stand-in for the config service: the licence's remote configuration (Config/LatestAvailableCRSConfig).
using System.Text.Json.Nodes;

namespace CrsServices.Hosts;

/// <summary>
/// The config service (CallaLin ConfigServiceClient, base address &lt;config_base_address&gt;/ConfigService/api/):
/// GET Config/LatestAvailableCRSConfig?licencecode=...&amp;currentversion=..., answering in <c>data</c> the
/// configuration of the licence code it is asked about (PredefinedCRSConfigurationViewModel): the configuration file
/// shipped with the program (004_CRSWindows/Configurations/config.json, copied to data/config) as version 2.0, read
/// from the config service, licensed to that code. A caller that already has version 2.0 or later gets none.
/// </summary>
public static class ConfigHost
{
    public const string ConfigVersion = "2.0";

    public static void MapConfigHost(this WebApplication app)
    {
        // The program joins the base address (which ends in '/') and "/ConfigService/api/": the path may hold "//".
        app.MapGet($"/{ServiceHosts.Config}/{{**path}}", (string path, HttpRequest request) =>
        {
            if (string.IsNullOrEmpty(path?.Trim('/')))
            {
                return Results.Text($"CRS stand-in: {ServiceHosts.Config}");
            }

            if (path.Trim('/') != "ConfigService/api/Config/LatestAvailableCRSConfig")
            {
                return Results.NotFound();
            }

            string licenceCode = request.Query["licencecode"];
            if (string.IsNullOrWhiteSpace(licenceCode))
            {
                return Results.BadRequest(new { statusCode = 400, message = "licencecode is required" });
            }

            if (Version.TryParse(request.Query["currentversion"], out Version current) && current >= Version.Parse(ConfigVersion))
            {
                return Results.Json(new { data = new { crsConfigurationAvailable = false, configurationContent = (string)null } });
            }

            JsonNode config = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", ServiceHosts.Config, "config.json")));
            config["ConfigInfo"]["ConfigVersion"] = ConfigVersion;
            config["ConfigInfo"]["UpdateConfigReader"] = "REMOTE";
            config["LicenceInfo"]["IDCode"] = licenceCode;
            config["LicenceInfo"]["LicenceType"] = "SITE";
            config["LicenceInfo"]["Organisation"] = $"Stand-in organisation {licenceCode}";
            return Results.Json(new { data = new { crsConfigurationAvailable = true, configurationContent = config.ToJsonString() } });
        });
    }
}
