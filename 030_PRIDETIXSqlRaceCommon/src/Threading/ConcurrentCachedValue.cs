/*
 * Caches the result of a fetch function for a set life span, at two levels: a shared value guarded
 * by a lock and a per-thread copy with its own timestamp. A thread whose copy is still fresh reads
 * it without locking. Otherwise it takes the lock, fetches again only if the shared value is
 * stale, and copies the shared value and its time into its own slots.
 */
using System;
using System.Threading;

namespace PRIDETIX.SqlRace.Common.Threading
{
    internal class ConcurrentCachedValue<T> : IDisposable
    {
        private readonly Func<T> fetchFunction;
        private readonly TimeSpan cacheLifeSpan;
        private readonly bool cachingEnabled = true;
        private readonly object cacheUpdateLock = new object();
        private readonly ThreadLocal<DateTime> localLastFetchDateTime = new ThreadLocal<DateTime>(() => DateTime.MinValue);

        private T concurrentCachedValue;
        private DateTime concurrentLastFetchDateTime = DateTime.MinValue;
        private readonly ThreadLocal<T> localCachedValue = new ThreadLocal<T>();

        internal ConcurrentCachedValue(Func<T> fetchFunction, TimeSpan cacheLifeSpan)
        {
            if (fetchFunction == null)
            {
                throw new NullReferenceException("fetchFunction");
            }

            this.fetchFunction = fetchFunction;
            this.cacheLifeSpan = cacheLifeSpan;

            // A zero life span turns caching off: the per-thread check is skipped, and because any
            // elapsed time is at least zero, every call fetches again under the lock.
            if (cacheLifeSpan == TimeSpan.Zero)
            {
                cachingEnabled = false;
            }
        }

        public void Dispose()
        {
            localLastFetchDateTime?.Dispose();
            localCachedValue?.Dispose();

            GC.SuppressFinalize(this);
        }

        internal T Get()
        {
            if (DateTime.UtcNow - localLastFetchDateTime.Value < cacheLifeSpan && cachingEnabled)
            {
                return localCachedValue.Value;
            }

            lock (cacheUpdateLock)
            {
                if (DateTime.UtcNow - concurrentLastFetchDateTime >= cacheLifeSpan)
                {
                    // The time is taken before the fetch, so a slow fetch counts toward the life
                    // span. With a 10 s span and a 2 s fetch, the value is fetched again about 8 s
                    // after it arrives.
                    DateTime fetchStartDateTime = DateTime.UtcNow;
                    concurrentCachedValue = fetchFunction();
                    concurrentLastFetchDateTime = fetchStartDateTime;
                }

                localCachedValue.Value = concurrentCachedValue;
                localLastFetchDateTime.Value = concurrentLastFetchDateTime;

                return localCachedValue.Value;
            }
        }
    }
}
