using System;
using System.Collections.Generic;
using System.Diagnostics;
using ZenteRix.Api.Core.Diagnostics;

namespace ZenteRix.Api.Diagnostics
{
    /// <summary>
    /// <see cref="IAtlasMetrics"/> that writes each stopped measurement to the log.
    /// </summary>
    public sealed class AtlasMetrics : IAtlasMetrics
    {
        private readonly object gate = new object();
        private readonly Dictionary<string, MetricTimer> running = new Dictionary<string, MetricTimer>();
        private readonly Dictionary<(string Category, string Name), long> counters = new Dictionary<(string Category, string Name), long>();
        private readonly ILogger logger;

        public AtlasMetrics(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Timers are shared by name. While one with this name is running, later calls get that
        /// timer and its original context, and the new context is ignored.
        /// </summary>
        public IMetricTimer GetMetricTimer(string metricName, object context = null)
        {
            lock (gate)
            {
                if (!running.TryGetValue(metricName, out var timer))
                {
                    timer = new MetricTimer(this, metricName, context);
                    running[metricName] = timer;
                }

                return timer;
            }
        }

        /// <summary>
        /// Details are added to the context: context "A" with details "B" gives "A, B". With no
        /// context, the details alone become the context.
        /// </summary>
        public IMetricTimer GetMetricTimer(string metricName, object context, string details)
        {
            return GetMetricTimer(metricName, string.IsNullOrEmpty(details) ? context : context == null ? details : $"{context}, {details}");
        }

        /// <summary>
        /// Metrics count as enabled only when debug logging is, since that is the level they are
        /// written at.
        /// </summary>
        public bool IsMetricsEnabled => logger.IsDebugEnabled;

        public void Increment(IMetricCounterDefinition counter)
        {
            Increment(counter, 1);
        }

        /// <summary>
        /// Totals are kept per category and name pair. The total is updated under the lock and
        /// logged after it is released.
        /// </summary>
        public void Increment(IMetricCounterDefinition counter, long count)
        {
            long total;
            lock (gate)
            {
                counters.TryGetValue((counter.Category, counter.Name), out total);
                total += count;
                counters[(counter.Category, counter.Name)] = total;
            }

            logger.Debug("[Metric] {0}/{1} = {2} {3}", counter.Category, counter.Name, total, counter.Unit);
        }

        public IStopwatchMetric GetStopwatchMetric(string name)
        {
            return new StopwatchMetric();
        }

        private void Stopped(MetricTimer timer, TimeSpan elapsed)
        {
            lock (gate)
            {
                // Removes the entry only if it is still this timer, so a newer timer with the same
                // name is not dropped.
                if (running.TryGetValue(timer.MetricName, out var current) && ReferenceEquals(current, timer))
                {
                    running.Remove(timer.MetricName);
                }
            }

            logger.Debug("[Metric] {0}{1} took {2} ms", timer.MetricName,
                timer.Context == null ? string.Empty : $" ({timer.Context})", elapsed.TotalMilliseconds);
        }

        private sealed class MetricTimer : IMetricTimer
        {
            private readonly AtlasMetrics owner;
            private readonly Stopwatch stopwatch = Stopwatch.StartNew();

            public MetricTimer(AtlasMetrics owner, string metricName, object context)
            {
                this.owner = owner;
                MetricName = metricName;
                Context = context;
            }

            public string MetricName { get; }

            public object Context { get; }

            public void Stop()
            {
                // Stopping twice logs only once; Dispose also stops.
                if (!stopwatch.IsRunning)
                {
                    return;
                }

                stopwatch.Stop();
                owner.Stopped(this, stopwatch.Elapsed);
            }

            public void Dispose() => Stop();
        }

        private sealed class StopwatchMetric : IStopwatchMetric
        {
            private readonly Stopwatch stopwatch = Stopwatch.StartNew();

            public TimeSpan Elapsed => stopwatch.Elapsed;
        }
    }
}
