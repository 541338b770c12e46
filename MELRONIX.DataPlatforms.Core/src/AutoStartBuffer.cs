using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core.PrometheusMetrics;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Runnable buffer that starts handing items to its consumer as soon as it is created.
    /// </summary>
    public class AutoStartBuffer<T> : RunnableBuffer<T>
    {
        public AutoStartBuffer(ILogger logger, string name, BufferMetricUpdater metricUpdater, IBufferConsumer<T> consumer)
            : base(logger, name, metricUpdater, consumer)
        {
            Run();
        }
    }
}
