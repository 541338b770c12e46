using MELRONIX.DataPlatforms.EngineeringConversion.Core.Abstractions;
using Prometheus;

namespace MELRONIX.DataPlatforms.EngineeringConversion.PrometheusMetrics
{
    /// <summary>
    /// Keeps the conversion counts in Prometheus counters labelled by data source and session.
    /// </summary>
    public class EngineeringConversionMetricUpdater : IEngineeringConversionMetricUpdater
    {
        /// <summary>
        /// Registered once per process in the default registry, so every instance shares these
        /// counters. Label values go in the order data_source, session_key.
        /// </summary>
        private static readonly Counter ConvertedSamples = Metrics.CreateCounter(
            "engineering_conversion_converted_samples_total", "total number of samples converted to engineering values", "data_source", "session_key");

        private static readonly Counter DroppedMessages = Metrics.CreateCounter(
            "engineering_conversion_dropped_messages_total", "total number of messages that could not be converted", "data_source", "session_key");

        /// <summary>
        /// Each new pair of data source and session key adds a labelled series, which stays until
        /// it is removed.
        /// </summary>
        public void IncrementConvertedSamples(string dataSource, string sessionKey, int count) =>
            ConvertedSamples.WithLabels(dataSource, sessionKey).Inc(count);

        public void IncrementDroppedMessages(string dataSource, string sessionKey, int count) =>
            DroppedMessages.WithLabels(dataSource, sessionKey).Inc(count);
    }
}
