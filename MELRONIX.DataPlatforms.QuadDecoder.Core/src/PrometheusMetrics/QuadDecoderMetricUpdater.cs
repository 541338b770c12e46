using MELRONIX.DataPlatforms.QuadDecoder.Core.Abstractions.Utility;
using Prometheus;

namespace MELRONIX.DataPlatforms.QuadDecoder.PrometheusMetrics
{
    /// <summary>
    /// Keeps the quad counts in Prometheus counters labelled by data source and session.
    /// </summary>
    public class QuadDecoderMetricUpdater : IQuadDecoderMetricsUpdater
    {
        /// <summary>
        /// Registered once per process and shared by every instance. Label values go in the order
        /// data_source, session_key.
        /// </summary>
        private static readonly Counter DecodedQuads = Metrics.CreateCounter(
            "quad_decoder_decoded_quads_total", "total number of quads decoded into message blocks", "data_source", "session_key");

        private static readonly Counter EmptyQuads = Metrics.CreateCounter(
            "quad_decoder_empty_quads_total", "total number of empty quads skipped", "data_source", "session_key");

        /// <summary>
        /// Each new session key adds a labelled series that stays until removed.
        /// </summary>
        public void IncrementDecodedQuads(string dataSource, string sessionKey, int count) =>
            DecodedQuads.WithLabels(dataSource, sessionKey).Inc(count);

        public void IncrementEmptyQuads(string dataSource, string sessionKey, int count) =>
            EmptyQuads.WithLabels(dataSource, sessionKey).Inc(count);
    }
}
