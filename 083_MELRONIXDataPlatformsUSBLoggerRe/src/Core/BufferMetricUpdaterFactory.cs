/*
 * Implements the buffer metric updater factory by returning a new BufferMetricUpdater on every
 * Create call, built from the option's Name alone; nothing else in the option is read.
 */
#nullable enable

#region

using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Core.PrometheusMetrics;
using MELRONIX.DataPlatforms.MessageValidator.Component.Abstraction;
using MELRONIX.DataPlatforms.MessageValidator.PrometheusMetrics;

#endregion

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Core;

public class BufferMetricUpdaterFactory : IBufferMetricUpdaterFactory
{
    public IBufferMetricUpdater Create(BufferMetricUpdaterCreationOption option)
    {
        return new BufferMetricUpdater(option.Name);
    }
}
