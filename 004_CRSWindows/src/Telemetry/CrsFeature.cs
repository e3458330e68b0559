/*
 * Features whose use is reported through the telemetry FeatureUsed call.
 */
namespace com.fennozo.CRS.Windows.Telemetry
{
    public enum CrsFeature
    {
        SharedVehicleResults,
        HandoverProtocol,
        Favourites,
        Settings,
        Download,
        MainMenuEditor
    }
}
