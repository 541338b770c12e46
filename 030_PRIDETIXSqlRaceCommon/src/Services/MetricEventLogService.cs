/*
 * Hands metric events from any thread to one background writer that logs them through the metrics
 * service. Producers add entries to the public queue and set the public event; Initialise starts
 * the writer, which drains the queue, sleeps on the event when the queue is empty, and formats
 * each entry's time and description before logging. Dispose stops the writer and waits for it to
 * finish.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using SELNEVO.Core.Extensions;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Common.Services
{
    /// <summary>
    ///     Queues MetricEvents and logs them via the MetricService on a writer thread
    /// </summary>
    public class MetricEventLogService : IMetricEventLogService, IDisposable
    {
        private readonly AutoResetEvent entryAddedToQueue = new AutoResetEvent(false);
        private readonly ConcurrentQueue<EventQueueEntry> eventLogMetricEvents = new ConcurrentQueue<EventQueueEntry>();
        private bool disposed;
        private IMetricsService2? metricsService;
        private Thread metricWriterThread;
        private bool keepThreadRunning = true;

        public ConcurrentQueue<EventQueueEntry> EventLogMetricEvents => eventLogMetricEvents;
        public AutoResetEvent EntryAddedToQueue => entryAddedToQueue;

        internal void Initialise(IMetricsService2 metrics)
        {
            metricsService = metrics;
            metricWriterThread = new Thread(ProcessMetrics);
            metricWriterThread.Start();
        }

        private void ProcessMetrics()
        {
            while (keepThreadRunning)
            {
                // An AutoResetEvent stays signalled if a producer sets it between a failed dequeue
                // and WaitOne, so such an entry is still picked up.
                if (!eventLogMetricEvents.TryDequeue(out var entry))
                {
                    entryAddedToQueue.WaitOne();
                    continue;
                }

                // Convert timestamp into nanoseconds for the MetricsService
                var timestampInNanoseconds = TimeZoneInfo.ConvertTimeFromUtc(entry.Timestamp, TimeZoneInfo.Local)
                    .NanosecondsSinceMidnight();

                // Append the Thread name to the event description for visual context
                var description = string.IsNullOrWhiteSpace(entry.Description) ?
                    $"Thread: {entry.ThreadName}" : $"{entry.Description} - Thread: {entry.ThreadName}";

                // Before this call the UTC timestamp was shifted to local time and turned into
                // nanoseconds since midnight, and the thread name appended, so description "Flush"
                // from thread "Writer" becomes "Flush - Thread: Writer" and a blank one just
                // "Thread: Writer".
                metricsService.LogMetricEvent(entry.Group, entry.EventName, entry.Priority, description,
                    timestampInNanoseconds);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // The loop checks this flag before each dequeue, so entries still queued when it
                // clears are not logged.
                keepThreadRunning = false;
                // Setting the event wakes the writer if it is blocked in WaitOne, letting it see
                // the cleared flag and exit so Join returns.
                entryAddedToQueue.Set();
                metricWriterThread.Join();
            }

            disposed = true;
        }

        public sealed class EventQueueEntry
        {
            public string Group { get; set; }

            public DateTime Timestamp { get; set; }

            public string Description { get; set; }

            public string ThreadName { get; set; }

            public EventPriorityType Priority { get; set; }

            public string EventName { get; set; }
        }
    }
}
