/*
 * Contract for counting read messages per session and data source, either by packet type or by
 * stream, adding one by default.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

internal interface IReadingModuleMetricsUpdater
{
    void IncrementReadMessagesCounter(string session, string dataSource, string type, double value = 1d);

    void IncrementStreamReadMessagesCounter(string session, string dataSource, string stream, double value = 1);
}
