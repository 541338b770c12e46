/*
 * Collects elapsed-time samples for named methods and every sample period appends per-method
 * average, maximum, minimum and count rows to a CSV file in the log folder. Callers take a start
 * time from NanoSeconds and pass it to LogDetails, which records the end time and buffers the
 * entry in a synchronized collection. A timer swaps out that buffer, aggregates it under a lock
 * and writes one row per method. Dispose detaches the timer, flushes and closes the file.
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

    internal class TimingsDiagnostics : ITimingsDiagnostics
    {
        private readonly string baseFileName;
        private readonly long sampleTime;
        private readonly string processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToString(CultureInfo.InvariantCulture);
        private readonly string machineName = Environment.MachineName;
        private readonly object writeLocker = new object();
        private bool disposed;
        private System.Timers.Timer writerTimer;
        private System.IO.StreamWriter logFile;
        private string logFilename;
        private string logFilePath;
        /// <summary>
        /// Buffer of pending entries; it is replaced rather than cleared on each timer tick.
        /// </summary>
        private SynchronizedCollection<TimingsDiagnosticsData> logInfo;

        public TimingsDiagnostics(string baseFileName, long sampleTime)
        {
            this.baseFileName = baseFileName;
            this.sampleTime = sampleTime;
            // The file is opened and the timer is started before the constructor returns.
            this.EnableLogging();
        }

        public long NanoSeconds
        {
            // Same clock as the end time taken in LogDetails, so start times must come from here.
            get { return PreciseTimeFunctions.GetTimeInNanoSeconds2(); }
        }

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
                this.writerTimer.Elapsed -= this.WriterTimerElapsed;
                this.writerTimer.SafeDispose();
                this.logFile.Flush();
                this.logFile.SafeDispose();
                // Entries still buffered at disposal are dropped, not written.
                this.logInfo.Clear();
            }

            this.disposed = true;
        }

        private void EnableLogging()
        {
            this.logInfo = new SynchronizedCollection<TimingsDiagnosticsData>();
            this.logFilePath = SqlRaceEnvironmentInfoProvider.Instance.LogFolder;
            this.CheckPathExist(this.logFilePath);
            // The name is "<base>_<machine>_<process>.csv", so each process on each host normally
            // has its own file.
            this.logFilename = System.IO.Path.Combine(this.logFilePath, string.Format("{0}_{1}_{2}.csv", this.baseFileName, this.machineName, this.processName));
            // Checked before opening, since append mode creates the file and would hide whether a
            // header is needed.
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

            // Only a new file gets the header line; existing files are appended to as they are.
            if (!fileAlreadyExist)
            {
                this.logFile.WriteLine(@"Timestamp,MethodName,Average,Max,Min,Count");
                this.logFile.Flush();
            }
            // Ticks every sampleTime milliseconds; each tick writes one batch.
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
        /// Adds details of a timed event.
        /// </summary>
        /// <param name="methodName">The name of the method being timed.</param>
        /// <param name="startTime">The time the timed event began.</param>
        public void LogDetails(string methodName, long startTime)
        {
            try
            {
                // Elapsed for this entry is the current time minus startTime; failures are logged
                // and the entry is lost.
                this.logInfo.Add(new TimingsDiagnosticsData(methodName, startTime, PreciseTimeFunctions.GetTimeInNanoSeconds2()));
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "TimingsDiagnostics::Warning: {0}", ex.Message);
            }
        }

        private void WriterTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Stopping during the write prevents overlapping ticks; finally restarts the timer
                // even after an exception.
                this.writerTimer.Stop();
                this.WriteLogData(e.SignalTime);
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "TimingsDiagnostics::Warning: {0}", ex.Message);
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
                // The atomic swap lets LogDetails keep adding to a fresh collection while this
                // batch is processed.
                SynchronizedCollection<TimingsDiagnosticsData> tempCollection = Interlocked.Exchange(ref this.logInfo, new SynchronizedCollection<TimingsDiagnosticsData>());
                lock (this.writeLocker)
                {
                    // An empty batch produces no rows and no flush.
                    if (!tempCollection.Any())
                    {
                        return;
                    }

                    // Entries with a null or empty method name are skipped; the rest are grouped
                    // per method.
                    Dictionary<string, List<TimingsDiagnosticsData>> groupedInfo = tempCollection.Where(x => x != null && !string.IsNullOrEmpty(x.MethodName)).GroupBy(x => x.MethodName).ToDictionary(x => x.Key, x => x.ToList());
                    foreach (KeyValuePair<string, List<TimingsDiagnosticsData>> info in groupedInfo)
                    {
                        string method = info.Key;
                        long average = 0;
                        long maximum = 0;
                        long minimum = 0;
                        long samples = 0;
                        if (groupedInfo.Values.Any())
                        {
                            samples = info.Value.Count;
                            // For example, elapsed values 1 and 2 average 1.5, which is rounded to
                            // 2 when converted to a whole number.
                            average = Convert.ToInt64(info.Value.Average(x => x.Elapsed));
                            maximum = info.Value.Max(x => x.Elapsed);
                            minimum = info.Value.Min(x => x.Elapsed);
                        }

                        // The columns follow the header order: timestamp from the tick's signal
                        // time, method, average, max, min, count.
                        this.logFile.WriteLine(@"{0},{1},{2},{3},{4},{5}", signalTime.NanosecondsSinceMidnight(), method, average, maximum, minimum, samples);
                    }

                    this.logFile.Flush();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, so the next tick still runs.
                Log.Warn(ex, "TimingsDiagnostics::WriteLogData: {0}", ex.Message);
            }
        }
    }
}
