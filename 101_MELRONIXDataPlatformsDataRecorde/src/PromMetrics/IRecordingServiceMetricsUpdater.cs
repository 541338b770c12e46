/*
 * Adds to the committed config and committed value counters per session and data source, by 1
 * unless another amount is given.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.PromMetrics
{
    internal interface IRecordingServiceMetricsUpdater
    {
        void IncrementCommitedConfigs(string session, string dataSource, double value = 1d);
        
        void IncrementCommitedValues(string session, string dataSource, double value = 1d);
    }
}
