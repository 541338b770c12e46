using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Concurrency;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Enumerators;
using RENVINIX.SqlRace.Profiler;
using Xunit;

namespace ZenteRix.Tests.P069
{
    /// <summary>
    /// Profiling kind moves between None, Memory and Timeline as profiling is started and stopped.
    /// </summary>
    public class SqlRaceProfilingTests
    {
        [Fact]
        public void ProfilingSessionReportsTheKindRunningUntilStopped()
        {
            // 030's DirectoryAdapter asks the Windows shell whether a path is on the network, so
            // the folders are recorded here instead of made.
            var folders = new RecordingFolders();
            // Every scheduler except CurrentThread runs work inline, so each assertion sees the
            // state right after the call.
            var profiling = new SqlRaceProfiling(new AssemblyInfoProvider(), folders, new PathAdapter(), new ImmediateSchedulers());

            // The constructor creates the save folder exactly once.
            Assert.Equal(new[] { profiling.SaveFolder }, folders.Created);
            Assert.Equal("ProfilingResults", Path.GetFileName(profiling.SaveFolder));
            Assert.Equal(ProfileKind.None, profiling.CurrentProfileKind);

            profiling.StartMemoryProfiling();
            Assert.Equal(ProfileKind.Memory, profiling.CurrentProfileKind);
            profiling.TakeMemorySnapshot();

            profiling.StartTimelineProfiling();
            Assert.Equal(ProfileKind.Timeline, profiling.CurrentProfileKind);
            // Stopping memory profiling leaves nothing running, even after timeline profiling was
            // started over it.
            profiling.StopMemoryProfiling();
            Assert.Equal(ProfileKind.None, profiling.CurrentProfileKind);
        }

        /// <summary>
        /// CurrentThread stays the trampoline scheduler; all the others are Scheduler.Immediate.
        /// </summary>
        private sealed class ImmediateSchedulers : ISchedulerProvider
        {
            public IScheduler CurrentThread => Scheduler.CurrentThread;
            public IScheduler Default => Scheduler.Immediate;
            public IScheduler Dispatcher => Scheduler.Immediate;
            public IScheduler Immediate => Scheduler.Immediate;
            public IScheduler NewThread => Scheduler.Immediate;
            public IScheduler TaskPool => Scheduler.Immediate;
            public IScheduler BackgroundDispatcher => Scheduler.Immediate;
        }

        /// <summary>
        /// Only Exists and CreateDirectory are backed by the Created list; any other member throws,
        /// so an unexpected call fails the test.
        /// </summary>
        private sealed class RecordingFolders : IDirectoryAdapter
        {
            public List<string> Created { get; } = new List<string>();
            public bool Exists(string path) => Created.Contains(path);
            public IDirectoryInfoAdapter CreateDirectory(string path, int timeoutMilliseconds = 0) { Created.Add(path); return null; }
            public void Delete(string path, bool recursive) => throw new NotSupportedException();
            public IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption) => throw new NotSupportedException();
            public IEnumerable<string> EnumerateFiles(string path) => throw new NotSupportedException();
            public IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption) => throw new NotSupportedException();
            public bool IsNetworkPath(string path) => throw new NotSupportedException();
            public IEnumerable<FileInfo> EnumerateFilesByExtension(string path, SearchOption searchOption, params string[] extensions) => throw new NotSupportedException();
            public void CreateHiddenDirectory(string path) => throw new NotSupportedException();
        }
    }
}
