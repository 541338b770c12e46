/*
 * Samples the resource use of one process and builds a text report from it. Each Update refreshes
 * the process and reads six Windows performance counters and process properties into CurrentUsage.
 * It pushes every metric into lifetime statistics and into per-interval statistics. Once an
 * interval has passed, the interval means and maxima are appended as rows to two lists and the
 * interval statistics start over. GetResourceUsageReport renders the current values with their
 * lifetime mean and peak, then the mean and peak rows as comma-separated tables.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using System.Threading.Tasks;
    using Internal;
    using MathNet.Numerics.Statistics;

    /// <summary>
    /// Construct it, call Update or UpdateAsync on whatever schedule the caller chooses, read the
    /// report, and call StopMonitoring to dispose the counters. A counter that could not be created
    /// is simply absent, and its metric falls back to a default.
    /// </summary>
    public sealed class ResourceMonitor
    {
        /// <summary>
        /// The monitored process; its properties are read again after each Refresh in Update.
        /// </summary>
        private readonly Process process;
        /// <summary>
        /// Lifetime statistics for the metrics that have no performance counter behind them;
        /// counter-backed metrics keep theirs in PerformanceCounterDetails.TotalStatistics.
        /// </summary>
        private readonly RunningStatistics gdiObjectsTotalStatistics = new RunningStatistics();
        private readonly RunningStatistics handlesCountTotalStatistics = new RunningStatistics();
        /// <summary>
        /// One row per elapsed interval holding that interval's means. peakUsage holds the maxima
        /// with the same timestamps, and the two lists always grow together.
        /// </summary>
        private readonly List<ResourceUsage> meanUsage = new List<ResourceUsage>();
        /// <summary>
        /// Guards every statistics field, both row lists, the counter dictionary and CurrentUsage;
        /// Update, the report and StopMonitoring all take it.
        /// </summary>
        private readonly object padLock = new object();
        private readonly List<ResourceUsage> peakUsage = new List<ResourceUsage>();
        /// <summary>
        /// Holds only the counters whose creation succeeded, so a lookup can return null.
        /// </summary>
        private readonly Dictionary<PerformanceCounterType, PerformanceCounterDetails> performanceCounters = new Dictionary<PerformanceCounterType, PerformanceCounterDetails>();
        private readonly RunningStatistics userObjectsCountTotalStatistics = new RunningStatistics();
        private readonly TimeSpan resourceUsageInterval;
        /// <summary>
        /// Per-interval statistics, replaced with fresh instances by ResetCurrentStatistics at each
        /// interval boundary. Working set has no lifetime counterpart because the report uses the
        /// process's own peak value instead.
        /// </summary>
        private RunningStatistics gdiObjectsCurrentStatistics;
        private RunningStatistics handlesCountCurrentStatistics;
        /// <summary>
        /// Starts at DateTime's default value, so the first Update always closes an interval and
        /// emits a row from its single sample.
        /// </summary>
        private DateTime nextUsageTime;
        private RunningStatistics userObjectsCountCurrentStatistics;
        private RunningStatistics workingSetCurrentStatistics;

        /// <summary>
        /// The counters must be created before ResetCurrentStatistics runs, because it gives each
        /// created counter its CurrentStatistics. In the reverse order those would stay null, and
        /// every Push in Update would throw into its catch. The interval argument sets the spacing
        /// of the mean and peak rows.
        /// </summary>
        public ResourceMonitor(Process process, int resourceMonitoringIntervalInMs)
        {
            this.process = process;
            this.resourceUsageInterval = TimeSpan.FromMilliseconds(resourceMonitoringIntervalInMs);

            this.CreatePerformanceCounters();
            this.ResetCurrentStatistics();
        }

        /// <summary>
        /// Null until the first Update gets through its sampling step, then replaced by a new
        /// object on every sample.
        /// </summary>
        public ResourceUsage CurrentUsage { get; private set; }

        /// <summary>
        /// Returns an empty string before any sample. Each flag adds one section. A blank line
        /// separates sections only when earlier text exists, so a report containing only the peak
        /// table starts with its title.
        /// </summary>
        public string GetResourceUsageReport(bool includeTotalUsage = true, bool includeMeanUsage = true, bool includePeakUsage = true)
        {
            lock (this.padLock)
            {
                if (this.CurrentUsage == null)
                {
                    return string.Empty;
                }

                var reportText =new StringBuilder();

                if (includeTotalUsage)
                {
                    ReportWriter.AppendTitle(reportText, "Resources");

                    // Each counter-backed metric always prints its current value. Its lifetime
                    // mean and peak print only when the counter exists and has a sample, so after
                    // StopMonitoring those lines disappear while the current values remain.
                    reportText.AppendLine($"CPU Usage (%): {Math.Round(this.CurrentUsage.CpuUsage, 2)}");
                    var cpuUsageDetails = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessCpuUsage);
                    if (cpuUsageDetails != null && cpuUsageDetails.TotalStatistics.Count > 0)
                    {
                        reportText.AppendLine($"CPU Usage Mean (%): {Math.Round(cpuUsageDetails.TotalStatistics.Mean, 2)}");
                        reportText.AppendLine($"CPU Usage Peak (%): {Math.Round(cpuUsageDetails.TotalStatistics.Maximum, 2)}");
                    }

                    reportText.AppendLine($"Handles Count: {this.CurrentUsage.HandlesCount}");
                    if (this.handlesCountTotalStatistics.Count > 0)
                    {
                        // Casting to int truncates, e.g. a mean of 101.7 handles prints as 101.
                        reportText.AppendLine($"Handles Count Mean: {(int)this.handlesCountTotalStatistics.Mean}");
                        reportText.AppendLine($"Handles Count Peak: {(int)this.handlesCountTotalStatistics.Maximum}");
                    }

                    reportText.AppendLine($"User Objects Count: {this.CurrentUsage.UserObjectsCount}");
                    if (this.userObjectsCountTotalStatistics.Count > 0)
                    {
                        reportText.AppendLine($"User Objects Count Mean: {(int)this.userObjectsCountTotalStatistics.Mean}");
                        reportText.AppendLine($"User Objects Count Peak: {(int)this.userObjectsCountTotalStatistics.Maximum}");
                    }

                    reportText.AppendLine($"GDI Objects Count: {this.CurrentUsage.GdiObjectsCount}");
                    if (this.gdiObjectsTotalStatistics.Count > 0)
                    {
                        reportText.AppendLine($"GDI Objects Count Mean: {(int)this.gdiObjectsTotalStatistics.Mean}");
                        reportText.AppendLine($"GDI Objects Count Peak: {(int)this.gdiObjectsTotalStatistics.Maximum}");
                    }

                    reportText.AppendLine($"Thread Count: {this.CurrentUsage.ThreadCount}");
                    var threadCountDetails = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessThreadCount);
                    if (threadCountDetails != null && threadCountDetails.TotalStatistics.Count > 0)
                    {
                        reportText.AppendLine($"Thread Count Mean: {(int)threadCountDetails.TotalStatistics.Mean}");
                        reportText.AppendLine($"Thread Count Peak: {(int)threadCountDetails.TotalStatistics.Maximum}");
                    }

                    // Working set shows the process's own peak value rather than statistics
                    // gathered here.
                    reportText.AppendLine($"Working Set: {ReportWriter.GetSizeReadable(this.CurrentUsage.WorkingSet)}");
                    reportText.AppendLine($"Peak Working Set: {ReportWriter.GetSizeReadable(this.CurrentUsage.PeakWorkingSet)}");

                    // The byte figures are doubles and are cast to long for formatting, which
                    // drops any fraction.
                    reportText.AppendLine($"Private Bytes: {ReportWriter.GetSizeReadable((long)this.CurrentUsage.PrivateBytes)}");
                    var privateBytesDetails = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessPrivateBytes);
                    if (privateBytesDetails != null && privateBytesDetails.TotalStatistics.Count > 0)
                    {
                        reportText.AppendLine($"Private Bytes Mean: {ReportWriter.GetSizeReadable((long)privateBytesDetails.TotalStatistics.Mean)}");
                        reportText.AppendLine($"Private Bytes Peak: {ReportWriter.GetSizeReadable((long)privateBytesDetails.TotalStatistics.Maximum)}");
                    }

                    reportText.AppendLine($"Virtual Bytes: {ReportWriter.GetSizeReadable((long)this.CurrentUsage.VirtualBytes)}");
                    var virtualBytesDetails = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessVirtualBytes);
                    if (virtualBytesDetails != null && virtualBytesDetails.TotalStatistics.Count > 0)
                    {
                        reportText.AppendLine($"Virtual Bytes Mean: {ReportWriter.GetSizeReadable((long)virtualBytesDetails.TotalStatistics.Mean)}");
                        reportText.AppendLine($"Virtual Bytes Peak: {ReportWriter.GetSizeReadable((long)virtualBytesDetails.TotalStatistics.Maximum)}");
                    }

                    reportText.AppendLine($"GC all Bytes: {ReportWriter.GetSizeReadable((long)this.CurrentUsage.BytesInAllHeaps)}");
                    var bytesInAllHeapsDetails = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessBytesInAllHeaps);
                    if (bytesInAllHeapsDetails != null && bytesInAllHeapsDetails.TotalStatistics.Count > 0)
                    {
                        reportText.AppendLine($"GC all Bytes Mean: {ReportWriter.GetSizeReadable((long)bytesInAllHeapsDetails.TotalStatistics.Mean)}");
                        reportText.AppendLine($"GC all Bytes Peak: {ReportWriter.GetSizeReadable((long)bytesInAllHeapsDetails.TotalStatistics.Maximum)}");
                    }

                    reportText.AppendLine($"Processor CPU Usage (%): {Math.Round(this.CurrentUsage.ProcessorCpuUsage, 2)}");
                    var processorCpuUsageDetails = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessorCpuUsage);
                    if (processorCpuUsageDetails != null && processorCpuUsageDetails.TotalStatistics.Count > 0)
                    {
                        reportText.AppendLine($"Processor CPU Usage Mean (%): {Math.Round(processorCpuUsageDetails.TotalStatistics.Mean, 2)}");
                        reportText.AppendLine($"Processor CPU Usage Peak (%): {Math.Round(processorCpuUsageDetails.TotalStatistics.Maximum, 2)}");
                    }
                }

                if (includeMeanUsage)
                {
                    if (reportText.Length > 0)
                    {
                        reportText.AppendLine();
                    }

                    ReportWriter.AppendTitle(reportText, "Mean Usage");
                    this.AppendUsages(reportText, this.meanUsage);
                }

                if (includePeakUsage)
                {
                    if (reportText.Length > 0)
                    {
                        reportText.AppendLine();
                    }

                    ReportWriter.AppendTitle(reportText, "Peak Usage");
                    this.AppendUsages(reportText, this.peakUsage);
                }

                return reportText.ToString();
            }
        }

        /// <summary>
        /// Disposes and forgets all counters. Later Updates still run, but counter-backed metrics
        /// then read 0, except heap bytes, which fall back to GC.GetTotalMemory for the process
        /// running this code.
        /// </summary>
        public void StopMonitoring()
        {
            lock (this.padLock)
            {
                foreach (var performanceCounter in this.performanceCounters.Values)
                {
                    performanceCounter.Counter.Dispose();
                }

                this.performanceCounters.Clear();
            }
        }

        /// <summary>
        /// Any exception is swallowed, so a failed sample is skipped without notice.
        /// </summary>
        public void Update()
        {
            try
            {
                var now = DateTime.UtcNow;
                try
                {
                    // A refresh failure is ignored, and sampling goes on.
                    this.process.Refresh();
                }
                catch
                {
                    // do nothing
                }

                lock (this.padLock)
                {
                    // Each lookup is null when its counter could not be created or after
                    // StopMonitoring.
                    var cpuUsage = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessCpuUsage);
                    var threadCount = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessThreadCount);
                    var privateBytes = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessPrivateBytes);
                    var virtualBytes = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessVirtualBytes);
                    var bytesInAllHeaps = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessBytesInAllHeaps);
                    var processorCpuUsage = this.GetPerformanceCounterDetails(PerformanceCounterType.ProcessorCpuUsage);

                    // Every read goes through GetValue, so one failing source yields its default
                    // instead of losing the whole sample. The process "% Processor Time" counter
                    // sums all cores, so dividing by the processor count scales it to the whole
                    // machine, e.g. 200 on four cores becomes 50. Heap bytes fall back to
                    // GC.GetTotalMemory when the counter is missing or its read throws.
                    this.CurrentUsage = new ResourceUsage
                                        {
                                            Timestamp = now,
                                            BytesInAllHeaps = GetValue<float>(() => bytesInAllHeaps?.Counter.NextValue() ?? GC.GetTotalMemory(false), GC.GetTotalMemory(false)),
                                            CpuUsage = GetValue(() => cpuUsage?.Counter.NextValue() ?? 0) / Environment.ProcessorCount,
                                            GdiObjectsCount = GetValue(() => NativeMethods.GetGuiResourcesGDICount(this.process)),
                                            HandlesCount = GetValue(() => this.process.HandleCount),
                                            PrivateBytes = GetValue(() => privateBytes?.Counter.NextValue() ?? 0),
                                            ThreadCount = (int)GetValue(() => threadCount?.Counter.NextValue() ?? 0),
                                            UserObjectsCount = GetValue(() => NativeMethods.GetGuiResourcesUserCount(this.process)),
                                            VirtualBytes = GetValue(() => virtualBytes?.Counter.NextValue() ?? 0),
                                            WorkingSet = GetValue(() => this.process.WorkingSet64),
                                            PeakWorkingSet = GetValue(() => this.process.PeakWorkingSet64),
                                            ProcessorCpuUsage = GetValue(() => processorCpuUsage?.Counter.NextValue() ?? 0),
                                        };

                    // Counter-backed metrics are pushed only when their counter exists; the others
                    // are always pushed. Every push happens before the interval check, so each
                    // emitted row covers at least one sample.
                    bytesInAllHeaps?.TotalStatistics.Push(this.CurrentUsage.BytesInAllHeaps);
                    bytesInAllHeaps?.CurrentStatistics.Push(this.CurrentUsage.BytesInAllHeaps);

                    cpuUsage?.TotalStatistics.Push(this.CurrentUsage.CpuUsage);
                    cpuUsage?.CurrentStatistics.Push(this.CurrentUsage.CpuUsage);

                    this.gdiObjectsTotalStatistics.Push(this.CurrentUsage.GdiObjectsCount);
                    this.gdiObjectsCurrentStatistics.Push(this.CurrentUsage.GdiObjectsCount);

                    this.handlesCountTotalStatistics.Push(this.CurrentUsage.HandlesCount);
                    this.handlesCountCurrentStatistics.Push(this.CurrentUsage.HandlesCount);

                    privateBytes?.TotalStatistics.Push(this.CurrentUsage.PrivateBytes);
                    privateBytes?.CurrentStatistics.Push(this.CurrentUsage.PrivateBytes);

                    threadCount?.TotalStatistics.Push(this.CurrentUsage.ThreadCount);
                    threadCount?.CurrentStatistics.Push(this.CurrentUsage.ThreadCount);

                    this.userObjectsCountTotalStatistics.Push(this.CurrentUsage.UserObjectsCount);
                    this.userObjectsCountCurrentStatistics.Push(this.CurrentUsage.UserObjectsCount);

                    virtualBytes?.TotalStatistics.Push(this.CurrentUsage.VirtualBytes);
                    virtualBytes?.CurrentStatistics.Push(this.CurrentUsage.VirtualBytes);

                    this.workingSetCurrentStatistics.Push(this.CurrentUsage.WorkingSet);

                    processorCpuUsage?.TotalStatistics.Push(this.CurrentUsage.ProcessorCpuUsage);
                    processorCpuUsage?.CurrentStatistics.Push(this.CurrentUsage.ProcessorCpuUsage);

                    // Example with a 1000 ms interval and Update every 250 ms: the first call at t
                    // emits a one-sample row and sets the next boundary to t+1000. The samples at
                    // t+250, t+500, t+750 and t+1000 then form the next row.
                    if (now >= this.nextUsageTime)
                    {
                        // Metrics whose counter is missing get 0, and integer counts are truncated
                        // means.
                        this.meanUsage.Add(new ResourceUsage
                                           {
                                               Timestamp = now,
                                               BytesInAllHeaps = bytesInAllHeaps?.CurrentStatistics.Mean ?? 0,
                                               CpuUsage = cpuUsage?.CurrentStatistics.Mean ?? 0,
                                               GdiObjectsCount = (int)this.gdiObjectsCurrentStatistics.Mean,
                                               HandlesCount = (int)this.handlesCountCurrentStatistics.Mean,
                                               PrivateBytes = privateBytes?.CurrentStatistics.Mean ?? 0,
                                               ThreadCount = (int)(threadCount?.CurrentStatistics.Mean ?? 0),
                                               UserObjectsCount = (int)this.userObjectsCountCurrentStatistics.Mean,
                                               VirtualBytes = virtualBytes?.CurrentStatistics.Mean ?? 0,
                                               WorkingSet = (long)this.workingSetCurrentStatistics.Mean,
                                               ProcessorCpuUsage = processorCpuUsage?.CurrentStatistics.Mean ?? 0,
                                           });

                        // Same shape as the mean row, but built from the interval maxima.
                        this.peakUsage.Add(new ResourceUsage
                                           {
                                               Timestamp = now,
                                               BytesInAllHeaps = bytesInAllHeaps?.CurrentStatistics.Maximum ?? 0,
                                               CpuUsage = cpuUsage?.CurrentStatistics.Maximum ?? 0,
                                               GdiObjectsCount = (int)this.gdiObjectsCurrentStatistics.Maximum,
                                               HandlesCount = (int)this.handlesCountCurrentStatistics.Maximum,
                                               PrivateBytes = privateBytes?.CurrentStatistics.Maximum ?? 0,
                                               ThreadCount = (int)(threadCount?.CurrentStatistics.Maximum ?? 0),
                                               UserObjectsCount = (int)this.userObjectsCountCurrentStatistics.Maximum,
                                               VirtualBytes = virtualBytes?.CurrentStatistics.Maximum ?? 0,
                                               WorkingSet = (long)this.workingSetCurrentStatistics.Maximum,
                                               ProcessorCpuUsage = processorCpuUsage?.CurrentStatistics.Maximum ?? 0,
                                           });

                        // Must come after the two Adds, which read the interval statistics that
                        // this replaces.
                        this.ResetCurrentStatistics();

                        // The next boundary counts from this sample's time, not from the previous
                        // boundary, so late calls push later intervals back instead of catching
                        // up.
                        this.nextUsageTime = now + this.resourceUsageInterval;
                    }
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Runs Update on the thread pool and returns at once, with nothing to await; Update
        /// swallows its own exceptions. Overlapping calls wait on padLock for the sampling step.
        /// </summary>
        public async void UpdateAsync()
        {
            await Task.Run(() => this.Update());
        }

        /// <summary>
        /// Writes an 11-column header, then one row per usage in the same column order. Byte
        /// metrics are divided by 1048576 and rounded to three decimals, e.g. 52428800 bytes
        /// becomes 50. Timestamps are the UTC times taken in Update.
        /// </summary>
        private void AppendUsages(StringBuilder report, IEnumerable<ResourceUsage> usages)
        {
            var header = new object[] { "Time (ts)", "CPU Usage (%)", "Threads (n)", "Handles (n)", "User Objects (n)", "GDI Objects (n)", "Working Set (MB)", "Private Bytes (MB)", "Virtual Bytes (MB)", "GC all Bytes (MB)", "Processor CPU Usage (%)" };
            ReportWriter.AppendValues(report, header);

            foreach (var item in usages)
            {
                var line = new object[] { item.Timestamp.ToString("yyyy-MM-dd HH:mm:ss"), Math.Round(item.CpuUsage, 2), item.ThreadCount, item.HandlesCount, item.UserObjectsCount, item.GdiObjectsCount, Math.Round(item.WorkingSet / 1048576.0, 3), Math.Round(item.PrivateBytes / 1048576.0, 3), Math.Round(item.VirtualBytes / 1048576.0, 3), Math.Round(item.BytesInAllHeaps / 1048576.0, 3), Math.Round(item.ProcessorCpuUsage, 2) };
                ReportWriter.AppendValues(report, line);
            }
        }

        /// <summary>
        /// The final true opens each counter read-only. A counter whose category, counter or
        /// instance cannot be opened is skipped. Process counters use the process name as their
        /// instance, and the processor counter uses "_Total".
        /// </summary>
        private void CreatePerformanceCounters()
        {
            var counters = new[]
                           {
                               new PerformanceCounterDetails { Type = PerformanceCounterType.ProcessorCpuUsage, CategoryName = "Processor", CounterName = "% Processor Time", InstanceName = "_Total" },
                               new PerformanceCounterDetails { Type = PerformanceCounterType.ProcessCpuUsage, CategoryName = "Process", CounterName = "% Processor Time", InstanceName = this.process.ProcessName },
                               new PerformanceCounterDetails { Type = PerformanceCounterType.ProcessVirtualBytes, CategoryName = "Process", CounterName = "Virtual Bytes", InstanceName = this.process.ProcessName },
                               new PerformanceCounterDetails { Type = PerformanceCounterType.ProcessPrivateBytes, CategoryName = "Process", CounterName = "Private Bytes", InstanceName = this.process.ProcessName },
                               new PerformanceCounterDetails { Type = PerformanceCounterType.ProcessBytesInAllHeaps, CategoryName = ".NET CLR Memory", CounterName = "# Bytes in all Heaps", InstanceName = this.process.ProcessName },
                               new PerformanceCounterDetails { Type = PerformanceCounterType.ProcessThreadCount, CategoryName = "Process", CounterName = "Thread Count", InstanceName = this.process.ProcessName },
                           };

            foreach (var performanceCounterDetails in counters)
            {
                try
                {
                    performanceCounterDetails.Counter = new PerformanceCounter(performanceCounterDetails.CategoryName, performanceCounterDetails.CounterName, performanceCounterDetails.InstanceName, true);

                    this.performanceCounters.Add(performanceCounterDetails.Type, performanceCounterDetails);
                }
                catch
                {
                    // do nothing
                }
            }
        }

        /// <summary>
        /// Returns null when the type is absent.
        /// </summary>
        private PerformanceCounterDetails GetPerformanceCounterDetails(PerformanceCounterType type)
        {
            this.performanceCounters.TryGetValue(type, out var performanceCounterDetails);

            return performanceCounterDetails;
        }

        /// <summary>
        /// Returns defaultValue when the getter throws. BytesInAllHeaps passes a GC reading here,
        /// and the other reads rely on default(T).
        /// </summary>
        private static T GetValue<T>(Func<T> getter, T defaultValue = default(T))
        {
            try
            {
                return getter.Invoke();
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Replaces the per-interval statistics rather than clearing them, and covers only the
        /// counters present at the time of the call.
        /// </summary>
        private void ResetCurrentStatistics()
        {
            this.gdiObjectsCurrentStatistics = new RunningStatistics();
            this.handlesCountCurrentStatistics = new RunningStatistics();
            this.userObjectsCountCurrentStatistics = new RunningStatistics();
            this.workingSetCurrentStatistics = new RunningStatistics();

            foreach (var performanceCounter in this.performanceCounters.Values)
            {
                performanceCounter.CurrentStatistics = new RunningStatistics();
            }
        }

        /// <summary>
        /// Pairs one counter with its lookup names and two statistics: TotalStatistics spans the
        /// monitor's lifetime, and CurrentStatistics covers only the running interval.
        /// </summary>
        private sealed class PerformanceCounterDetails
        {
            public string CategoryName;
            public PerformanceCounter Counter;
            public string CounterName;
            public RunningStatistics CurrentStatistics;
            public string InstanceName;
            public PerformanceCounterType Type;

            public readonly RunningStatistics TotalStatistics = new RunningStatistics();
        }

        /// <summary>
        /// Keys of the counter dictionary, one for each counter described in
        /// CreatePerformanceCounters.
        /// </summary>
        private enum PerformanceCounterType
        {
            ProcessCpuUsage,
            ProcessVirtualBytes,
            ProcessPrivateBytes,
            ProcessBytesInAllHeaps,
            ProcessThreadCount,
            ProcessorCpuUsage,
        }
    }
}
