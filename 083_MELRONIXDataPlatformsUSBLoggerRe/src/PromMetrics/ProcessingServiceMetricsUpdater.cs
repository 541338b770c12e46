/*
 * Forwards processing counts to two Prometheus counters in MetricsProvider, labelled by session,
 * data source and type. When no amount is passed, a call adds 1.
 */
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Core;
using Prometheus;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.PromMetrics;

internal class ProcessingServiceMetricsUpdater : IProcessingServiceMetricsUpdater
{
    /// <summary>
    /// Label values are positional in prometheus-net, so this order must match the order the
    /// counter declares its labels in.
    /// </summary>
    public void IncrementProcessedMessagesCounter(
        string session,
        string dataSource,
        string type,
        double value = 1.0) =>
        MetricsProvider.NumberOfMessageCreated.WithLabels(session, dataSource, type).Inc(value);

    public void IncrementSamplesCounter(
        string session,
        string dataSource,
        string type,
        double value = 1.0) =>
        MetricsProvider.NumberOfSamplesCreated.WithLabels(session, dataSource, type).Inc(value);
}
