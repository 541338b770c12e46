/*
 * Collects timing samples for named methods, each with a count of samples requested, and every
 * sample period writes per-method aggregates to a CSV file in the log folder and, for most
 * methods, to dynamic metrics. Callers read NanoSeconds before the timed work and pass that value
 * to LogDetails, which takes the end time itself and buffers the entry in a synchronized
 * collection. A timer swaps out that buffer, groups it by method name and appends one row per
 * method. Dispose stops the timer, flushes and closes the file.
 */
namespace PRIDETIX.SqlRace.Common.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Timers;
    using SELNEVO.Core.Extensions;
    using PRIDETIX.SqlRace.Common.Extensions;
    using PRIDETIX.SqlRace.Common.Performance;

    /// <summary>
    /// Provides diagnostics for process timings.
    /// </summary>
    internal class PdaTimingsDiagnostics : IPdaTimingsDiagnostics
    {
        private readonly string baseFileName;
        private readonly long sampleTime;
        /// <summary>
        /// The process name and machine name go into the log file name, so each process on each
        /// host writes its own file.
        /// </summary>
        private readonly string processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToString(CultureInfo.InvariantCulture);
        private readonly string machineName = Environment.MachineName;
        /// <summary>
        /// Serializes the aggregate-and-write step so two writes never interleave on the shared
        /// StreamWriter.
        /// </summary>
        private readonly object writeLocker = new object();
        private bool disposed;
        private System.Timers.Timer writerTimer;
        private System.IO.StreamWriter logFile;
        private string logFilename;
        private string logFilePath;
        /// <summary>
        /// Buffer of entries not yet written; the timer replaces it with a fresh one on each tick
        /// instead of clearing it.
        /// </summary>
        private SynchronizedCollection<PdaTimingsDiagnosticsData> pdaInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdaTimingsDiagnostics"/> class.
        /// </summary>
        /// <param name="baseFileName">The base file name.</param>
        /// <param name="sampleTime">The sample time.</param>
        public PdaTimingsDiagnostics(string baseFileName, long sampleTime)
        {
            this.baseFileName = baseFileName;
            this.sampleTime = sampleTime;
            // Logging starts at construction: the file is opened and the timer is running before
            // the constructor returns.
            this.EnableLogging();
        }

        /// <summary>
        /// Gets the time in nanoseconds.
        /// </summary>
        /// <value>The time in nanoseconds.</value>
        public long NanoSeconds
        {
            // This is the same clock LogDetails uses for the end time, so start times passed to
            // LogDetails must come from here for Elapsed to mean anything.
            get { return PreciseTimeFunctions.GetTimeInNanoSeconds2(); }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // The timer is stopped and detached before the file is closed, so a tick cannot
                // write to a disposed writer.
                this.writerTimer.Stop();
                this.writerTimer.Elapsed -= this.WriterTimerElapsed;
                this.writerTimer.SafeDispose();
                this.logFile.Flush();
                this.logFile.SafeDispose();
                // Entries still buffered at this point are dropped, not written.
                this.pdaInfo.Clear();
            }

            this.disposed = true;
        }

        private void EnableLogging()
        {
            this.pdaInfo = new SynchronizedCollection<PdaTimingsDiagnosticsData>();
            this.logFilePath = SqlRaceEnvironmentInfoProvider.Instance.LogFolder;
            // The log folder is created if missing, so opening the file below does not fail on a
            // new machine.
            this.CheckPathExist(this.logFilePath);
            // For example, base name "SqlRaceXTimings", machine "HOST" and process "App" give
            // "SqlRaceXTimings_HOST_App.csv".
            this.logFilename = System.IO.Path.Combine(this.logFilePath, string.Format("{0}_{1}_{2}.csv", this.baseFileName, this.machineName, this.processName));
            // Existence is checked before opening, because opening in append mode creates the file
            // and would hide whether a header is needed.
            bool fileAlreadyExist = System.IO.File.Exists(this.logFilename);
            try
            {
                this.logFile = new System.IO.StreamWriter(this.logFilename, true);
            }
            catch (System.IO.IOException)
            {
                // Another process on this host holds the shared file, so this one writes to its own.
                this.logFilename = System.IO.Path.Combine(this.logFilePath, string.Format("{0}_{1}_{2}_{3}.csv", this.baseFileName, this.machineName, this.processName, System.Diagnostics.Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture)));
                fileAlreadyExist = System.IO.File.Exists(this.logFilename);
                this.logFile = new System.IO.StreamWriter(this.logFilename, true);
            }

            // The header is written only to a new file; an existing file is appended to without
            // repeating it.
            if (!fileAlreadyExist)
            {
                this.logFile.WriteLine(@"Timestamp,MethodName,Average,Max,Min,Count,SamplesRequested");
                this.logFile.Flush();
            }
            // The interval is the sample time in milliseconds; each elapsed tick writes one batch.
            this.writerTimer = new System.Timers.Timer(this.sampleTime);
            this.writerTimer.Elapsed += this.WriterTimerElapsed;
            this.writerTimer.Start();
        }

        private void CheckPathExist(string folderPath)
        {
            if (!System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);
            }
        }

        /// <summary>
        /// Logs the time details.
        /// </summary>
        /// <param name="methodName">The name of method that was timed.</param>
        /// <param name="startTime">The time, in nanoseconds, marking the beginning of the performance test.</param>
        /// <param name="samplesRequested">The count of samples requested.</param>
        public void LogDetails(string methodName, long startTime, long samplesRequested)
        {
            try
            {
                // The end time is taken here, so Elapsed is now minus startTime; any failure while
                // recording is ignored.
                this.pdaInfo.Add(new PdaTimingsDiagnosticsData(methodName, startTime, PreciseTimeFunctions.GetTimeInNanoSeconds2(), samplesRequested));
            }
            catch
            {
                // Do nothing
            }
        }

        private void WriterTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The timer is stopped while writing so that a slow write cannot overlap the next
                // tick; finally restarts it even if writing throws.
                this.writerTimer.Stop();
                this.WriteLogData(e.SignalTime);
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "PdaTimingsDiagnostics::Warning: {0}", ex.Message);
            }
            finally
            {
                this.writerTimer.Start();
            }
        }

        private void WriteLogData(DateTime signalTime)
        {
            try
            {
                // The buffer is swapped atomically, so LogDetails keeps adding to the new
                // collection while this batch is aggregated.
                SynchronizedCollection<PdaTimingsDiagnosticsData> tempCollection = Interlocked.Exchange(ref this.pdaInfo, new SynchronizedCollection<PdaTimingsDiagnosticsData>());
                lock (this.writeLocker)
                {
                    // An empty batch writes nothing, not even a row of zeros.
                    if (!tempCollection.Any())
                    {
                        return;
                    }

                    // Entries with a null or empty method name are dropped, then the rest are
                    // grouped into one list per method.
                    Dictionary<string, List<PdaTimingsDiagnosticsData>> groupedInfo = tempCollection.Where(x => x != null && !string.IsNullOrEmpty(x.MethodName)).GroupBy(x => x.MethodName).ToDictionary(x => x.Key, x => x.ToList());
                    foreach (KeyValuePair<string, List<PdaTimingsDiagnosticsData>> info in groupedInfo)
                    {
                        string method = info.Key;
                        long average = 0;
                        long maximum = 0;
                        long minimum = 0;
                        long samples = 0;
                        long samplesRequested = 0;
                        if (groupedInfo.Values.Any())
                        {
                            samples = info.Value.Count;
                            // For example, elapsed values 100, 200 and 300 give Average 200, Max
                            // 300, Min 100 and Count 3; a non-integer mean is rounded to the
                            // nearest whole number.
                            average = Convert.ToInt64(info.Value.Average(x => x.Elapsed));
                            maximum = info.Value.Max(x => x.Elapsed);
                            minimum = info.Value.Min(x => x.Elapsed);
                            // The requested counts are summed, not averaged: 10, 20 and 30 give
                            // 60.
                            samplesRequested = info.Value.Sum(x => x.SamplesRequested);
                        }

                        // Methods whose names start with "DynamicMetric-" still get a CSV row but
                        // are not published as dynamic metrics.
                        if (!method.StartsWith("DynamicMetric-", System.StringComparison.Ordinal))
                        {
                            // For method "Read" this builds "Read-{0}", which then yields metric
                            // names such as "Read-Average" and "Read-Count".
                            string dynamicMetricFormatter = string.Format("{0}-{1}", method, "{0}");

                            DynamicMetrics.SetValue(string.Format(dynamicMetricFormatter, "Average"), average);
                            DynamicMetrics.SetValue(string.Format(dynamicMetricFormatter, "Min"), minimum);
                            DynamicMetrics.SetValue(string.Format(dynamicMetricFormatter, "Max"), maximum);
                            DynamicMetrics.SetValue(string.Format(dynamicMetricFormatter, "Count"), samples);
                            DynamicMetrics.SetValue(string.Format(dynamicMetricFormatter, "SamplesRequested"), samplesRequested);
                        }

                        // The column order matches the header: timestamp from the tick's signal
                        // time, method, average, max, min, count, samples requested.
                        this.logFile.WriteLine(@"{0},{1},{2},{3},{4},{5},{6}", signalTime.NanosecondsSinceMidnight(), method, average, maximum, minimum, samples, samplesRequested);
                    }

                    this.logFile.Flush();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so one failed write does not stop later
                // ticks.
                Log.Warn(ex, "PdaTimingsDiagnostics::WriteLogData: {0}", ex.Message);
            }
        }
    }
}
