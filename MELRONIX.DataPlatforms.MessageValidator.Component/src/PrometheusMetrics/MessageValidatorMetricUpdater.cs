using MELRONIX.DataPlatforms.MessageValidator.Component.Abstraction;
using Prometheus;

namespace MELRONIX.DataPlatforms.MessageValidator.PrometheusMetrics
{
    /// <summary>
    /// Keeps the validation counts in Prometheus counters labelled by data source and session.
    /// </summary>
    public class MessageValidatorMetricUpdater : IMessageValidatorMetricUpdater
    {
        /// <summary>
        /// Registered once per process, so every instance shares these counters. Label values go in
        /// the order data_source, session_key.
        /// </summary>
        private static readonly Counter ValidMessages = Metrics.CreateCounter(
            "message_validator_valid_messages_total", "total number of message blocks that passed validation", "data_source", "session_key");

        private static readonly Counter InvalidMessages = Metrics.CreateCounter(
            "message_validator_invalid_messages_total", "total number of message blocks that failed validation", "data_source", "session_key");

        /// <summary>
        /// Each new session key adds a labelled series that stays until removed.
        /// </summary>
        public void IncrementValidMessages(string dataSource, string sessionKey, int count) =>
            ValidMessages.WithLabels(dataSource, sessionKey).Inc(count);

        public void IncrementInvalidMessages(string dataSource, string sessionKey, int count) =>
            InvalidMessages.WithLabels(dataSource, sessionKey).Inc(count);
    }
}
