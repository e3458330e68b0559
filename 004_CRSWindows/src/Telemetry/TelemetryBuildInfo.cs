/*
 * Reports one fixed build identity for telemetry. The version text and the public-release flag are
 * literals, while the environment and variant come from the two properties below.
 */
namespace com.fennozo.CRS.Windows.Telemetry;

// The identity of this build, as reported with telemetry.
public sealed record TelemetryBuildInfo(string ServiceVersion, string BackendEnvironment, string BuildVariant, bool IsPublicRelease)
{
    public static TelemetryBuildInfo Current { get; } = new(
        ServiceVersion: "5.0.34+f8ac9d5caf",
        BackendEnvironment: CompiledBackendEnvironment,
        BuildVariant: CompiledBuildVariant,
        IsPublicRelease: true);

    /// <summary>
    /// Fixed to the production name, so DefaultEndpoint resolves this build to the production
    /// endpoint.
    /// </summary>
    private static string CompiledBackendEnvironment
        => TelemetryEnvironment.Production;

    private static string CompiledBuildVariant
        => "standard";
}
