/*
 * Exposes a concurrent queue of metric events and an auto-reset event, so producers can enqueue an
 * entry and signal a consumer waiting on the event.
 */
using System.Collections.Concurrent;
using System.Threading;

namespace PRIDETIX.SqlRace.Common.Services
{
    internal interface IMetricEventLogService
    {
        AutoResetEvent EntryAddedToQueue { get; }
        ConcurrentQueue<MetricEventLogService.EventQueueEntry> EventLogMetricEvents { get; }
    }
}
