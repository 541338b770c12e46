namespace ZenteRix.Api.Diagnostics
{
    /// <summary>
    /// Profiles the running program; each call answers whether it could do what was asked.
    /// </summary>
    public interface IProfilingService2
    {
        string SnapshotPath { get; }

        DiagnosticProfilingState State { get; }

        bool StartPerformanceProfiling();

        bool StopPerformanceProfiling();

        bool StartMemoryProfiling();

        bool StopMemoryProfiling();

        bool TakeMemorySnapshot();
    }
}
