using com.fennozo.CRS.Windows.Services;

namespace com.fennozo.CRS.Windows.Telemetry;

/// <summary>
/// Decides whether the session's on-period opens, from three switches:
/// the SDK on/off switch in the settings, the online-connections preference,
/// and, solely on the public release, the usage-metrics preference.
/// </summary>
internal sealed class UsageMetricsGate(TelemetryOptions options, TelemetryBuildInfo build, ICRSPreferenceService preferenceService)
{
    /// <summary>
    /// Whether an on-period may open this session.
    /// The values are read at the moment of the call.
    /// </summary>
    /// <returns>True when an on-period may open: the SDK switch is on, online connections are allowed, and on a public release the usage-metrics switch is on.</returns>
    public bool IsOn()
    {
        // The settings switch is checked first and short-circuits, so preferences are not read
        // when the SDK is off.
        if (!options.Enabled)
        {
            return false;
        }

        // Called at the point of use rather than held at construction, so the
        // freshest LoadPreferences() result is what this reads.
        var preferences = preferenceService.CRSPreferences;
        // Preferences that are not yet loaded count as off.
        if (preferences is null || !preferences.OnlineServicesEnabled)
        {
            return false;
        }

        // Non-public builds skip the usage-metrics preference. A public release with
        // EnableUsageMetrics false returns false, while an internal build with it false returns
        // true.
        return !build.IsPublicRelease || PreConfigurationSwitchesUsageMetricsOn(preferences);
    }

    /// <summary>
    /// The usage-metrics decision. Solely
    /// <see cref="CRS.Windows.Models.Preferences.CRSPreferences.EnableUsageMetrics"/> contributes.
    /// </summary>
    private static bool PreConfigurationSwitchesUsageMetricsOn(CRS.Windows.Models.Preferences.CRSPreferences preferences) =>
        // The settings dialog and this telemetry gate read this same persisted field.
        preferences.EnableUsageMetrics;
}
