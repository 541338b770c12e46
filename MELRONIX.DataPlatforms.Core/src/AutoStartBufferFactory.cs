using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core.PrometheusMetrics;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Creates unbounded auto-start buffers, each counted under its own name.
    /// </summary>
    public class AutoStartBufferFactory : IBufferFactory
    {
        private readonly ILogger logger;

        public AutoStartBufferFactory(ILogger logger)
        {
            this.logger = logger;
        }

        public IBuffer<T> Create<T>(string name)
        {
            // Every call builds a new buffer and a new metric updater. Asking twice for one name
            // gives two separate buffers.
            return new AutoStartBuffer<T>(logger, name, new BufferMetricUpdater(name), null);
        }
    }
}
