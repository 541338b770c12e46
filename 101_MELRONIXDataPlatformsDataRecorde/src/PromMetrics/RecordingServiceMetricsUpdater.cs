using MELRONIX.DataPlatforms.DataRecorder.Core;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.PromMetrics
{
    /// <summary>
    /// Counts committed configurations and values per session and data source.
    /// </summary>
    internal class RecordingServiceMetricsUpdater : IRecordingServiceMetricsUpdater
    {
        /// <summary>
        /// Labels go in the order session, then data source; by default each call adds one.
        /// </summary>
        public void IncrementCommitedConfigs(string session, string dataSource, double value = 1d)
        {
            MetricsProvider.NumberOfCommitedConfigs.WithLabels(session, dataSource).Inc(value);
        }

        public void IncrementCommitedValues(string session, string dataSource, double value = 1d)
        {
            MetricsProvider.NumberOfCommitedValues.WithLabels(session, dataSource).Inc(value);
        }
    }
}
