using com.fennozo.CRS.Windows.Services;
using Microsoft.Extensions.Logging;
using OpenTelemetry.Metrics;

namespace com.fennozo.CRS.Windows.Telemetry;

// Owns the MeterProvider's lifetime in the UI process.
internal sealed class TelemetryHolder : IDisposable
{
    private readonly UsageMetricsGate _gate;
    private readonly ICRSPreferenceService _preferences;
    private readonly Func<IServiceProvider, OnPeriod> _build;
    private readonly IServiceProvider _services;
    private readonly OnPeriodState _onPeriods;
    private readonly ILogger<TelemetryHolder> _logger;

    // Work queue: every transition and both flushes run here, in submission order,
    // and each task is built from the previous one's continuation -
    // so the tail is vacant whenever the queue is, and Settled returns without waiting.
    private readonly object _queue = new();
    /// <summary>
    /// Starting from a completed task lets the first queued work run at once.
    /// </summary>
    private Task _tail = Task.CompletedTask;

    private OnPeriod _period;
    private bool _started;
    private bool _disposed;

    public TelemetryHolder(
        UsageMetricsGate gate,
        ICRSPreferenceService preferences,
        IServiceProvider services,
        OnPeriodState onPeriods,
        Func<IServiceProvider, OnPeriod> build,
        ILogger<TelemetryHolder> logger = null)
    {
        _gate = gate;
        _preferences = preferences;
        _services = services;
        _onPeriods = onPeriods;
        _build = build;
        _logger = logger;
    }

    public MeterProvider MeterProvider => Volatile.Read(ref _period)?.Provider;

    // Everything queued so far has run. Already-complete when the queue is vacant.
    public Task Settled { get { lock (_queue) return _tail; } }

    public void Start()
    {
        lock (_queue)
        {
            // Start takes effect only once, and does nothing after Dispose.
            if (_started || _disposed) return;
            _started = true;
        }
        // Every save after this point queues another Apply behind the first one.
        _preferences.PreferencesSaved += OnPreferencesSaved;
        Enqueue(Apply);
    }

    // Ends the current period through a shutdown, which exports what it holds; waits at most the timeout.
    public void Flush(TimeSpan timeout)
        => Enqueue(() =>
        {
            Apply();
            var period = _period;
            if (period is not null)
            {
                // Shutdown takes milliseconds, so 2.5 s becomes 2500. The same timeout also bounds
                // the wait on the queue, which may give up while this still runs.
                period.Provider.Shutdown((int)timeout.TotalMilliseconds);
                period.Provider.Dispose();
                _period = null;
                // The next Apply opens a new period if the gate is still on.
                _onPeriods.ReportEnded();
            }
        }).Wait(timeout);

    public void Dispose()
    {
        // Set under the queue lock so a racing Start sees it, and every Apply queued after this
        // stops rather than opens.
        lock (_queue) _disposed = true;
        _preferences.PreferencesSaved -= OnPreferencesSaved;
        // Queue-driven work has no bound - a slow call shouldn't stop app shutdown.
        try { Enqueue(StopWithoutExport).Wait(TimeSpan.FromSeconds(5)); } catch (Exception) { /* best effort */ }
    }

    private void OnPreferencesSaved(object sender, EventArgs e)
        => Enqueue(Apply);

    // One task that runs the whole chain, and nothing else - the lock covers the handoff, not the work,
    // so a transition that spends its time on the transport cannot hold up a caller.
    private Task Enqueue(Action work)
    {
        lock (_queue)
        {
            // ContinueWith runs whatever state the previous task ended in, and Guarded keeps each
            // link from faulting.
            _tail = _tail.ContinueWith(_ => Guarded(work), TaskScheduler.Default);
            return _tail;
        }
    }

    // Work in, nothing out - and a failed transition must not fault the chain its successors run on.
    private void Guarded(Action work)
    {
        try { work(); }
        catch (Exception ex) { _logger?.LogDebug(ex, "Usage Metrics transition failed"); }
    }

    // Only ever runs from the queue - never assume holder's private fields are thread safe.
    private void Apply()
    {
        // Checking _disposed makes an Apply that runs after Dispose stop the period instead of
        // opening one.
        var want = !_disposed && _gate.IsOn();
        if (want && _period is null)
        {
            // A null build leaves telemetry off without reporting a begin; the next Apply tries
            // again.
            _period = _build(_services);
            if (_period is { })
                _onPeriods.ReportBegan();
        }
        else if (!want)
        {
            StopWithoutExport();
        }
    }

    private void StopWithoutExport()
    {
        // Watchers hear that telemetry is off before the provider goes away. This runs even with
        // no open period, which still clears OnSinceStartup.
        _onPeriods.ReportEnded();
        _period?.Stop();
        _period = null;
    }
}
