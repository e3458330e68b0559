namespace com.fennozo.CRS.Windows.Telemetry
{
  using System.Threading;
  using OpenTelemetry;
  using OpenTelemetry.Metrics;

  // A periodic reader that can be told to stop.
  //
  // Discard() makes OnCollect, which the reader runs before every export, return
  // at once without collecting, so that taking the reader down no longer waits
  // on further exports.
  internal sealed class DiscardableReader : PeriodicExportingMetricReader
  {
    private int _discarded;

    public DiscardableReader(
      BaseExporter<Metric> exporter,
      int exportIntervalMilliseconds,
      int exportTimeoutMilliseconds)
      : base(exporter, exportIntervalMilliseconds, exportTimeoutMilliseconds)
    {
    }

    // Asks the reader to stop exporting, and returns at once. An export already
    // in flight is not cancelled, but every collection after it looks first.
    public void Discard()
    {
      // Volatile pairs with the read in OnCollect on the export thread, so no lock is needed.
      Volatile.Write(ref _discarded, 1);
    }

    protected override bool OnCollect(int timeoutMilliseconds)
    {
      // Once discarded, base.OnCollect is never called and the collection reports success. The
      // flag is never reset.
      return Volatile.Read(ref _discarded) == 1 || base.OnCollect(timeoutMilliseconds);
    }
  }
}
