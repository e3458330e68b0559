using OpenTelemetry.Metrics;

namespace com.fennozo.CRS.Windows.Telemetry;

// One period during which telemetry is on: the provider, and the reader it exports through.
internal sealed class OnPeriod
{
    private MeterProvider _provider;
    private DiscardableReader _reader;

    public OnPeriod(MeterProvider provider, DiscardableReader reader)
    {
        _provider = provider;
        _reader = reader;
    }

    public MeterProvider Provider => _provider;

    /// <summary>
    /// The reader is discarded before the provider is disposed; the holder uses this as its stop
    /// that exports nothing.
    /// </summary>
    public void Stop()
    {
        _reader.Discard();
        _provider.Dispose();
    }
}
