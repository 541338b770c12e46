/*
 * Defines the contract for switching memory, performance and timeline profiling on and off, taking
 * memory snapshots, and reading which profiling kind is active.
 */
using PRIDETIX.SqlRace.Enumerators;

namespace RENVINIX.SqlRace.Profiler
{
    internal interface ISqlRaceProfiling
    {
        void StartMemoryProfiling();
        void StartPerformanceProfiling();
        void StartTimelineProfiling();
        void StopMemoryProfiling();
        void StopPerformanceProfiling();
        void StopTimelineProfiling();
        void TakeMemorySnapshot();
        ProfileKind CurrentProfileKind { get; }
    }
}
