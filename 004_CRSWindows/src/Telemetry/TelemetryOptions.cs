/*
 * Telemetry settings under the "Telemetry" section name. Telemetry is on by default and exports
 * every 60 seconds with a 3-second timeout; the endpoint is unset.
 */
namespace com.fennozo.CRS.Windows.Telemetry;

public sealed class TelemetryOptions
{
    public const string SectionName = "Telemetry";

    public bool Enabled { get; set; } = true;

    public string OtlpEndpoint { get; set; }

    public int ExportIntervalSeconds { get; set; } = 60;
    public int ExportTimeoutSeconds { get; set; } = 3;
}
