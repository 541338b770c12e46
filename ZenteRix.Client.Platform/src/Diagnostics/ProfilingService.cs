using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Enumerators;
using RENVINIX.SqlRace.Profiler;
using ZenteRix.Api.Diagnostics;

namespace ZenteRix.Client.Platform.Diagnostics
{
    /// <summary>
    /// <see cref="IProfilingService2"/> over SQL Race's profiler, which runs one kind of profiling at a time: a start is
    /// refused while any profiling runs, a stop or snapshot while that kind does not. Results go to the profiler's
    /// save folder.
    /// </summary>
    internal sealed class ProfilingService : IProfilingService2
    {
        private readonly SqlRaceProfiling profiling;

        /// <summary>
        /// Builds the profiler over the file system and a scheduler; the other constructor takes a
        /// ready profiler.
        /// </summary>
        public ProfilingService()
            : this(new SqlRaceProfiling(new AssemblyInfoProvider(), new DirectoryAdapter(new DirectoryInfoFactory()), new PathAdapter(), new SchedulerProvider()))
        {
        }

        public ProfilingService(SqlRaceProfiling profiling)
        {
            this.profiling = profiling;
        }

        public string SnapshotPath => profiling.SaveFolder;

        public DiagnosticProfilingState State
        {
            get
            {
                switch (profiling.CurrentProfileKind)
                {
                    case ProfileKind.Performance: return DiagnosticProfilingState.PerformanceProfiling;
                    case ProfileKind.Memory: return DiagnosticProfilingState.MemoryProfiling;
                    // Timeline profiling is what this interface calls self profiling.
                    case ProfileKind.Timeline: return DiagnosticProfilingState.SelfProfiling;
                    // No profiling, or a kind without a counterpart here.
                    default: return DiagnosticProfilingState.NotProfiling;
                }
            }
        }

        public bool StartPerformanceProfiling()
        {
            // A start is only allowed from idle, so starting one kind while another runs returns
            // false instead of switching.
            if (profiling.CurrentProfileKind != ProfileKind.None)
            {
                return false;
            }

            profiling.StartPerformanceProfiling();
            return true;
        }

        public bool StopPerformanceProfiling()
        {
            if (profiling.CurrentProfileKind != ProfileKind.Performance)
            {
                return false;
            }

            profiling.StopPerformanceProfiling();
            return true;
        }

        public bool StartMemoryProfiling()
        {
            if (profiling.CurrentProfileKind != ProfileKind.None)
            {
                return false;
            }

            profiling.StartMemoryProfiling();
            return true;
        }

        public bool StopMemoryProfiling()
        {
            if (profiling.CurrentProfileKind != ProfileKind.Memory)
            {
                return false;
            }

            profiling.StopMemoryProfiling();
            return true;
        }

        public bool TakeMemorySnapshot()
        {
            // A snapshot needs memory profiling to be running; otherwise nothing is taken and the
            // result is false.
            if (profiling.CurrentProfileKind != ProfileKind.Memory)
            {
                return false;
            }

            profiling.TakeMemorySnapshot();
            return true;
        }
    }
}
