namespace MELRONIX.DataPlatforms.Abstractions
{
    /// <summary>
    /// Creates named buffers whose consumer is set later.
    /// </summary>
    public interface IBufferFactory
    {
        IBuffer<T> Create<T>(string name);
    }
}
