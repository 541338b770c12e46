using System;

namespace ZenteRix.Api.Diagnostics
{
    /// <summary>
    /// The profiling that is running.
    /// </summary>
    [Flags]
    public enum DiagnosticProfilingState
    {
        NotProfiling = 0,
        PerformanceProfiling = 1,
        MemoryProfiling = 2,
        SelfProfiling = 4
    }
}
