namespace MELRONIX.DataPlatforms.Abstractions
{
    /// <summary>
    /// Tracks how many items a buffer holds.
    /// </summary>
    public interface IBufferMetricUpdater
    {
        void Increment();

        void Decrement();
    }
}
