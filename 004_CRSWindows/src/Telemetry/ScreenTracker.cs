using System.Diagnostics;
using com.fennozo.CRS.Windows.ViewModels;

namespace com.fennozo.CRS.Windows.Telemetry;

// Turns page navigation into screen_views and screen_durations.
public sealed class ScreenTracker
{
    private readonly ICrsTelemetry _telemetry;
    private readonly TimeProvider _clock;
    /// <summary>
    /// A null result means the launch time is not reported.
    /// </summary>
    private readonly Func<TimeSpan?> _sinceProcessStart;
    private readonly OnPeriodState _onPeriods;
    private readonly object _gate = new();

    private PageViewModelID? _current;
    private long _shownAt;
    private bool _launchSettled;

    public ScreenTracker(ICrsTelemetry telemetry)
        : this(telemetry, TimeProvider.System, TimeSinceProcessStart)
    {
    }

    internal ScreenTracker(ICrsTelemetry telemetry, TimeProvider clock, Func<TimeSpan?> sinceProcessStart, OnPeriodState onPeriods = null)
    {
        _telemetry = telemetry;
        _clock = clock;
        _sinceProcessStart = sinceProcessStart;
        _onPeriods = onPeriods;
        if (onPeriods is { }) onPeriods.Began += OnPeriodBegan;
    }

    // A new period opened mid-screen: restart the clock, so the dwell counts only what this period saw.
    private void OnPeriodBegan()
    {
        lock (_gate) _shownAt = _clock.GetTimestamp();
    }

    // Closes the current screen and opens the next one; showing the same page again is a no-op.
    public void Show(PageViewModelID page)
    {
        lock (_gate)
        {
            if (_current == page) return;

            // The old screen's leave is reported before the new view, so its duration ends at the
            // switch.
            LeaveCurrent();
            _telemetry.ScreenViewed(page);
            _current = page;
            _shownAt = _clock.GetTimestamp();

            // Startup pages are passed over, and the first other page settles launch exactly once.
            // LaunchCompleted fires only if that page is the main menu and telemetry has been on
            // since the first answer, or no state was given.
            if (!_launchSettled && page != PageViewModelID.STARTUP_VIEWMODEL)
            {
                _launchSettled = true; // first screen is the answer, whatever it is
                if (page == PageViewModelID.MAIN_MENU_VIEWMODEL
                    && (_onPeriods is null || _onPeriods.OnSinceStartup)
                    && _sinceProcessStart() is { } sincestart)
                    _telemetry.LaunchCompleted(sincestart);
            }
        }
    }

    internal void AppClosing()
    {
        lock (_gate)
        {
            LeaveCurrent();
            // Clearing the page keeps a second AppClosing, or the next Show, from reporting the
            // same leave twice.
            _current = null;
        }
    }

    private void LeaveCurrent()
    {
        if (_current is { } left)
            _telemetry.ScreenLeft(left, _clock.GetElapsedTime(_shownAt));
    }

    // Time since this process started, or null when it cannot be read or comes out negative.
    internal static TimeSpan? TimeSinceProcessStart()
    {
        try
        {
            using var process = Process.GetCurrentProcess();
            var since = DateTime.UtcNow - process.StartTime.ToUniversalTime();
            // A negative span, for example after the system clock was set back, is reported as
            // unknown rather than as a negative time.
            return since >= TimeSpan.Zero ? since : null;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
