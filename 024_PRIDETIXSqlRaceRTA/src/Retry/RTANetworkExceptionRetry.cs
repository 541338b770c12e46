/*
 * Runs an async operation and retries it on RTANetworkException, waiting a growing delay between
 * attempts. It gives up with a TimeoutException once the next wait would exceed the time budget,
 * and other exceptions propagate on the first failure. A ManualResetEventSlim shared by every call
 * on one instance records whether the last outcome was a success: a failure resets it and a
 * success sets it, so a waiting retry wakes early when another operation succeeds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.RTA.API;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.RTA.Retry
{
    public sealed class RTANetworkExceptionRetry : IRetryExecutor
    {
        private readonly double scaleFactor;
        private readonly TimeSpan initialRetryDelay;
        private readonly TimeSpan maxRetryDelay;
        private readonly TimeSpan timeout;
        /// <summary>
        /// Starts set, since no failure has been seen yet.
        /// </summary>
        private readonly ManualResetEventSlim ready = new ManualResetEventSlim(true);

        public static RTANetworkExceptionRetry FixedDelay(TimeSpan retryDelay, TimeSpan timeout)
        {
            // A scale of 1.0 doubles the delay, which exceeds maxRetryDelay (equal to retryDelay),
            // so the wait never grows. A zero delay stays zero.
            return new RTANetworkExceptionRetry(1.0, retryDelay, retryDelay, timeout);
        }

        public static RTANetworkExceptionRetry ExponentialDelay(double scaleFactor, TimeSpan initialRetryDelay, TimeSpan maxRetryDelay, TimeSpan timeout)
        {
            return new RTANetworkExceptionRetry(scaleFactor, initialRetryDelay, maxRetryDelay, timeout);
        }

        private RTANetworkExceptionRetry(double scaleFactor, TimeSpan initialRetryDelay, TimeSpan maxRetryDelay, TimeSpan timeout)
        {
            // A scale below 1.0 is rejected, while zero delays and a zero timeout are allowed.
            if (scaleFactor < 1.0)
                throw new ArgumentOutOfRangeException(nameof(scaleFactor));
            if (initialRetryDelay < TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(initialRetryDelay));
            if (maxRetryDelay < TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(maxRetryDelay));
            if (timeout < TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(timeout));

            this.initialRetryDelay = initialRetryDelay;
            this.scaleFactor = scaleFactor;
            this.maxRetryDelay = maxRetryDelay;
            this.timeout = timeout;
        }

        public async Task<T> RetryAsync<T>(string label, Func<CancellationToken, Task<T>> operation, CancellationToken cancellationToken)
        {
            var retryDelay = initialRetryDelay;
            var start = DateTime.Now;
            var attempts = 1;

            while (true)
            {
                try
                {
                    if (attempts > 1)
                        Log.Debug($"RTA network [{label}] attempt {attempts} with connection readiness indicating {ready.IsSet}");

                    var result = await operation(cancellationToken).ConfigureAwait(false);

                    if (attempts > 1)
                        Log.Debug($"RTA network [{label}] attempt {attempts} succeeded");

                    ready.Set();
                    return result;
                }
                catch (RTANetworkException ex)
                {
                    ready.Reset();

                    var end = DateTime.Now;
                    // The check counts the coming wait. For example, with a failure 9 min 50 s
                    // after the start and a 15.625 s delay, the total of 10 min 5.625 s reaches
                    // the 10 min timeout, so it throws instead of waiting.
                    if (end + retryDelay - start >= timeout)
                        throw new TimeoutException($"RTA network failure [{label}] after {attempts} attempts in {end - start}", ex);

                    // This blocks the calling thread. It returns true if another operation sets
                    // the event first, and then the delay is kept unchanged. A cancelled token
                    // makes the wait throw OperationCanceledException. A grown delay replaces the
                    // current one only if it stays within maxRetryDelay; otherwise the current
                    // delay is kept.
                    if (!ready.Wait(retryDelay, cancellationToken))
                    {
                        var nextRetryDelay = retryDelay + TimeSpan.FromMilliseconds(retryDelay.TotalMilliseconds * scaleFactor);
                        if (nextRetryDelay <= maxRetryDelay)
                            retryDelay = nextRetryDelay;
                    }
                }
                attempts++;
            }
        }
    }
}
