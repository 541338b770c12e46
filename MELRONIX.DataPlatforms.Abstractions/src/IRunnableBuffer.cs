namespace MELRONIX.DataPlatforms.Abstractions
{
    /// <summary>
    /// Buffer that hands items to its consumer only while it runs. Stop keeps the items still held;
    /// Cancel stops and drops them.
    /// </summary>
    public interface IRunnableBuffer<T> : IBuffer<T>
    {
        void Run();

        void Stop();

        void Cancel();
    }
}
