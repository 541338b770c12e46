/*
 * Samples Windows performance counters for the current process, the system processor queue and the
 * C: and D: physical disks, and copies their readings into metrics counters created through the
 * base class. The constructor creates each metrics counter and pairs its Name with a read-only
 * PerformanceCounter in counterMappings. Counters whose category, counter or disk instance is
 * missing get no mapping. When the metrics service is enabled at construction, a timer reads every
 * mapped counter each 250 ms and stores the reading with SetValue. Dispose stops the timer and
 * empties the mappings, so later samples find nothing.
 */
using PRIDETIX.SqlRace.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace PRIDETIX.SqlRace.Common.Performance
{
    internal class WindowsPerformanceCounters : CountersBase, IDisposable
    { 
        #region Member Data
        /// <summary>
        /// Checked on every sample; while it reports metrics disabled, samples are skipped but the
        /// timer keeps running.
        /// </summary>
        private readonly IMetricsService2 metricsService;
        /// <summary>
        /// Null when metrics were disabled at construction, in which case this instance never
        /// samples.
        /// </summary>
        private readonly Timer timer;
        /// <summary>
        /// Used as the instance name for the Process and .NET CLR Memory categories, which name
        /// their instances by process name.
        /// </summary>
        private readonly string sqlRaceProcessName;
        /// <summary>
        /// Keyed by the metrics counter's Name; only counters present here are sampled.
        /// </summary>
        private Dictionary<string, PerformanceCounter> counterMappings;
        private bool disposed;
        #endregion Member Data

        #region Constructors
        public WindowsPerformanceCounters(IMetricsService2 metricsService) : base("SQL Race Global Counters")
        {
            try
            {
                // The whole constructor sits in one try, so a failure at any step skips the
                // remaining counters, the timer and IsInitialized.
                sqlRaceProcessName = Process.GetCurrentProcess().ProcessName;
                this.metricsService = metricsService;
                counterMappings = new Dictionary<string, PerformanceCounter>();

                // Process % Processor Time sums over all cores, so its expected maximum is cores
                // times 100; 8 cores give 800.
                PercentageProcessorTime = CreateMetricsCounter("%PPT%", "SQL Race Global Counters", Environment.ProcessorCount * 100, "%");
                // The memory and count counters share uint.MaxValue, 4,294,967,295, as their
                // expected maximum.
                PrivateBytes = CreateMetricsCounter("%PB%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                BytesInAllHeaps = CreateMetricsCounter("%BIAH%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                Generation1HeapSize = CreateMetricsCounter("%G1HS%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                Generation2HeapSize = CreateMetricsCounter("%G2HS%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                Generation1Collections = CreateMetricsCounter("%G1C%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                Generation2Collections = CreateMetricsCounter("%G2C%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                LargeObjectHeapSize = CreateMetricsCounter("%LOHS%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                PercentageGarbageCollectionTime = CreateMetricsCounter("%PGCT%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                WorkingSet = CreateMetricsCounter("%WS%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                AddCounter(PercentageProcessorTime.Name, "Process", "% Processor Time", sqlRaceProcessName);
                AddCounter(PrivateBytes.Name, "Process", "Private Bytes", sqlRaceProcessName);
                AddCounter(BytesInAllHeaps.Name, ".NET CLR Memory", "# Bytes in all Heaps", sqlRaceProcessName);
                AddCounter(Generation1HeapSize.Name, ".NET CLR Memory", "Gen 1 heap size", sqlRaceProcessName);
                AddCounter(Generation2HeapSize.Name, ".NET CLR Memory", "Gen 2 heap size", sqlRaceProcessName);
                AddCounter(Generation1Collections.Name, ".NET CLR Memory", "# Gen 1 Collections", sqlRaceProcessName);
                AddCounter(Generation2Collections.Name, ".NET CLR Memory", "# Gen 2 Collections", sqlRaceProcessName);
                AddCounter(LargeObjectHeapSize.Name, ".NET CLR Memory", "Large Object Heap size", sqlRaceProcessName);
                AddCounter(PercentageGarbageCollectionTime.Name, ".NET CLR Memory", "% Time in GC", sqlRaceProcessName);
                AddCounter(WorkingSet.Name, "Process", "Working Set", sqlRaceProcessName);
                ProcessorQueueLength = CreateMetricsCounter("%PQL%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                // Processor Queue Length is a system-wide counter with no instance, so it uses the
                // three-argument AddCounter.
                AddCounter(ProcessorQueueLength.Name, "System", "Processor Queue Length");
                CurrentIOReadOperationsPerSecond= CreateMetricsCounter("%CIOROPS%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                AddCounter(CurrentIOReadOperationsPerSecond.Name, "Process", "IO Read Operations/sec", sqlRaceProcessName);
                CurrentIOWriteOperationsPerSecond = CreateMetricsCounter("%CIOWOPS%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                AddCounter(CurrentIOWriteOperationsPerSecond.Name, "Process", "IO Write Operations/sec", sqlRaceProcessName);
                CurrentIODataOperationsPerSecond= CreateMetricsCounter("%CIODOPS%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                AddCounter(CurrentIODataOperationsPerSecond.Name, "Process", "IO Data Operations/sec", sqlRaceProcessName);
                CurrentIOReadBytesPerSecond = CreateMetricsCounter("%CIORBPS%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                AddCounter(CurrentIOReadBytesPerSecond.Name, "Process", "IO Read Bytes/sec", sqlRaceProcessName);
                CurrentIOWriteBytesPerSecond = CreateMetricsCounter("%CIOWBPS%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                AddCounter(CurrentIOWriteBytesPerSecond.Name, "Process", "IO Write Bytes/sec", sqlRaceProcessName);
                CurrentIODataBytesPerSecond = CreateMetricsCounter("%CIODBPS%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                AddCounter(CurrentIODataBytesPerSecond.Name, "Process", "IO Data Bytes/sec", sqlRaceProcessName);
                // PhysicalDisk instance names list the drive letters on each disk, such as 0 C:
                // D:, and the first name containing the letter is used.
                var diskInstances = new PerformanceCounterCategory("PhysicalDisk").GetInstanceNames();
                var firstC = diskInstances.FirstOrDefault(d => d.Contains("C:"));
                // Without a matching instance the C: drive counters are not created and their
                // properties stay null.
                if (firstC != null)
                {
                    CurrentDiskQueueLengthCDrive = CreateMetricsCounter("%CDQLCD%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                    DiskIdleTimeCDrive = CreateMetricsCounter("%DITCD%", "SQL Race Global Counters", 100, "%");
                    AddCounter(CurrentDiskQueueLengthCDrive.Name, "PhysicalDisk", "Current Disk Queue Length", firstC);
                    AddCounter(DiskIdleTimeCDrive.Name, "PhysicalDisk", "% Idle Time", firstC);
                }
                // When C: and D: share one physical disk, both sets of drive counters read that
                // same instance.
                var firstD = diskInstances.FirstOrDefault(d => d.Contains("D:"));
                if (firstD != null)
                {
                    CurrentDiskQueueLengthDDrive = CreateMetricsCounter("%CDQLDD%", "SQL Race Global Counters", uint.MaxValue, string.Empty);
                    DiskIdleTimeDDrive = CreateMetricsCounter("%DITDD%", "SQL Race Global Counters", 100, "%");
                    AddCounter(CurrentDiskQueueLengthDDrive.Name, "PhysicalDisk", "Current Disk Queue Length", firstD);
                    AddCounter(DiskIdleTimeDDrive.Name, "PhysicalDisk", "% Idle Time", firstD);
                }

                if (metricsService.MetricsEnabled)
                {
                    // A due time of 0 takes the first sample at once; the callback then repeats
                    // every 250 ms on a thread-pool thread.
                    timer= new Timer(SampleCounters, null, 0, 250);
                }
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                // IsInitialized stays false and only the counters created before the failure
                // exist; a null metrics service throws at the MetricsEnabled check and also ends
                // here.
                Log.Error(ex, "Cannot inizialize metrics. Usually this error is related to corrupted windows counter cache. \r\nTry to fix it using the command 'C:\\windows\\system32>lodctr /r' or 'C:\\windows\\SysWOW64>lodctr /r'. Commands must be run as Administrator.");
            }
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Set in the constructor; each holds a metrics counter that the timer updates whenever it
        /// has a mapping.
        /// </summary>
        internal IMetricsCounter2 CurrentIODataBytesPerSecond { get; set; }
        internal IMetricsCounter2 CurrentIOWriteBytesPerSecond { get; set; }
        internal IMetricsCounter2 CurrentIOReadBytesPerSecond { get; set; }
        internal IMetricsCounter2 CurrentIODataOperationsPerSecond { get; set; }
        internal IMetricsCounter2 CurrentIOWriteOperationsPerSecond { get; set; }
        internal IMetricsCounter2 CurrentIOReadOperationsPerSecond { get; set; }
        internal IMetricsCounter2 BytesInAllHeaps { get; set; }
        internal IMetricsCounter2 Generation1HeapSize { get; set; }
        internal IMetricsCounter2 Generation2HeapSize { get; set; }
        internal IMetricsCounter2 Generation1Collections { get; set; }
        internal IMetricsCounter2 Generation2Collections { get; set; }
        internal IMetricsCounter2 LargeObjectHeapSize { get; set; }
        internal IMetricsCounter2 PercentageGarbageCollectionTime { get; set; }
        internal IMetricsCounter2 PrivateBytes { get; set; }
        internal IMetricsCounter2 WorkingSet { get; set; }
        internal IMetricsCounter2 PercentUserTime { get; set; }
        internal IMetricsCounter2 PercentPrivilegedTime { get; set; }
        internal IMetricsCounter2 PercentageProcessorTime { get; set; }
        internal IMetricsCounter2 PageFaults { get; set; }
        internal IMetricsCounter2 PagesInput { get; set; }
        internal IMetricsCounter2 ProcessorQueueLength { get; set; }
        internal IMetricsCounter2 DiskIdleTimeCDrive { get; set; }
        internal IMetricsCounter2 CurrentDiskQueueLengthCDrive { get; set; }
        internal IMetricsCounter2 DiskIdleTimeDDrive { get; set; }
        internal IMetricsCounter2 CurrentDiskQueueLengthDDrive { get; set; }
        internal IMetricsCounter2 BufferCacheHitRatio { get; set; }
        internal IMetricsCounter2 ProcessesBlocked { get; set; }
        internal IMetricsCounter2 LockWaits { get; set; }
        #endregion Properties

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Members

        #region Member Functions
        private void AddCounter(string name, string category, string counterName)
        {
            try
            {
                // The true argument opens the counter read-only; a duplicate name or a failed
                // creation is logged as a warning and leaves no mapping.
                counterMappings.Add(name, new PerformanceCounter(category, counterName, true));
            }
            catch (Exception)
            {
                Log.Warn("Failed to create windows performance counter {0}, {1}", category, counterName);
            }
        }

        private void AddCounter(string name, string category, string counterName, string instanceName)
        {
            try
            {
                // A missing category or counter, or an error while checking, returns without a
                // warning; only a failed creation is logged.
                if (!PerformanceCounterCategory.Exists(category) || !PerformanceCounterCategory.CounterExists(counterName, category)) return;
            }
            catch (Exception)
            {
                return;
            }

            try
            {
                counterMappings.Add(name, new PerformanceCounter(category, counterName, instanceName, true));
            }
            catch (Exception)
            {
                Log.Warn("Failed to create windows performance counter {0}, {1}", category, counterName);
            }
        }

        private void SampleCounters(object sender)
        {
            // Timer callbacks can still arrive just after Dispose, so the disposed flag is checked
            // first.
            if (disposed || !metricsService.MetricsEnabled) return;

            foreach (var counter in Counters)
            {
                PerformanceCounter performanceCounter;
                // Counters without a mapping, such as those whose Windows counter was missing, are
                // skipped.
                if (counterMappings.TryGetValue(counter.Name, out performanceCounter))
                {
                    // A read that throws is ignored, so the remaining counters are still sampled
                    // and the exception does not escape the timer thread.
                    try
                    {
                        // Rate and percentage counters such as % Processor Time return 0 on their
                        // first NextValue, so the first sample reads 0.
                        counter.SetValue(performanceCounter.NextValue());
                    }
                    catch (Exception)
                    {}
                }
            }
        }
        #endregion Member Functions

        #region Helper Functions
        private void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                // Dispose managed resources.
                if (timer != null)
                {
                    // Stops further callbacks before the timer is disposed; a callback that is
                    // already running can still finish.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                    timer.SafeDispose();
                }

                // Replacing the mappings with an empty dictionary means any later sample finds no
                // counters to read.
                counterMappings = new Dictionary<string, PerformanceCounter>();
            }

            // Set for both values of disposing, so repeated Dispose calls return at once.
            disposed = true;
        }
        #endregion Helper Functions
    }
}
