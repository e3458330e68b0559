using System;
using System.Threading;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.Schedulers
{
    /// <summary>
    /// Runs one background data pass with a maximum execution time and a caller-owned cancellation
    /// source.
    /// </summary>
    public interface IBackgroundDataSchedulerTask
    {
        /// <summary>
        /// The caller owns the token source and can cancel the run through it.
        /// </summary>
        Task RunAsync(TimeSpan timeSpanMaximumExecutionTime, CancellationTokenSource cancellationTokenSource);
    }
}
