/*
 * Disposable metrics service that logs prioritized, timestamped events, creates timers and
 * time-series recorders with an expected maximum, and registers or unregisters counter groups.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Common.Performance
{
    interface IMetricsService2 : IDisposable
    {
        bool MetricsEnabled { get; }

        void LogMetricEvent(string group, string eventName, Enumerators.EventPriorityType priority, string description, long timestamp);
        IMetricsTimer CreateTimer(string context, long expectedMaximum);        
        IMetricsTimer CreateTimeSeriesRecorder(string context, long expectedMaximum);

        void RegisterCounters(CountersBase counters);
        /// <summary>
        /// Unregistration takes only a sequence, so removing one group means wrapping it in a
        /// collection; registration accepts either a single group or a sequence.
        /// </summary>
        void UnregisterCounters(IEnumerable<CountersBase> countersList);

        void RegisterCounters(IEnumerable<CountersBase> countersList);
   }
}
