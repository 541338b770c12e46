/*
 * Switches the profiler service obtained from the service locator between profiling kinds and
 * keeps a static Running flag. Start with a concrete kind begins that kind of profiling and sets
 * Running. Start with None and Stop both end whatever kind the service currently reports, taking a
 * memory snapshot before they stop memory profiling; only Stop also clears Running. Kind values
 * outside the listed cases throw ArgumentOutOfRangeException.
 */
using System;
using RENVINIX.SqlRace.Profiler;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Enumerators;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance;

internal static class PerformanceProfiler
{
    public static void Start(ProfileKind profilingKind)
    {
        // The service is resolved on every call, so each call acts on whatever instance the
        // locator returns at that time.
        var profiling = ServiceLocator.GetInstance<ISqlRaceProfiling>();
        switch (profilingKind)
        {
            case ProfileKind.None:
                // The choice depends on the service's CurrentProfileKind, not on the Running flag.
                switch (profiling.CurrentProfileKind)
                {
                    case ProfileKind.None: break;
                    case ProfileKind.Performance:
                        profiling.StopPerformanceProfiling(); break;
                    case ProfileKind.Memory:
                        // The snapshot is taken first, while memory profiling is still active.
                        profiling.TakeMemorySnapshot();
                        profiling.StopMemoryProfiling();
                        break;
                    case ProfileKind.Timeline:
                        profiling.StopTimelineProfiling(); break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                break;
            
            case ProfileKind.Performance: 
                profiling.StartPerformanceProfiling();
                Running = true;
                break;
            
            case ProfileKind.Memory: 
                profiling.StartMemoryProfiling();
                Running = true;
                break;
            
            case ProfileKind.Timeline: 
                profiling.StartTimelineProfiling();
                Running = true;
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Static with a public setter, so the flag is shared across the process and can also change
    /// outside Start and Stop.
    /// </summary>
    public static bool Running { get; set; }

    public static void Stop()
    {
        var profiling = ServiceLocator.GetInstance<ISqlRaceProfiling>();
        switch (profiling.CurrentProfileKind)
        {
            case ProfileKind.Performance:
                profiling.StopPerformanceProfiling();
                Running = false;
                break;
            case ProfileKind.Memory:
                profiling.TakeMemorySnapshot();
                profiling.StopMemoryProfiling();
                Running = false;
                break;
            case ProfileKind.Timeline:
                profiling.StopTimelineProfiling();
                Running = false;
                break;
            // Stopping when no profiling is active is allowed and only clears the flag.
            case ProfileKind.None:
                Running = false;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
