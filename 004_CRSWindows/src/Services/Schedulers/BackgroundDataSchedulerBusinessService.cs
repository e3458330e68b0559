/*
 * Runs a background data task once per day inside a start/end time window read from the
 * preferences, using Reactive Extensions timers on the injected IScheduler. SetScheduler merges a
 * one-shot timer for the next start time with a sequence that ticks at once on subscription and
 * then daily. Each tick becomes a deferred task run that is retried, cut off at the window's end
 * and reduced to one value on error. Ticks outside the window are dropped, and Switch keeps only
 * the newest run alive. IsRunning publishes the state: true when a run starts, false when it ends,
 * fails or is handled as an error.
 */
namespace com.fennozo.CRS.Windows.Services.Schedulers
{
    using System;
    using System.Reactive;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Reactive.Threading.Tasks;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using com.fennozo.CRS.Windows.HelperFunctions;
    using com.fennozo.CRS.Windows.Models.Exceptions;
    using com.fennozo.CRS.Windows.Models.Preferences;
    using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
    using com.fennozo.CRS.Windows.Services.SoftwareUpdateManagement;

    using global::CRS.Fennozo.Resources.Windows;

    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// This scheduler automatically runs the background data task in a predetermined time frame
    /// </summary>
    public class BackgroundDataSchedulerBusinessService
        : BusinessService,
        IBackgroundDataSchedulerBusinessService
    {
        private readonly Microsoft.Extensions.Logging.ILogger<BackgroundDataSchedulerBusinessService> logger;
        /// <summary>
        /// Starts at false and replays its latest value to each new subscriber of IsRunning.
        /// </summary>
        private readonly BehaviorSubject<bool> _isRunning = new(false);
        /// <summary>
        /// Background data scheduler
        /// </summary>
        private readonly IScheduler _scheduler;

        /// <summary>
        /// The CRS preference service
        /// </summary>
        private readonly ICRSPreferenceService _cRSPreferenceService;

        /// <summary>
        /// The service provider
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// The application dispatcher
        /// </summary>
        private readonly IApplicationDispatcher applicationDispatcher;

        private readonly INotificationDialogService _notificationDialogService;

        /// <summary>
        /// disposable observable
        /// </summary>
        IDisposable _disposableObservable;

        /// <summary>
        /// Set while an error dialog requested with allowOneSimutaniousErrorDialog is on screen, so
        /// a second such error in that time logs without stacking another dialog.
        /// </summary>
        private bool isErrorDialogOpen;

        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        public IObservable<bool> IsRunning => this._isRunning.AsObservable();

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundDataSchedulerBusinessService"/> class.
        /// </summary>
        /// <param name="logger">Logger</param>
        /// <param name="scheduler">scheduler</param>
        /// <param name="cRSPreferenceService">crsPrferenceManager</param>
        /// <param name="notificationDialogService">notificationDialogService</param>
        /// <param name="serviceProvider"></param>
        /// <param name="applicationDispatcher"></param>
        /// <exception cref="ArgumentNullException">
        /// scheduler is null
        /// or
        /// cRSPreferenceService is null
        /// </exception>
        public BackgroundDataSchedulerBusinessService(
            ILogger<BackgroundDataSchedulerBusinessService> logger,
            IScheduler scheduler,
            ICRSPreferenceService cRSPreferenceService,
            INotificationDialogService notificationDialogService,
            IServiceProvider serviceProvider,
            IApplicationDispatcher applicationDispatcher) :
            base(logger)
        {
            this._scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
            this._notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            this._cRSPreferenceService = cRSPreferenceService ?? throw new ArgumentNullException(nameof(cRSPreferenceService));
            this._serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            this.applicationDispatcher = applicationDispatcher ?? throw new ArgumentException(nameof(applicationDispatcher));
        }

        /// <summary>
        /// Start scheduler for automatic updates
        /// </summary>
        /// <exception cref="CRSException">
        /// ARGUMENTNULL_EXCEPTION
        /// or
        /// ARGUMENTOUTOFRANGE_EXCEPTION
        /// </exception>
        public void StartScheduler()
        {
            // Every failure inside SetScheduler surfaces as a CRSException, with the code chosen
            // by the exception type. A CRSException thrown from GetNextInterval falls into the
            // general branch and is wrapped again.
            try
            {
                this.SetScheduler();
            }
            catch (ArgumentOutOfRangeException error)
            {
                throw CRSException.Create((int)Errors.STARTSCHEDULER_ARGUMENTOUTOFRANGE_EXCEPTION, error);
            }
            catch (ArgumentNullException error)
            {
                throw CRSException.Create((int)Errors.STARTSCHEDULER_ARGUMENTNULL_EXCEPTION, error);
            }
            catch (Exception error)
            {
                throw CRSException.Create((int)Errors.STARTSCHEDULER_GENERAL_EXCEPTION, error);
            }
        }

        /// <summary>
        /// Stop scheduler for automatic updates
        /// </summary>
        /// <exception cref="CRSException">GENERAL_EXCEPTION</exception>
        public void StopScheduler()
        {
            try
            {
                // Disposing the subscription also disposes the active inner run through Switch.
                // FromAsync then signals its cancellation token to the running task.
                this._disposableObservable?.Dispose();
            }
            catch (Exception error)
            {
                throw CRSException.Create((int)Errors.STOPSCHEDULER_GENERAL_EXCEPTION, error);
            }
        }

        /// <summary>
        /// Set the scheduler times and launch the observable
        /// </summary>
        private void SetScheduler()
        {
            // Drops any earlier subscription first, so calling StartScheduler again replaces the
            // schedule instead of running two in parallel.
            _disposableObservable?.Dispose();

            // Load the preferences
            var preferences = this._cRSPreferenceService.Load();

            // The preferences are read once here. The daily ticks and the window filter below keep
            // using this snapshot until SetScheduler runs again, while each task run reloads its
            // own copy.
            var startUpdateScheduledTime = preferences.ScheduledUpdateStartTime;

            // Delay until the next start time, e.g. 21:00 now with a 22:00 start gives 1h.
            var nextInterval = this.GetNextInterval(startUpdateScheduledTime, this._scheduler.Now.LocalDateTime);

            // Start the work on scheduled time
            var scheduled = Observable
                .Timer(nextInterval, this._scheduler)
                .Select(_ => Unit.Default); // Change type to Unit

            // Start the work without scheduled time if the application starts in scheduled time window.
            var notScheduled = Observable
                .Generate(0, _ => true, i => ++i, _ => Unit.Default, i =>
                {
                    // The first element is computed when the delayed subscription begins, i.e. at
                    // the start time itself. GetNextInterval treats an equal time of day as
                    // already passed, so that element falls one day later, e.g. 22:00 plus 24h.
                    var currentDateTime = this._scheduler.Now.LocalDateTime;
                    var currentNextInterval = this.GetNextInterval(preferences.ScheduledUpdateStartTime, this._scheduler.Now.LocalDateTime);
                    var currentDateTimeWithInterval = currentDateTime + currentNextInterval;

                    // The returned DateTime becomes the absolute due time for this Generate
                    // element.
                    this.ALogger.LogInformation($@"The next check for {nameof(BackgroundDataSchedulerBusinessService)} is scheduled for {currentDateTimeWithInterval:yyyy-MM-dd HH:mm:ss}");

                    return currentDateTimeWithInterval;
                }, this._scheduler)
                .DelaySubscription(nextInterval, this._scheduler)
                .StartWith(this._scheduler, Unit.Default);

            // Taken together the ticks are: one immediately on subscription (StartWith), one at
            // the first start time (the timer), then one per day from Generate.
            _disposableObservable = scheduled
                .Merge(notScheduled)
                .Select(_ =>
                {
                    // The inner observable is cold. Nothing runs until Switch subscribes to it, so
                    // the Where below can reject a tick before any work starts. GetEndUpdateTime
                    // is still evaluated here for every tick, rejected ones included.
                    var obs = ObservableRetryDelayed
                        .RetryDelayedExponentional(
                            Observable
                                .FromAsync(this.RunBackgroundDataSchedulerTaskAsync, this._scheduler),
                            retryCount: 10)
                        .TakeUntil(GetEndUpdateTime().Do(ticks =>
                        {
                            // Reaching the end time completes the run through TakeUntil and
                            // unsubscribes from the task, which cancels its token.
                            this.ALogger.LogInformation("RunBackgroundDataSchedulerTaskAsync is out of time. Terminating the job.");
                        }))
                        .Do(_ => _isRunning.OnNext(false),
                            _ => _isRunning.OnNext(false),
                            () => _isRunning.OnNext(false))
                        .Catch<Unit, Exception>(ShowErrorMessageAndContinue);

                    // The Catch turns a failure that remains after the retries into a single Unit
                    // after the dialog is handled. The outer subscription therefore keeps going
                    // and the next day's tick still arrives.
                    return obs;
                })
                .Where(_ =>
                {
                    // The 30 seconds let a tick that fires slightly early still count. With a
                    // window of 22:00 to 06:00, a tick at 21:59:45 becomes 22:00:15, which is
                    // 7h59m45s before the end and within the 8h window.
                    var dateTimeNow = this._scheduler.Now.LocalDateTime.AddSeconds(30d);
                    var scheduledUpdateStartTime = preferences.ScheduledUpdateStartTime;
                    var scheduledUpdateEndTime = preferences.ScheduledUpdateEndTime;
                    var nextInterval = this.GetNextInterval(scheduledUpdateEndTime, dateTimeNow);
                    var maximumExecutionTime = this.GetMaximumExecutionTime(scheduledUpdateStartTime, scheduledUpdateEndTime);

                    // Time left until the end must not exceed the window length. At 23:00 that is
                    // about 7h ≤ 8h and accepted; at 12:00 it is about 18h and rejected. A
                    // zero-length window rejects every tick, because GetNextInterval never returns
                    // zero.
                    var result = nextInterval <= maximumExecutionTime;

                    if (!result)
                    {
                        this.ALogger.LogWarning(
                            $@"{"IsInScheduledTimeWindow"} is false. Ignoring update. Current time: {dateTimeNow}, " +
                            $@"scheduled start time: {scheduledUpdateStartTime}, scheduled end time: {scheduledUpdateEndTime}");
                    }

                    // After this, Throttle collapses ticks that arrive within 800 ms of each
                    // other, such as the immediate tick and the start timer when the app starts
                    // exactly at the start time. Only the last of them passes, 800 ms later.
                    return result;
                })
                .Throttle(TimeSpan.FromMilliseconds(800), this._scheduler)
                .Switch()
                .Subscribe(_ =>
                {
                    // Runs once per finished inner run, including a failed run that the Catch has
                    // turned into a Unit.
                    _isRunning.OnNext(false);
                    this.ALogger.LogInformation($"{nameof(RunBackgroundDataSchedulerTaskAsync)} completed at {this._scheduler.Now.LocalDateTime}");
                },
                ex =>
                {
                    // This error path ends the whole subscription, and no dialog is requested
                    // here, so it only logs and reports not running.
                    this.HandleException(ex, "Exception occurred.Scheduler stopped");
                },
                () =>
                {
                    _isRunning.OnNext(false);
                    this.ALogger.LogInformation($"Background scheduler completed. Stopped schedulling");
                });

            // The first check logged here is the one-shot start timer. The immediate StartWith
            // tick has already been emitted before this line.
            this.ALogger.LogInformation($"The first check for {nameof(BackgroundDataSchedulerBusinessService)} is scheduled for {this._scheduler.Now.LocalDateTime.Add(nextInterval):yyyy-MM-dd HH:mm:ss}");

            IObservable<long> GetEndUpdateTime()
            {
                // Time from now until the next end time of day, measured when the tick arrives. A
                // run that starts at 23:00 with a 06:00 end is limited to 7h.
                var maximumUpdateDuration = this.GetNextInterval(preferences.ScheduledUpdateEndTime, this._scheduler.Now.LocalDateTime);
                var endTimer = Observable.Timer(maximumUpdateDuration, this._scheduler);

                this.ALogger.LogInformation($"{nameof(BackgroundDataSchedulerBusinessService)} :: {nameof(GetEndUpdateTime)} max update duration: {maximumUpdateDuration}");

                return endTimer;
            }
        }

        /// <summary>
        /// Background data scheduler task
        /// </summary>
        /// <returns>void</returns>
        private Task RunBackgroundDataSchedulerTaskAsync(CancellationToken cancellationToken)
        {
            // Marks the run as started. The Do operators in SetScheduler reset the value to false.
            this._isRunning.OnNext(true);
            this.ALogger.LogInformation($@"invoked BackgroundDataSchedulerTask on schedulerTime: {this._scheduler.Now.LocalDateTime}");

            // Reloaded on every run, so the task receives the current window length rather than
            // the SetScheduler snapshot.
            var crsPreferences = this._cRSPreferenceService.Load();
            var scheduledUpdateMaximumExecutionTime = this.GetMaximumExecutionTime(crsPreferences.ScheduledUpdateStartTime, crsPreferences.ScheduledUpdateEndTime);
            // The linked source follows the Rx cancellation and is handed to the task as its own
            // source.
            var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            // The task is resolved from the service provider on every run.
            return this._serviceProvider
                .GetService<IBackgroundDataSchedulerTask>()!
                .RunAsync(scheduledUpdateMaximumExecutionTime, linkedCts);
        }

        /// <summary>
        /// Gets the next interval between the current time and the next scheduled time
        /// </summary>
        /// <param name="scheduledTime">The time of the day to update</param>
        /// <param name="currentDateTime">The current Datetime.</param>
        /// <remarks>When the current time is 30s before the scheduled time, the method returns 30s;
        /// If the current time has passed the scheduled time, it returns 24h - 00:00:30.</remarks>
        /// <exception cref="CRSException">
        /// GETNEXTINTERVAL_SCHEDULEDTIME_ARGUMENT_NULL
        /// or
        /// GETNEXTINTERVAL_OVERFLOWEXCEPTION_EXCEPTION
        /// or
        /// GETNEXTINTERVAL_ARGUMENTOUTOFRANGE_EXCEPTION
        /// or
        /// GETNEXTINTERVAL_GENERAL_EXCEPTION
        /// </exception>
        TimeSpan GetNextInterval(TimeSpan scheduledTime, DateTime currentDateTime = new DateTime())
        {
            // When a scheduled time equals the current time of day, the next day is taken, so the
            // result lies in (0, 24h]. Examples: 21:00 to 22:00 gives 1h, 22:00 to 22:00 gives
            // 24h, 23:00 to 22:00 gives 23h.
            if (scheduledTime > TimeSpan.FromDays(1)
                && scheduledTime < TimeSpan.Zero)
            {
                throw CRSException.Create((int)Errors.GETNEXTINTERVAL_ARGUMENTOUTOFRANGE_EXCEPTION, new ArgumentOutOfRangeException(nameof(scheduledTime), $"{nameof(scheduledTime)} must be equal or less then 24 hours and must be positive"));
            }

            // A default DateTime argument means the current time of the injected scheduler, which
            // keeps the calculation testable with virtual time.
            currentDateTime = currentDateTime == default
                ? this._scheduler.Now.LocalDateTime
                : currentDateTime;


            DateTime nextScheduledDateTime = currentDateTime.TimeOfDay < scheduledTime
                ? currentDateTime.Date.Add(scheduledTime)
                : currentDateTime.Date.Add(TimeSpan.FromDays(1)).Add(scheduledTime);

            // Measured in local DateTime values, so a clock change between the two dates is not
            // reflected in the difference.
            return nextScheduledDateTime.Subtract(currentDateTime);
        }
        /// <summary>
        /// Returns the length of the daily window, wrapping past midnight. Any exception is logged
        /// and TimeSpan.Zero is returned instead.
        /// </summary>
        private TimeSpan GetMaximumExecutionTime(TimeSpan scheduledUpdateStartTime, TimeSpan scheduledUpdateEndTime)
        {
            TimeSpan maximumExecutionTime = default;

            this.ALogger.LogTrace($"Executing {nameof(BackgroundDataSchedulerBusinessService)}::{nameof(GetMaximumExecutionTime)}");
            this.ALogger.LogInformation(message: "Calculate maximum execution time");

            try
            {
                maximumExecutionTime = scheduledUpdateEndTime.Subtract(scheduledUpdateStartTime);

                // True only for a negative difference, i.e. a window whose end time of day lies
                // before its start.
                if (maximumExecutionTime.Duration() != maximumExecutionTime)
                {
                    var maxTimeSpanForCorrectVariationOf2424 = new TimeSpan(24, 0, 0);

                    // Wraps the window around midnight: start 22:00, end 06:00 gives −16h, then
                    // 24h − 16h = 8h. Equal start and end give zero, not 24h.
                    maximumExecutionTime = maxTimeSpanForCorrectVariationOf2424.Subtract(maximumExecutionTime.Duration());
                }

                this.ALogger.LogInformation(message: $"Maximum execution time: {maximumExecutionTime}");
            }
            catch (Exception error)
            {
                this.ALogger.LogError(error.ToString());
            }

            return maximumExecutionTime;
        }

        /// <summary>
        /// Show error message and continue
        /// </summary>
        /// <param name="ex">the Exception</param>
        IObservable<Unit> ShowErrorMessageAndContinue(Exception ex)
        {
            // Built from resource strings, so the text follows the UI language of the resources.
            var errorMessage = new StringBuilder()
                .AppendLine($@"{Resource.AN_ERROR_OCCURRED} {Resource.BACKGROUND_SCHEDULER_EXCEPTION}")
                .AppendLine(Resource.AUTOMATIC_UPDATING_WILL_BE_RESUMED)
                .AppendLine()
                .AppendLine(Resource.CONTACT_SOLMEVEL_IF_PERSISTS)
                .ToString();


            // Requests the dialog with the single-dialog guard, since repeated failures can reach
            // this path while a dialog is still open.
            HandleException(ex, "backgroundscheduler failed 10 times. Stopped schedulling for this scheduler timewindow.",
                errorMessage, allowOneSimutaniousErrorDialog: true);

            // A single Unit completes the inner run normally instead of propagating the error into
            // Switch.
            return Observable.Return(Unit.Default);
        }


        /// <summary>
        /// Logs and handles exceptions that occur during a process.
        /// </summary>
        /// <param name="exception">The exception that occurred.</param>
        /// <param name="logMessage">The message to be logged along with the exception.</param>
        /// <param name="errorMessage">A custom error message to display to the user. If null, a default message is used.</param>
        /// <param name="allowOneSimutaniousErrorDialog">
        /// Indicates whether to allow a simultaneous error dialog.
        /// If true, ensures only one error dialog is displayed in a simultaneous manner.
        /// </param>
        void HandleException(Exception exception, string logMessage, string errorMessage = null, bool allowOneSimutaniousErrorDialog = false)
        {
            // A null message falls back to the general scheduler error text.
            if (errorMessage == null)
            {
                errorMessage = Resource.BACKGROUND_SCHEDULER_EXCEPTION;
            }

            this.ALogger.LogError(exception, logMessage);

            // Created only to obtain the user-facing Description for the dialog; it is not thrown.
            var error = CRSException.Create((int)Errors.SETSCHEDULER_GENERAL_EXCEPTION, errorMessage);

            // The check and set of the flag are not atomic. The flag is cleared inside the
            // dispatched delegate once ShowDialog returns.
            if (allowOneSimutaniousErrorDialog && !this.isErrorDialogOpen)
            {
                this.isErrorDialogOpen = true;

                // Ensure only one simultaneous error dialog
                this.applicationDispatcher.Dispatcher.Invoke(() =>
                {
                    this._notificationDialogService.ShowDialog(Resource.AN_ERROR_OCCURRED, error.Description, okButton: true, denyButton: false, showAsWarning: false);
                    this.isErrorDialogOpen = false;
                });
            }

            // Notify that the scheduler is stopped.
            this._isRunning.OnNext(false);
        }

        /// <summary>
        /// Error codes start at 45901 and each following member is one higher in declaration order,
        /// so reordering members changes the codes.
        /// </summary>
        internal enum Errors
        {
            STARTSCHEDULER_ARGUMENTOUTOFRANGE_EXCEPTION = 45901,
            STARTSCHEDULER_ARGUMENTNULL_EXCEPTION,
            STARTSCHEDULER_GENERAL_EXCEPTION,
            STOPSCHEDULER_GENERAL_EXCEPTION,
            SETSCHEDULER_GENERAL_EXCEPTION,
            GETNEXTINTERVAL_SCHEDULEDTIME_ARGUMENT_NULL,
            GETNEXTINTERVAL_OVERFLOWEXCEPTION_EXCEPTION,
            GETNEXTINTERVAL_ARGUMENTOUTOFRANGE_EXCEPTION,
            GETNEXTINTERVAL_GENERAL_EXCEPTION
        }
    }
}
