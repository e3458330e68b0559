/*
 * Reports the current product for telemetry; the return may be null.
 */
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Telemetry
{
    public interface ITelemetryEditionSource
    {
        CRSProduct? GetProduct();
    }
}
