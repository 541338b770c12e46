using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Auto-start buffer that holds at most capacity items; a write to a full buffer waits for room.
    /// </summary>
    public class ChannelBoundedAutoStartBuffer<T> : RunnableBuffer<T>
    {
        public ChannelBoundedAutoStartBuffer(ILogger logger, string name, IBufferMetricUpdater metricUpdater, IBufferConsumer<T> consumer, int capacity)
            : base(logger, name, metricUpdater, consumer, capacity)
        {
            Run();
        }
    }
}
