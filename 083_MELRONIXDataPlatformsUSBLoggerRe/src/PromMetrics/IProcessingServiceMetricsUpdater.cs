/*
 * Adds to processed-message and sample counters labelled by session, data source and type, by one
 * unless a value is given.
 */
namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.PromMetrics;

internal interface IProcessingServiceMetricsUpdater
{
    void IncrementProcessedMessagesCounter(string session, string dataSource, string type, double value = 1);

    void IncrementSamplesCounter(string session, string dataSource, string type, double value = 1);
}
