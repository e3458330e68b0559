using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
	public static class ObservableRetryDelayed
	{
		/// <summary>
		/// Represents the active observable sequence repeat within a delayed interval between attempts.
		/// </summary>
		static IObservable<TSource> RetryDelayed<TSource>(this IObservable<TSource> source, int retryCount, Func<int, TimeSpan> strategy, IScheduler scheduler = null)
		{
			if (source == null)
				throw new ArgumentNullException(nameof(source));

			scheduler ??= RxApp.TaskpoolScheduler;

			// retryCount is the total number of attempts, including the first. Each attempt
			// subscribes after strategy(attempt). Catch moves on only when an attempt errors, and
			// the last error is propagated.
			return Enumerable.Range(0, retryCount)
				.Select((attempt) =>
					source.DelaySubscription(strategy(attempt), scheduler))
				.Catch();
		}

		/// <summary>
		/// Represents the active observable sequence repeat within a delayed interval between attempts.
		/// </summary>
		public static IObservable<TSource> RetryDelayedExponentional<TSource>(this IObservable<TSource> source, int retryCount, IScheduler scheduler = null)
		{
			// The delay is the attempt index squared, in seconds: with retryCount 4, the attempts
			// start after 0s, 1s, 4s and 9s.
			static TimeSpan strategy(int n) => TimeSpan.FromSeconds(Math.Pow(n, 2));

			scheduler ??= RxApp.TaskpoolScheduler;

			return source.RetryDelayed(retryCount, strategy, scheduler);
		}

		/// <summary>
		/// Represents the active observable sequence repeat within a delayed interval between attempts.
		/// </summary>
		public static IObservable<TSource> RetryDelayed<TSource>(this IObservable<TSource> source, int retryCount, TimeSpan delay, IScheduler scheduler = null)
		{
			scheduler ??= RxApp.TaskpoolScheduler;
			return source.RetryDelayed(retryCount, strategy: _ => delay, scheduler);
		}
	}
}
