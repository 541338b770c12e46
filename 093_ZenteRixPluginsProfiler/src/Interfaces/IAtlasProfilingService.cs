/*
 * Declares the profiler operations that the plugin's menu commands call: starting and stopping
 * runs, taking snapshots, and opening the snapshot folder.
 */
namespace ZenteRix.Plugins.Profiler.Interfaces
{
    internal interface IAtlasProfilingService
    {
        void StartMemoryProfiling2();

        void StartPerformanceProfiling2();

        void StopMemoryProfiling2();

        void StopPerformanceProfiling2();

        void TakeMemorySnapshot2();

        void ViewSnapshotFolder2();
    }
}
