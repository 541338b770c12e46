using System;
using System.Diagnostics;

namespace ZenteRix.Api.Work
{
    /// <summary>
    /// <see cref="IWorkThrottler"/> over a stopwatch.
    /// </summary>
    internal sealed class WorkThrottler : IWorkThrottler
    {
        private readonly object sync = new object();
        private readonly Stopwatch sinceLastProceed = new Stopwatch();
        private bool proceedNext;

        public WorkThrottler(TimeSpan updateInterval, TimeSpan maximumUpdateInterval, bool proceedImmediately)
        {
            UpdateInterval = updateInterval;
            MaximumUpdateInterval = maximumUpdateInterval;
            proceedNext = proceedImmediately;
            sinceLastProceed.Start();
        }

        public TimeSpan UpdateInterval { get; set; }

        public TimeSpan MaximumUpdateInterval { get; set; }

        /// <summary>
        /// Reading this is not side-free: a true result consumes the immediate pass and restarts
        /// the timer.
        /// </summary>
        public bool CanWorkProceed
        {
            get
            {
                lock (sync)
                {
                    // The wait is the smaller of the two intervals, so an UpdateInterval above
                    // MaximumUpdateInterval has no effect.
                    var interval = UpdateInterval > MaximumUpdateInterval ? MaximumUpdateInterval : UpdateInterval;
                    if (!proceedNext && sinceLastProceed.Elapsed < interval)
                    {
                        // A refusal leaves the timer running, so refused calls never push back the
                        // next pass.
                        return false;
                    }

                    proceedNext = false;
                    sinceLastProceed.Restart();
                    return true;
                }
            }
        }
    }
}
