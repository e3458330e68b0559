/*
 * Three lowercase string constants naming build variants in the telemetry namespace.
 */
namespace com.fennozo.CRS.Windows.Telemetry
{
    public static class TelemetryBuildVariant
    {
        public const string Standard = "standard";
        public const string Ass = "ass";
        public const string Aga  = "aga";
    }
}
