using MELRONIX.DataPlatforms.Abstractions;

namespace MELRONIX.DataPlatforms.MessageValidator.Component.Abstraction
{
    /// <summary>
    /// Makes the metric updater of a named buffer.
    /// </summary>
    public interface IBufferMetricUpdaterFactory
    {
        IBufferMetricUpdater Create(BufferMetricUpdaterCreationOption option);
    }
}
