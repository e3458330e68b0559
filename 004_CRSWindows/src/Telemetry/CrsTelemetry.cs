/*
 * Turns app events into calls on the Solmevel.OtelSemConv.Metrics recorders, each run inside
 * Record. Private switch methods map each app enum onto its registry counterpart. A value with no
 * mapping yields null, which drops that event. Download timing keeps at most one pending entry in
 * _download: a start replaces it, a stop takes and clears it before recording count and duration,
 * and AppClosing stops it as Cancelled. When on-period state is supplied, a download also has to
 * begin and end in the same nonzero on-period.
 */
namespace com.fennozo.CRS.Windows.Telemetry
{
  using System;
  using System.Threading;
  using com.fennozo.CRS.Windows.Models;
  using com.fennozo.CRS.Windows.ViewModels;
  using com.fennozo.CRSGlobals.Constants.Enums;

  // The one place telemetry is decided. It reads as intent — "this happened" —
  // and owns the mapping from how the rest of the app spells things onto the
  // telemetry registry's vocabulary.
  //
  // Telemetry is best-effort throughout. A failure anywhere inside it is
  // swallowed, so that losing a data point is always preferred over breaking
  // the app.
  //
  // Downloads are one at a time: a start stores a timestamp, the end reads it
  // back. A download is only recorded when its end actually happens.
  public sealed class CrsTelemetry : ICrsTelemetry
  {
    /// <summary>
    /// Supplies the GetTimestamp and GetElapsedTime pair that times downloads.
    /// </summary>
    private readonly TimeProvider _clock;
    /// <summary>
    /// When null, DataReleaseDownloadStopped skips the on-period check.
    /// </summary>
    private readonly OnPeriodState? _onPeriods;
    /// <summary>
    /// Written with Volatile.Write and taken with Interlocked.Exchange, so a stop on another thread
    /// sees the latest start and only one stop can claim it.
    /// </summary>
    private DownloadInProgress? _download;

    /// <summary>
    /// Uses the system clock and no on-period state, so every download that gets a stop is
    /// recorded.
    /// </summary>
    public CrsTelemetry()
      : this(TimeProvider.System)
    {
    }

    // Internal, with the clock that times things and the on-period state
    // injected. Left unsupplied, a download is recorded whatever the on-period.
    internal CrsTelemetry(TimeProvider clock, OnPeriodState? onPeriods = null)
    {
      _clock = clock;
      _onPeriods = onPeriods;
    }

    public void ActivationCompleted(ActivationOutcome outcome)
    {
      Record(() =>
      {
        var registryOutcome = RegistryOutcome(outcome);
        // Null comes only from an outcome value outside the switch, and that attempt goes
        // unrecorded.
        if(registryOutcome is not null)
        {
          Solmevel.OtelSemConv.Metrics.RecordActivationCompleted(registryOutcome);
        }
      });
    }

    private static Solmevel.OtelSemConv.Metrics.ActivationOutcome? RegistryOutcome(
      ActivationOutcome outcome)
    {
      switch(outcome)
      {
        case ActivationOutcome.Success:
          return Solmevel.OtelSemConv.Metrics.ActivationOutcome.Success;
        case ActivationOutcome.InvalidCode:
          return Solmevel.OtelSemConv.Metrics.ActivationOutcome.InvalidCode;
        case ActivationOutcome.NoSeat:
          return Solmevel.OtelSemConv.Metrics.ActivationOutcome.NoSeat;
        case ActivationOutcome.Expired:
          return Solmevel.OtelSemConv.Metrics.ActivationOutcome.Expired;
        case ActivationOutcome.UnsupportedVersion:
          return Solmevel.OtelSemConv.Metrics.ActivationOutcome.UnsupportedVersion;
        case ActivationOutcome.LicenceMismatch:
          return Solmevel.OtelSemConv.Metrics.ActivationOutcome.LicenceMismatch;
        case ActivationOutcome.NetworkError:
          return Solmevel.OtelSemConv.Metrics.ActivationOutcome.NetworkError;
        case ActivationOutcome.Error:
          return Solmevel.OtelSemConv.Metrics.ActivationOutcome.Error;
      }
      // Reached only for values not named above, such as an integer cast to the enum.
      return null;
    }

    public void ScreenViewed(PageViewModelID page)
    {
      Record(() =>
      {
        // The screen view is always counted. A feature use is added only when the page maps to a
        // feature.
        Solmevel.OtelSemConv.Metrics.RecordScreenViewed(TelemetryNames.ScreenName(page));
        var feature = TelemetryNames.FeatureOpenedBy(page);
        if(feature is CrsFeature opened)
        {
          Solmevel.OtelSemConv.Metrics.RecordFeatureUsed(TelemetryNames.FeatureName(opened));
        }
      });
    }

