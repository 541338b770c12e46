/*
 * Runs the profiler's performance and memory sessions by pairing each backend profiling call with
 * menu enable/disable changes and with Busy and Success status messages on the signal bus. Each
 * public method sends a Busy message, then schedules the backend call on the task-pool scheduler,
 * so the caller returns at once; Success is sent only after the backend call returns. Starting
 * changes the menus before scheduling and disables every other profiler group. Stopping changes
 * them after the backend stop returns and re-enables all groups. The service keeps no run state of
 * its own.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.Profiler.Interfaces;
using ZenteRix.Plugins.Profiler.Properties;
using System;
using System.Diagnostics;
using System.Reactive.Concurrency;

namespace ZenteRix.Plugins.Profiler.Services
{
    /// <summary>
    /// Primary-constructor parameters are copied into readonly fields, which the scheduled lambdas
    /// below reach through this.
    /// </summary>
    internal sealed class AtlasProfilingService(IProfilingService2 profilingService2, ISignalBus signalBus, ISchedulerProvider schedulerProvider,
        IMenuManager menuManager) : IAtlasProfilingService
    {
        private readonly IMenuManager menuManager = menuManager;
        private readonly IProfilingService2 profilingService2 = profilingService2;
        private readonly ISchedulerProvider schedulerProvider = schedulerProvider;
        private readonly ISignalBus signalBus = signalBus;

        /// <summary>
        /// Starts the memory profiling.
        /// </summary>
        public void StartMemoryProfiling2()
        {
            signalBus.SendStatusMessage("Starting Memory Profiler...", StatusMessageState.Busy);
            // With starting=true on Memory2, Start under Memory2 is disabled and Stop enabled,
            // even before the backend has actually started.
            SetMenuItemEnabledState(true, Resources.MenuItemMemory2);

            // Passing Memory2 leaves only the Memory2 group enabled and disables Timeline,
            // Performance, Memory and Performance2, so no second run can be started from the menu.
            SetTopLevelEnabledStates(Resources.MenuItemMemory2);

            // Snapshot is enabled only here and disabled by the memory stop; the performance
            // methods never touch it.
            menuManager.SetIsEnabled(true, new[] { Resources.MenuItemTools, Resources.MenuItemProfiler,
                                                    Resources.MenuItemMemory2, Resources.MenuItemSnapshot });

            // The backend start runs on the task pool while the Busy message shows; Success is
            // sent only after StartMemoryProfiling returns.
            Scheduler.Schedule(schedulerProvider.TaskPool, () =>
            {
                profilingService2.StartMemoryProfiling();
                signalBus.SendStatusMessage("Memory Profiler Started", StatusMessageState.Success);
            });
        }

        /// <summary>
        /// Starts the performance profiling.
        /// </summary>
        public void StartPerformanceProfiling2()
        {
            signalBus.SendStatusMessage("Starting Performance Profiler...", StatusMessageState.Busy);

            SetMenuItemEnabledState(true, Resources.MenuItemPerformance2);

            // Locks the groups the same way as the memory start, keyed on Performance2, and leaves
            // Snapshot unchanged.
            SetTopLevelEnabledStates(Resources.MenuItemPerformance2);

            Scheduler.Schedule(schedulerProvider.TaskPool, () =>
            {
                profilingService2.StartPerformanceProfiling();
                signalBus.SendStatusMessage("Performance Profiler Started", StatusMessageState.Success);
            });
        }

        /// <summary>
        /// Stops the memory profiling.
        /// </summary>
        public void StopMemoryProfiling2()
        {
            signalBus.SendStatusMessage("Stopping Memory Profiler...", StatusMessageState.Busy);

            // Unlike start, the menu changes wait until the backend stop has returned, so Stop
            // stays enabled and the other groups stay disabled while stopping; these menu calls
            // therefore run on a task-pool thread.
            Scheduler.Schedule(schedulerProvider.TaskPool, () =>
            {
                profilingService2.StopMemoryProfiling();
                SetMenuItemEnabledState(false, Resources.MenuItemMemory2);

                // An empty argument makes every condition in SetTopLevelEnabledStates true, so all
                // five profiler groups are enabled again.
                SetTopLevelEnabledStates(string.Empty);
                
                menuManager.SetIsEnabled(false, new[] { Resources.MenuItemTools, Resources.MenuItemProfiler,
                                                        Resources.MenuItemMemory2, Resources.MenuItemSnapshot });
                signalBus.SendStatusMessage("Memory Profiler Stopped", StatusMessageState.Success);
            });
        }

        /// <summary>
        /// Stops the performance profiling.
        /// </summary>
        public void StopPerformanceProfiling2()
        {
            signalBus.SendStatusMessage("Stopping Performance Profiler...", StatusMessageState.Busy);

            Scheduler.Schedule(schedulerProvider.TaskPool, () =>
            {
                profilingService2.StopPerformanceProfiling();

                SetMenuItemEnabledState(false, Resources.MenuItemPerformance2);

                SetTopLevelEnabledStates(string.Empty);

                signalBus.SendStatusMessage("Performance Profiler Stopped", StatusMessageState.Success);
            });
        }

        /// <summary>
        /// Takes the memory snapshot.
        /// </summary>
        public void TakeMemorySnapshot2()
        {
            signalBus.SendStatusMessage("Taking Memory Snapshot...", StatusMessageState.Busy);

            // Snapshot changes no menu state; the request goes to the backend and is only reported
            // on the bus.
            Scheduler.Schedule(schedulerProvider.TaskPool, () =>
            {
                profilingService2.TakeMemorySnapshot();
                signalBus.SendStatusMessage("Memory Snapshot Taken", StatusMessageState.Success);
            });
        }

        /// <summary>
        /// Views the snapshot folder.
        /// </summary>
        public void ViewSnapshotFolder2()
        {
            // Runs synchronously on the caller's thread; a null SnapshotPath is passed to
            // explorer.exe as an empty argument rather than null.
            Process.Start("explorer.exe", new[] { profilingService2.SnapshotPath ?? string.Empty });
        }

        /// <summary>
        /// With starting=true, Start under the given group is disabled and Stop enabled; false does
        /// the reverse, e.g. (false, Performance2) re-enables Start and disables Stop.
        /// </summary>
        private void SetMenuItemEnabledState(bool starting, string menuName)
        {
            menuManager.SetIsEnabled(!starting, new[] { Resources.MenuItemTools, Resources.MenuItemProfiler,
                                                        menuName, Resources.MenuItemStartProfiling });
            menuManager.SetIsEnabled(starting, new[] { Resources.MenuItemTools, Resources.MenuItemProfiler,
                                                        menuName, Resources.MenuItemStopProfiling });
        }

        /// <summary>
        /// Each group is enabled when it is the active parent or when the argument is null or
        /// empty. For example, Performance2 enables only Tools &gt; Profiler &gt; Performance2 and
        /// disables the other four. == compares the resource strings ordinally.
        /// </summary>
        private void SetTopLevelEnabledStates(string activeMenuParent)
        {
            menuManager.SetIsEnabled(activeMenuParent == Resources.MenuItemTimeline || string.IsNullOrEmpty(activeMenuParent),
                                     new[] { Resources.MenuItemTools, Resources.MenuItemProfiler, Resources.MenuItemTimeline });
            menuManager.SetIsEnabled(activeMenuParent == Resources.MenuItemPerformance || string.IsNullOrEmpty(activeMenuParent),
                                     new[] { Resources.MenuItemTools, Resources.MenuItemProfiler, Resources.MenuItemPerformance });
            menuManager.SetIsEnabled(activeMenuParent == Resources.MenuItemMemory || string.IsNullOrEmpty(activeMenuParent),
                                     new[] { Resources.MenuItemTools, Resources.MenuItemProfiler, Resources.MenuItemMemory });
            menuManager.SetIsEnabled(activeMenuParent == Resources.MenuItemPerformance2 || string.IsNullOrEmpty(activeMenuParent),
                                     new[] { Resources.MenuItemTools, Resources.MenuItemProfiler, Resources.MenuItemPerformance2 });
            menuManager.SetIsEnabled(activeMenuParent == Resources.MenuItemMemory2 || string.IsNullOrEmpty(activeMenuParent),
                                     new[] { Resources.MenuItemTools, Resources.MenuItemProfiler, Resources.MenuItemMemory2 });
        }
    }
}
