/*
 * Flags enum of diagnostic profiling modes that combine bitwise; for example, PerformanceProfiling
 * | MemoryProfiling is 3.
 */
using System;

namespace ZenteRix.Automation.Api.Enums
{
    [Flags]
    public enum DiagnosticProfilingState
    {
        NotProfiling        = 0b_0000,      // = 0
        PerformanceProfiling= 0b_0001,
        MemoryProfiling     = 0b_0010,
        SelfProfiling       = 0b_0100
    }
}