    public void ScreenLeft(PageViewModelID page, TimeSpan timeOnScreen)
    {
      Record(() =>
      {
        // The duration is recorded in milliseconds under the screen's telemetry name.
        Solmevel.OtelSemConv.Metrics.RecordScreenDuration(
          timeOnScreen.TotalMilliseconds, TelemetryNames.ScreenName(page));
      });
    }

    public void FeatureUsed(CrsFeature feature)
    {
      Record(() =>
      {
        Solmevel.OtelSemConv.Metrics.RecordFeatureUsed(TelemetryNames.FeatureName(feature));
      });
    }

    public void LaunchCompleted(TimeSpan sinceProcessStart)
    {
      Record(() =>
      {
        // Every launch is reported as Cold, with the time since process start in milliseconds.
        Solmevel.OtelSemConv.Metrics.RecordLaunchDuration(
          sinceProcessStart.TotalMilliseconds,
          Solmevel.OtelSemConv.Metrics.LaunchType.Cold);
      });
    }

    private static void Record(Action action)
    {
      try
      {
        // Exceptions from the mapping and the metric calls alike are caught here and dropped.
        action();
      }
      catch(Exception)
      {
      }
    }

    // Stores the start of a download, together with the on-period it began in.
    public void DataReleaseDownloadStarted(DBRegion region)
    {
      Record(() =>
      {
        var registryRegion = RegistryRegion(region);
        if(registryRegion is not null)
        {
          // A second start before any stop overwrites the first, and the first is then never
          // recorded. An unmapped region leaves any pending download in place.
          Volatile.Write(ref _download, new DownloadInProgress(
            registryRegion, _clock.GetTimestamp(), _onPeriods?.Current));
        }
      });
    }

    public void DataReleaseDownloadStopped(DataReleaseDownloadOutcome outcome)
    {
      Record(() =>
      {
        // The entry is taken and cleared in one step. A stop with no start, or a second stop,
        // finds null and records nothing.
        var started = Interlocked.Exchange(ref _download, null);
        if(started is null)
        {
          return;
        }

        // The entry is already cleared at this point, so an unmapped outcome discards the download
        // for good.
        var registryOutcome = RegistryOutcome(outcome);
        if(registryOutcome is null)
        {
          return;
        }

        // For example, a download started in on-period 3 and stopped in on-period 4 is dropped,
        // and so is one started in on-period 0.
        if(_onPeriods is not null &&
          (started.OnPeriod == 0 || started.OnPeriod != _onPeriods.Current))
        {
          return;
        }

        // The time is measured from the stored timestamp to now and converted to seconds.
        double seconds = _clock.GetElapsedTime(started.StartedAt).TotalSeconds;

        Solmevel.OtelSemConv.Metrics.RecordDataReleaseDownloadCompleted(
          registryOutcome,
          started.Region);
        Solmevel.OtelSemConv.Metrics.RecordDataReleaseDownloadDuration(
          seconds,
          registryOutcome,
          started.Region);
      });
    }

    // Records any download still in progress as cancelled, when the app is
    // closing.
    internal void AppClosing()
    {
      // With nothing pending this records nothing, because the stop finds no entry.
      DataReleaseDownloadStopped(DataReleaseDownloadOutcome.Cancelled);
    }

    private static Solmevel.OtelSemConv.Metrics.DataReleaseRegion? RegistryRegion(
      DBRegion region)
    {
      switch(region)
      {
        case DBRegion.DB_REGION_USA:
          return Solmevel.OtelSemConv.Metrics.DataReleaseRegion.Usa;
        case DBRegion.DB_REGION_EU:
          return Solmevel.OtelSemConv.Metrics.DataReleaseRegion.Eu;
        case DBRegion.DB_REGION_PACIFIC:
          return Solmevel.OtelSemConv.Metrics.DataReleaseRegion.Pacific;
        case DBRegion.DB_REGION_RSA:
          return Solmevel.OtelSemConv.Metrics.DataReleaseRegion.Rsa;
        case DBRegion.DB_REGION_UK:
          return Solmevel.OtelSemConv.Metrics.DataReleaseRegion.Uk;
      }
      // A null here makes DataReleaseDownloadStarted store nothing.
      return null;
    }

