using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The run statistics of one updateable (or of the whole loop): execution times in milliseconds and
    /// pending work, over all runs and over the last <see cref="MovingWindow"/> runs; a run longer than the
    /// loop's period counts as an overrun. A paused updateable is skipped until resumed or stepped once.
    /// </summary>
    internal sealed class UpdateableStats : IUpdateableStats
    {
        /// <summary>
        /// Number of most recent runs kept for the moving means and maxima.
        /// </summary>
        private const int MovingWindow = 50;
        private readonly object sync = new object();
        private readonly Queue<double> recentTimes = new Queue<double>();
        private readonly Queue<long> recentPending = new Queue<long>();
        private readonly Func<long> pendingWorkCount;
        private double totalTime;
        private long totalPending;
        private long runs;
        private bool paused;
        private bool step;

        public UpdateableStats(string name, Func<long> pendingWorkCount)
        {
            Name = name;
            InstanceId = Guid.NewGuid();
            State = UpdateableState.Attached;
            this.pendingWorkCount = pendingWorkCount;
        }

        public string Name { get; }

        public Guid InstanceId { get; }

        public UpdateableState State { get; set; }

        /// <summary>
        /// Times are in milliseconds; with zero runs, 0 is reported instead of dividing by zero.
        /// </summary>
        public double MeanExecutionTime { get { lock (sync) { return runs == 0 ? 0 : totalTime / runs; } } }

        public double MovingMeanExecutionTime { get { lock (sync) { return recentTimes.Count == 0 ? 0 : recentTimes.Average(); } } }

        public double MaxExecutionTime { get; private set; }

        public double MovingMaxExecutionTime { get { lock (sync) { return recentTimes.Count == 0 ? 0 : recentTimes.Max(); } } }

        /// <summary>
        /// Integer division truncates: 7 pending over 2 runs gives 3.
        /// </summary>
        public int MeanPendingWorkCount { get { lock (sync) { return runs == 0 ? 0 : (int)(totalPending / runs); } } }

        public int MovingMeanPendingWorkCount { get { lock (sync) { return recentPending.Count == 0 ? 0 : (int)recentPending.Average(); } } }

        public int MaxPendingWorkCount { get; private set; }

        public int MovingMaxPendingWorkCount { get { lock (sync) { return recentPending.Count == 0 ? 0 : (int)recentPending.Max(); } } }

        /// <summary>
        /// Counts runs longer than the period given to Record, such as 17 ms against 16.67 ms.
        /// </summary>
        public int Overruns { get; private set; }

        /// <summary>
        /// Calls the supplied function on every read; nothing is cached.
        /// </summary>
        public long PendingWorkCount => pendingWorkCount();

        /// <summary>
        /// Whether the loop runs the updateable on this pass (not paused, or paused and stepped once).
        /// </summary>
        public bool TakeRun()
        {
            lock (sync)
            {
                if (!paused)
                {
                    return true;
                }

                // A step grants exactly one run and is then used up. A step requested while not
                // paused stays set and grants one run after the next pause.
                var stepped = step;
                step = false;
                return stepped;
            }
        }

        public void Record(TimeSpan executionTime, TimeSpan period)
        {
            var milliseconds = executionTime.TotalMilliseconds;
            // The pending count is read before taking the lock, so the updateable's code never
            // runs while the lock is held.
            var pending = pendingWorkCount();
            lock (sync)
            {
                runs++;
                totalTime += milliseconds;
                totalPending += pending;
                MaxExecutionTime = Math.Max(MaxExecutionTime, milliseconds);
                MaxPendingWorkCount = (int)Math.Max(MaxPendingWorkCount, pending);
                if (executionTime > period)
                {
                    Overruns++;
                }

                // Both queues grow and shrink together, so they always hold the same number of
                // entries, at most 50.
                recentTimes.Enqueue(milliseconds);
                recentPending.Enqueue(pending);
                if (recentTimes.Count > MovingWindow)
                {
                    recentTimes.Dequeue();
                    recentPending.Dequeue();
                }
            }
        }

        /// <summary>
        /// Clears the statistics but keeps the paused and step state.
        /// </summary>
        public void Reset()
        {
            lock (sync)
            {
                runs = 0;
                totalTime = 0;
                totalPending = 0;
                MaxExecutionTime = 0;
                MaxPendingWorkCount = 0;
                Overruns = 0;
                recentTimes.Clear();
                recentPending.Clear();
            }
        }

        public void Pause()
        {
            lock (sync)
            {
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

        public void Step()
        {
            lock (sync)
            {
                step = true;
            }
        }
    }
}
