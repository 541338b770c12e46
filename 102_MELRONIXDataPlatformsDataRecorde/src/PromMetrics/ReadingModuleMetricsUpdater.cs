/*
 * Adds to two labelled message counters held by MetricsProvider, one keyed by session, data source
 * and message type, the other by session, data source and stream; each call adds value, which
 * defaults to one.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.PromMetrics;

internal class ReadingModuleMetricsUpdater : IReadingModuleMetricsUpdater
{
    public void IncrementReadMessagesCounter(string session, string dataSource, string type, double value = 1)
    {
        MetricsProvider.NumberOfMessageReceived.WithLabels(session, dataSource, type).Inc(value);
    }

    public void IncrementStreamReadMessagesCounter(string session, string dataSource, string stream, double value = 1)
    {
        MetricsProvider.StreamNumberOfMessageReceived.WithLabels(session, dataSource, stream).Inc(value);
    }
}
