using System;
using System.Threading;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Runnable buffer that slows and then holds writers back as it fills, following its
    /// <see cref="BoundingOptions"/>.
    /// </summary>
    public class BoundedRunnableBuffer<T> : RunnableBuffer<T>
    {
        private readonly BoundingOptions options;
        private int currentDelay;

        public BoundedRunnableBuffer(ILogger logger, string name, IBufferMetricUpdater metricUpdater, IBufferConsumer<T> consumer,
            BoundingOptions options)
            : base(logger, name, metricUpdater, consumer)
        {
            this.options = options;
            currentDelay = options.MinimumDelayMilliseconds;
        }

        public override void Write(T item)
        {
            if (Count >= options.HardLimit)
            {
                // Integer maths truncates. For example, HardLimit 1000 and LowWaterMarkPercentage
                // 60 give 600.
                var lowWaterMark = options.HardLimit * options.LowWaterMarkPercentage / 100;
                // Holds the writer until the consumer drains to the low mark, or until the buffer
                // stops running. The item is then written anyway, so Count can pass HardLimit.
                while (Count > lowWaterMark && IsRunning)
                {
                    Thread.Sleep(options.CheckIntervalMilliseconds);
                }
            }
            else if (Count >= options.SoftLimit)
            {
                Thread.Sleep(currentDelay);
                var highWaterMark = options.HardLimit * options.HighWaterMarkPercentage / 100;
                // At or above the high mark, each write waits one step longer, up to the maximum.
                // Below it, the delay falls back to the minimum.
                currentDelay = Count >= highWaterMark
                    ? Math.Min(currentDelay + options.DelayStepMilliseconds, options.MaximumDelayMilliseconds)
                    : options.MinimumDelayMilliseconds;
            }
            else
            {
                currentDelay = options.MinimumDelayMilliseconds;
            }

            base.Write(item);
        }
    }
}
