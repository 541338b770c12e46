/*
 * Defines shared Prometheus counters, registered in the default registry when the class is first
 * used. They count messages read per session, data source and type or stream, and configurations
 * and values committed per session and data source.
 */
using Prometheus;

namespace MELRONIX.DataPlatforms.DataRecorder.Core
{
    public static class MetricsProvider
    {
        private const string SessionKeyLabel = "session_key";
        private const string DataSourceLabel = "data_source";
        private const string TypeLabel = "type";
        private const string StreamLabel = "stream";

        /// <summary>
        /// Label values must be supplied in this order: session key, data source, message type.
        /// </summary>
        public static readonly Counter NumberOfMessageReceived =
            Metrics.CreateCounter("reading_module_dto_message_received_total",
                "total number of dto messages received in the reading module",
                SessionKeyLabel, DataSourceLabel, TypeLabel);

        /// <summary>
        /// Has the same help text as the counter above but is labelled by stream name instead of
        /// type, so the two series are told apart only by metric name.
        /// </summary>
        public static readonly Counter StreamNumberOfMessageReceived =
            Metrics.CreateCounter("reading_module_dto_stream_message_received_total",
                "total number of dto messages received in the reading module",
                SessionKeyLabel, DataSourceLabel, StreamLabel);

        /// <summary>
        /// Labelled only by session key and data source, in that order.
        /// </summary>
        public static readonly Counter NumberOfCommitedConfigs =
            Metrics.CreateCounter("recording_module_commited_configs_total",
                "total number of commited configs in the sql race session",
                SessionKeyLabel, DataSourceLabel);

        public static readonly Counter NumberOfCommitedValues =
            Metrics.CreateCounter("recording_module_commited_values_total",
                "total number of commited values in the sql race session",
                SessionKeyLabel, DataSourceLabel);
    }
}
