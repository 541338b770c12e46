namespace MELRONIX.DataPlatforms.Abstractions
{
    /// <summary>
    /// Buffer that stores written items and hands them to its consumer while it runs.
    /// </summary>
    public interface IRunnableBuffer<in T>
    {
        bool IsEmpty { get; }

        void Write(T item);

        void Run();

        void Stop();
    }
}
