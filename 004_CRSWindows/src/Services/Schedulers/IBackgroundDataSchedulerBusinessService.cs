namespace com.fennozo.CRS.Windows.Services.Schedulers
{
    using System;

    /// <summary>
    /// This scheduler automatically runs the background data task in a predetermined time frame
    /// </summary>
    public interface IBackgroundDataSchedulerBusinessService
    {
        /// <summary>
        /// Gets a value indicating whether the background data task is running.
        /// </summary>
        IObservable<bool> IsRunning { get; }

        /// <summary>
        /// Start scheduler for automatic updates
        /// </summary>
        void StartScheduler();
    }
}