    private static Solmevel.OtelSemConv.Metrics.DataReleaseDownloadOutcome?
      RegistryOutcome(DataReleaseDownloadOutcome outcome)
    {
      switch(outcome)
      {
        case DataReleaseDownloadOutcome.Success:
          return Solmevel.OtelSemConv.Metrics.DataReleaseDownloadOutcome.Success;
        case DataReleaseDownloadOutcome.Error:
          return Solmevel.OtelSemConv.Metrics.DataReleaseDownloadOutcome.Error;
        case DataReleaseDownloadOutcome.Cancelled:
          return Solmevel.OtelSemConv.Metrics.DataReleaseDownloadOutcome.Cancelled;
      }
      // A null here makes DataReleaseDownloadStopped discard the taken download.
      return null;
    }

    public void VehicleLookupCompleted(
      VehicleLookupMethod method,
      VehicleLookupOutcome outcome,
      DatabaseSource dataSource,
      TimeSpan? duration)
    {
      Record(() =>
      {
        var registryMethod = RegistryMethod(method);
        var registryOutcome = RegistryOutcome(outcome);
        var registrySource = RegistryDataSource(dataSource);
        // If any one of the three values is unmapped, both the count and the duration are skipped.
        if(registryMethod is null ||
          registryOutcome is null ||
          registrySource is null)
        {
          return;
        }

        // The duration is optional; the count is recorded either way.
        Solmevel.OtelSemConv.Metrics.RecordVehicleLookupCompleted(
          registrySource,
          registryMethod,
          registryOutcome);

        if(duration is TimeSpan elapsed)
        {
          // The duration is recorded in milliseconds, with the same three dimensions as the count.
          Solmevel.OtelSemConv.Metrics.RecordVehicleLookupDuration(
            elapsed.TotalMilliseconds,
            registrySource,
            registryMethod,
            registryOutcome);
        }
      });
    }

    public void RescueSheetViewed(DatabaseSource dataSource)
    {
      Record(() =>
      {
        var registrySource = RegistryDataSource(dataSource);
        // A source with no mapping means the view goes unrecorded.
        if(registrySource is not null)
        {
          Solmevel.OtelSemConv.Metrics.RecordRescueSheetViewed(registrySource);
        }
      });
    }

    private static Solmevel.OtelSemConv.Metrics.VehicleLookupMethod? RegistryMethod(
      VehicleLookupMethod method)
    {
      switch(method)
      {
        case VehicleLookupMethod.LicencePlate:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupMethod.LicencePlate;
        case VehicleLookupMethod.Vin:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupMethod.Vin;
        case VehicleLookupMethod.QrCode:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupMethod.QrCode;
        case VehicleLookupMethod.Ocr:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupMethod.Ocr;
        case VehicleLookupMethod.Barcode:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupMethod.Barcode;
        case VehicleLookupMethod.CrsId:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupMethod.CrsId;
        case VehicleLookupMethod.OemId:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupMethod.OemId;
        case VehicleLookupMethod.MakeModel:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupMethod.MakeModel;
        case VehicleLookupMethod.Favourite:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupMethod.Favourite;
      }
      // A method not listed gives null, which drops the lookup.
      return null;
    }

    private static Solmevel.OtelSemConv.Metrics.VehicleLookupOutcome? RegistryOutcome(
      VehicleLookupOutcome outcome)
    {
      switch(outcome)
      {
        case VehicleLookupOutcome.Found:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupOutcome.Found;
        case VehicleLookupOutcome.NotFound:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupOutcome.NotFound;
        case VehicleLookupOutcome.Error:
          return Solmevel.OtelSemConv.Metrics.VehicleLookupOutcome.Error;
      }
      // An outcome not listed gives null, which drops the lookup.
      return null;
    }

    private static Solmevel.OtelSemConv.Metrics.VehicleDataSource? RegistryDataSource(
      DatabaseSource dataSource)
    {
      switch(dataSource)
      {
        case DatabaseSource.Local:
          return Solmevel.OtelSemConv.Metrics.VehicleDataSource.Local;
        case DatabaseSource.Online:
          return Solmevel.OtelSemConv.Metrics.VehicleDataSource.Online;
      }
      // Only Local and Online map; any other source gives null.
      return null;
    }

    /// <summary>
    /// The region is stored already translated. StartedAt is a TimeProvider timestamp, not a date.
    /// OnPeriod is the on-period current at the start, or null without on-period state.
    /// </summary>
    private sealed record DownloadInProgress(
      Solmevel.OtelSemConv.Metrics.DataReleaseRegion Region,
      long StartedAt,
      long? OnPeriod);
  }
}
