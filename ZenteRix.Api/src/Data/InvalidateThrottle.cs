using System;
using System.Threading;

namespace ZenteRix.Api.Data
{
    /// <summary>
    /// <see cref="IInvalidateThrottle{T}"/> over a thread-pool timer: a post runs the action at once when the
    /// interval has passed since the last run, else once when it has, with the latest value.
    /// </summary>
    internal sealed class InvalidateThrottle<T> : IInvalidateThrottle<T>
    {
        private readonly object sync = new object();
        private readonly Action<T> action;
        private readonly Timer timer;
        private TimeSpan interval;
        /// <summary>
        /// MinValue makes the first post run at once.
        /// </summary>
        private DateTime lastRun = DateTime.MinValue;
        private bool pending;
        private bool paused;
        private T latest;

        public InvalidateThrottle(Action<T> action, TimeSpan interval)
        {
            this.action = action;
            this.interval = interval;
            timer = new Timer(_ => RunPending());
        }

        public bool CanDoWork
        {
            get
            {
                lock (sync)
                {
                    return !paused;
                }
            }
        }

        public void Post(T value)
        {
            lock (sync)
            {
                if (paused)
                {
                    return;
                }

                latest = value;
                // While a run is pending, posts only replace latest. The run uses the last value
                // and intermediate values are dropped.
                if (pending)
                {
                    return;
                }

                pending = true;
                // For example, with a 100 ms interval and the last run 40 ms ago, wait is 60 ms. A
                // negative wait means run now.
                var wait = lastRun + interval - DateTime.UtcNow;
                // An infinite period makes the timer one-shot, firing once per scheduled run.
                timer.Change(wait > TimeSpan.Zero ? wait : TimeSpan.Zero, Timeout.InfiniteTimeSpan);
            }
        }

        public void UpdateInterval(TimeSpan interval)
        {
            lock (sync)
            {
                // A changed interval applies from the next post. A run already scheduled keeps its
                // time.
                this.interval = interval;
            }
        }

        public void Pause()
        {
            lock (sync)
            {
                // While paused, posts are ignored. A run already scheduled fires but does nothing,
                // and the value it would have used is not replayed on Resume.
                paused = true;
            }
        }

        public void Resume()
        {
            lock (sync)
            {
                paused = false;
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }

        private void RunPending()
        {
            T value;
            lock (sync)
            {
                // Pending is cleared before the action, so a post made during the action schedules
                // another run. The action runs outside the lock, so it may post.
                pending = false;
                if (paused)
                {
                    return;
                }

                // The interval is measured between run starts, not from the end of the action.
                lastRun = DateTime.UtcNow;
                value = latest;
            }

            action(value);
        }
    }
}
