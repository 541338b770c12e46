/*
 * Tracks which profiling mode is active and prepares the folders that profiling output uses.
 * Construction resolves a results folder under the SQL Race root, creates it if it is missing, and
 * builds an SDK path beside the entry assembly. Each Start method records its kind, logs, and
 * schedules work on the task-pool scheduler. Each Stop method resets the kind to None. Memory
 * snapshots go ahead only while the kind is Memory.
 */
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Reactive.Concurrency;

namespace RENVINIX.SqlRace.Profiler
{
    internal class SqlRaceProfiling : ISqlRaceProfiling
    {
        private const string ProfilingResultsFolder = "ProfilingResults";
        private const string ProfilingSdkFolder = "ProfilingSDK";

        private readonly IAssemblyInfoProvider assemblyInfoProvider;
        private readonly IDirectoryAdapter directoryAdapter;
        private readonly IPathAdapter pathAdapter;
        private readonly ISchedulerProvider schedulerProvider;

        /// <summary>
        /// The one piece of mutable state: it is changed only by the Start and Stop methods, and
        /// read by TakeMemorySnapshot and CurrentProfileKind.
        /// </summary>
        private ProfileKind currentProfilingKind;
        /// <summary>
        /// Field initialisers run before the constructor body, so this root is already set when
        /// InitialisePaths combines it into SaveFolder.
        /// </summary>
        private readonly string profilingFilePathRoot = SqlRaceEnvironmentInfoProvider.Instance.SqlRaceRootFolderPath;

        public SqlRaceProfiling(IAssemblyInfoProvider assemblyInfoProvider,
                                IDirectoryAdapter directoryAdapter,
                                IPathAdapter pathAdapter,
                                ISchedulerProvider schedulerProvider)
        {
            this.assemblyInfoProvider = assemblyInfoProvider;
            this.directoryAdapter = directoryAdapter;
            this.pathAdapter = pathAdapter;
            this.schedulerProvider = schedulerProvider;

            // Resolving the paths here means the results folder has been created if it was missing
            // before any profiling method can be called.
            InitialisePaths();
        }

        public string SaveFolder { get; private set; }
        public string SdkPath { get; private set; }

        public void StartMemoryProfiling()
        {
            Log.Info("Starting Memory Profiling");

            currentProfilingKind = ProfileKind.Memory;

            this.schedulerProvider.TaskPool.Schedule(() =>
            {
            });

            Log.Info("Started Memory Profiling");
        }

        public void StartPerformanceProfiling()
        {
            Log.Info("Starting Performance Profiling");

            currentProfilingKind = ProfileKind.Performance;

            this.schedulerProvider.TaskPool.Schedule(() =>
            {
            });

            Log.Info("Started Performance Profiling");
        }

        public void StartTimelineProfiling()
        {
            Log.Info("Starting Timeline Profiling");

            currentProfilingKind = ProfileKind.Timeline;

            this.schedulerProvider.TaskPool.Schedule(() =>
            {
            });

            Log.Info("Started Timeline Profiling");
        }

        public void StopMemoryProfiling()
        {
            Log.Info("Stopping Memory Profiling");

            // Every Stop method resets the kind to None whichever kind was active, so stopping
            // memory profiling also clears a timeline kind.
            currentProfilingKind = ProfileKind.None;

            this.schedulerProvider.TaskPool.Schedule(() =>
            {
            });

            Log.Info("Stopped Memory Profiling");
        }

        public void StopPerformanceProfiling()
        {
            Log.Info("Stopping Performance Profiling");

            currentProfilingKind = ProfileKind.None;

            this.schedulerProvider.TaskPool.Schedule(() =>
            {
            });

            Log.Info("Stopped Performance Profiling");
        }

        public void StopTimelineProfiling()
        {
            Log.Info("Stopping Timeline Profiling");

            currentProfilingKind = ProfileKind.None;

            this.schedulerProvider.TaskPool.Schedule(() =>
            {
            });

            Log.Info("Stopped Timeline Profiling");
        }

        public void TakeMemorySnapshot()
        {
            // Unless the kind is Memory, the call returns without logging or scheduling anything;
            // after any Stop call the kind is None, so it returns here.
            if (currentProfilingKind != ProfileKind.Memory)
            {
                return;
            }

            Log.Info("Taking Memory Snapshot");

            this.schedulerProvider.TaskPool.Schedule(() =>
            {
            });

            Log.Info("Taken Memory Snapshot");
        }

        public ProfileKind CurrentProfileKind { get { return currentProfilingKind; } }

        /// <summary>
        /// Checking first leaves an existing folder untouched, and only a missing folder is
        /// created.
        /// </summary>
        private void EnsureFolderExists(string folder)
        {
            if (!this.directoryAdapter.Exists(folder))
            {
                this.directoryAdapter.CreateDirectory(folder);
            }
        }

        private void InitialisePaths()
        {
            this.SaveFolder = this.pathAdapter.Combine(this.profilingFilePathRoot, ProfilingResultsFolder);
            // For example, an entry assembly at <dir>\app.exe gives an SdkPath of
            // <dir>\ProfilingSDK; unlike SaveFolder, this folder is not created.
            this.SdkPath = this.pathAdapter.Combine(this.pathAdapter.GetDirectoryName(this.assemblyInfoProvider.GetEntryAssemblyLocation()), ProfilingSdkFolder);

            EnsureFolderExists(SaveFolder);
        }
    }
}
