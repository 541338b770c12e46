using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core.PrometheusMetrics;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Creates auto-start buffers bounded to one capacity, each counted under its own name.
    /// </summary>
    public class ChannelBoundedAutoStartBufferFactory : IBufferFactory
    {
        private readonly ILogger logger;
        private readonly int capacity;

        public ChannelBoundedAutoStartBufferFactory(ILogger logger, int capacity)
        {
            this.logger = logger;
            this.capacity = capacity;
        }

        public IBuffer<T> Create<T>(string name)
        {
            return new ChannelBoundedAutoStartBuffer<T>(logger, name, new BufferMetricUpdater(name), null, capacity);
        }
    }
}
