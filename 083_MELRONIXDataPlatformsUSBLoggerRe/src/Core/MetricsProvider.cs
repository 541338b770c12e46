/*
 * Exposes four static Prometheus counters, created on the default registry when the type is first
 * used. The message and sample counters take three labels: session_key, data_source and type. The
 * committed config and value counters take only session_key and data_source. Label values must be
 * supplied in that declared order and count.
 */
using Prometheus;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Core
{
    internal static class MetricsProvider
    {
        private const string SessionKeyLabel = "session_key";
        private const string DataSourceLabel = "data_source";
        private const string TypeLabel = "type";

        public static readonly Counter NumberOfMessageCreated = Metrics.CreateCounter(
            "processing_service_dto_message_created_total",
            "total number of dto messages created to publish",
            new[] { SessionKeyLabel, DataSourceLabel, TypeLabel });

        public static readonly Counter NumberOfSamplesCreated = Metrics.CreateCounter(
            "processing_service_samples_created_total",
            "total number of sample created to publish",
            new[] { SessionKeyLabel, DataSourceLabel, TypeLabel });

        public static readonly Counter NumberOfCommitedConfigs = Metrics.CreateCounter(
            "recording_service_commited_configs_total",
            "total number of commited configs",
            new[] { SessionKeyLabel, DataSourceLabel });

        public static readonly Counter NumberOfCommitedValues = Metrics.CreateCounter(
            "recording_service_commited_values_total",
            "total number of commited values",
            new[] { SessionKeyLabel, DataSourceLabel });
    }
}
