using MELRONIX.DataPlatforms.Abstractions;
using Prometheus;

namespace MELRONIX.DataPlatforms.Core.PrometheusMetrics
{
    /// <summary>
    /// Keeps the number of items held by one named buffer in a Prometheus gauge.
    /// </summary>
    public class BufferMetricUpdater : IBufferMetricUpdater
    {
        private static readonly Gauge BufferSize =
            Metrics.CreateGauge("buffer_items", "number of items held in the buffer", "buffer_name");

        private readonly Gauge.Child gauge;

        public BufferMetricUpdater(string bufferName)
        {
            gauge = BufferSize.WithLabels(bufferName);
        }

        public void Increment() => gauge.Inc();

        public void Decrement() => gauge.Dec();
    }
}
