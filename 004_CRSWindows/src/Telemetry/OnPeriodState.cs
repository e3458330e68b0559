using System.Threading;

namespace com.fennozo.CRS.Windows.Telemetry;

// The live answer to "Are you on?" right now - and whether, since this process started,
// the app has ever asked that question and been answered "on".
// It is handed to both sides that watch it - the screen tracker, and the holder.
internal sealed class OnPeriodState
{
    private long _current;
    /// <summary>
    /// Each begun period takes the next id, so ids start at 1 and 0 stays free to mean off.
    /// </summary>
    private long _issued;
    private int _evaluated;
    private bool _onSinceStartup;

    // The on-period that is open right now; 0 while telemetry is off.
    public long Current => Interlocked.Read(ref _current);

    public bool OnSinceStartup => Volatile.Read(ref _onSinceStartup);

    public event Action Began;

    public void ReportBegan()
    {
        // Only the very first report can set OnSinceStartup. A begin that follows an earlier end
        // leaves it false.
        if (Interlocked.Exchange(ref _evaluated, 1) == 0) Volatile.Write(ref _onSinceStartup, true);
        Interlocked.Exchange(ref _current, Interlocked.Increment(ref _issued));
        Began?.Invoke();
    }

    public void ReportEnded()
    {
        Interlocked.Exchange(ref _evaluated, 1);
        // Once any period ends, OnSinceStartup stays false for the rest of the process.
        Volatile.Write(ref _onSinceStartup, false);
        Interlocked.Exchange(ref _current, 0);
    }
}
