/*
 * Maps the two known environment names to their metrics endpoints.
 */
namespace com.fennozo.CRS.Windows.Telemetry;

// The environment vocabulary, and the endpoint each one names.
public static class TelemetryEnvironment
{
    public const string Development = "development";
    public const string Production = "production";

    /// <summary>
    /// The match is exact and case-sensitive; any other name, including null, yields an empty
    /// string instead of throwing.
    /// </summary>
    internal static string DefaultEndpoint(string environment) => environment switch
    {
        Development => "https://telemetry-dev.example/v1/metrics",
        Production => "https://telemetry.example/v1/metrics",
        _ => string.Empty
    };
}
