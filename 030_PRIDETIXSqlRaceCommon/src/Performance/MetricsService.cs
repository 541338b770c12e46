using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Common.Performance
{
    /// <summary>
    /// Metrics of this process written to the log. When metrics are off, timers record nothing and
    /// events are dropped; counter sets are kept registered either way, until unregistered or
    /// disposed, and written to the log with their current values when the service is disposed
    /// with metrics on.
    /// </summary>
    internal class MetricsService : IMetricsService2
    {
        private readonly object locker = new object();
        private readonly List<CountersBase> registeredCounters = new List<CountersBase>();
        private bool disposed;

        public MetricsService(bool metricsEnabled)
        {
            MetricsEnabled = metricsEnabled;
        }

        public bool MetricsEnabled { get; }

        public void LogMetricEvent(string group, string eventName, EventPriorityType priority, string description, long timestamp)
        {
            if (MetricsEnabled)
            {
                Log.Info("Metric event {0}/{1} ({2}) at {3}: {4}", group, eventName, priority, timestamp, description);
            }
        }

        public IMetricsTimer CreateTimer(string context, long expectedMaximum)
        {
            if (!MetricsEnabled)
            {
                return new DummyMetricsTimer();
            }

            return MetricsTimer.StartNew((name, value, units) =>
                Log.Info("Metric {0}/{1}: {2} {3} (expected at most {4})", context, name, value, units, expectedMaximum));
        }

        public IMetricsTimer CreateTimeSeriesRecorder(string context, long expectedMaximum)
        {
            if (!MetricsEnabled)
            {
                return new DummyMetricsTimer();
            }

            return MetricsTimer.StartNew((name, timestamp, value, units) =>
                Log.Info("Metric {0}/{1} at {2}: {3} {4} (expected at most {5})", context, name, timestamp, value, units, expectedMaximum));
        }

        public void RegisterCounters(CountersBase counters)
        {
            lock (locker)
            {
                if (!registeredCounters.Contains(counters))
                {
                    registeredCounters.Add(counters);
                }
            }
        }

        public void RegisterCounters(IEnumerable<CountersBase> countersList)
        {
            foreach (var counters in countersList)
            {
                RegisterCounters(counters);
            }
        }

        public void UnregisterCounters(IEnumerable<CountersBase> countersList)
        {
            lock (locker)
            {
                foreach (var counters in countersList.ToList())
                {
                    registeredCounters.Remove(counters);
                }
            }
        }

        public void Dispose()
        {
            lock (locker)
            {
                if (disposed)
                {
                    return;
                }

                disposed = true;
                if (MetricsEnabled)
                {
                    foreach (var counters in registeredCounters)
                    {
                        Log.Info("Metric counters {0}: {1}", counters.Identifier,
                            string.Join(", ", counters.Counters.Select(x => $"{x.Name}={x.GetCurrentValue()}")));
                    }
                }

                registeredCounters.Clear();
            }
        }
    }
}
