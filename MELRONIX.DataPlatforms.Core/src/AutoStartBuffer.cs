using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Runnable buffer that starts handing items to its consumer as soon as it is created.
    /// </summary>
    public class AutoStartBuffer<T> : RunnableBuffer<T>
    {
        public AutoStartBuffer(ILogger logger, string name, IBufferMetricUpdater metricUpdater, IBufferConsumer<T> consumer)
            : base(logger, name, metricUpdater, consumer)
        {
            Run();
        }

        /// <summary>
        /// A buffer with no consumer: its items reach subscribers only through ItemReady.
        /// </summary>
        public AutoStartBuffer(ILogger logger, string name, IBufferMetricUpdater metricUpdater)
            : this(logger, name, metricUpdater, null)
        {
        }
    }
}
