namespace MELRONIX.DataPlatforms.Abstractions.Services
{
    /// <summary>
    /// A part of a program with a lifecycle: initiated once, then started and stopped.
    /// </summary>
    public interface IService
    {
        string Name { get; }

        bool IsInitiated { get; }

        bool IsStarted { get; }

        void Initiate();

        void Start();

        void Stop();
    }
}
