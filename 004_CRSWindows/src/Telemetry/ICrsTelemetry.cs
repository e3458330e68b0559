/*
 * Defines the telemetry events the app records: screen views and time on screen, feature use,
 * launch time, vehicle lookups, activation results, rescue sheet views, and data release downloads
 * started per region and stopped with an outcome.
 */
using System;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.ViewModels;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Telemetry
{
    public interface ICrsTelemetry
    {
        void ScreenViewed(PageViewModelID page);
        void ScreenLeft(PageViewModelID page, TimeSpan timeOnScreen);
        void FeatureUsed(CrsFeature feature);
        void LaunchCompleted(TimeSpan sinceProcessStart);

        /// <summary>
        /// Duration is nullable, so a lookup can be reported without timing.
        /// </summary>
        void VehicleLookupCompleted(
            VehicleLookupMethod method,
            VehicleLookupOutcome outcome,
            DatabaseSource dataSource,
            TimeSpan? duration);

        void ActivationCompleted(ActivationOutcome outcome);
        void RescueSheetViewed(DatabaseSource dataSource);
        void DataReleaseDownloadStarted(DBRegion region);
        void DataReleaseDownloadStopped(DataReleaseDownloadOutcome outcome);
    }
}
