/*
 * Runs an asynchronous action and retries it after a pause whenever it throws, until it succeeds
 * or the allowed number of tries is used up.
 */
using System;
using System.Threading.Tasks;

namespace com.fennozo.CRSSubscription.HelperFunctions
{
    public static class RetryDelayed
    {
        /// <summary>
        /// Retry delayed actions
        /// </summary>
        public async static Task DoActionWithRetryAsync(Func<Task> action, TimeSpan sleepTimeSpan, int numberOfTries = 3)
        {
            if (numberOfTries <= 0) throw new ArgumentOutOfRangeException("numberOfTries");
            while (true)
            {
                try
                {
                    await action();
                    break;
                }
                catch
                {
                    // With 3 tries, the first two failures lead to a retry and the third rethrows
                    // the caught exception.
                    if (--numberOfTries == 0) throw;
                    // Waits twice the given span, so a span of 1 second gives 2 seconds between
                    // tries.
                    await Task.Delay(sleepTimeSpan.Add(sleepTimeSpan));
                }
            }
        }

    }
}
