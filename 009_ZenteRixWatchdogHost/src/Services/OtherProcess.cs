/*
 * Watches one other process, found by id. The constructor records its path, start time and a
 * sorted list of its loaded modules. StartMonitoring runs a long-running loop that waits on the
 * process handle and a shutdown event. While waiting, the loop sends timed pings over the callback
 * channel to detect a frozen UI and takes resource samples. Each change of State (Running, Frozen,
 * Faulted, Exited) goes through OtherProcessStateChanged, which notifies the owning service host.
 * StopMonitoring ends the loop and blocks until it finishes, and GenerateReport joins the stored
 * state, machine details, resource usage, modules and recent Application event log errors into
 * text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using ZenteRix.Diagnostics;
using ZenteRix.Diagnostics.Tracer;
using ZenteRix.WatchdogHost.ViewModel;

using Microsoft.Win32.SafeHandles;
using NLog;

namespace ZenteRix.WatchdogHost.Services
{
    internal sealed class OtherProcess : IOtherProcess
    {
        /// <summary>
        /// Gap between pings; pings are only scheduled when frozenUiDetectionTimeInMs is positive.
        /// </summary>
        private const int PingIntervalInMs = 5000;
        /// <summary>
        /// GenerateReport includes Application event log errors from this many minutes before the
        /// moment the report is built, not before the process ended.
        /// </summary>
        private const int EventLogHistoryInMins = 5;
        #region Private Structures

        /// <summary>
        /// Name and file version of one module, captured in the constructor so the report can still
        /// list them after the process is gone.
        /// </summary>
        private struct Module
        {
            public string Name;
            public string Version;
        };
        #endregion Private Structures

        #region Properties

        public string CrashDumpPath
        {
            get;
            set;
        }

        public string CrashReportDirectory
        {
            get;
            set;
        }

        public int CrashReportLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Set by OnProcessEnd when the wait loop ends, whether through the process handle or the
        /// shutdown event; null until then.
        /// </summary>
        public DateTime? EndTime
        {
            get;
            private set;
        }

        public string ExceptionMessage
        {
            get;
            set;
        }

        public string HostName
        {
            get;
        }

        public string LogsDirectory
        {
            get;
        }

        public string Path
        {
            get;
        }

        /// <summary>
        /// OnProcessEnd sets this to null, so code running after monitoring has ended must not
        /// assume a live Process here.
        /// </summary>
        public Process Process
        {
            get;
            private set;
        }

        public string RecorderLogsDirectory
        {
            get;
        }

        public DateTime StartTime
        {
            get;
        }

        public OtherProcessState State
        {
            get;
            private set;
        }

        public string WerDumpsDirectory
        {
            get;
            set;
        }

        #endregion Properties

        #region Constructors
        /// <summary>
        /// Process.GetProcessById throws when no process has that id, and reading MainModule or
        /// Modules can also throw; WatchdogServiceHost.Connect catches these and shuts the
        /// application down.
        /// </summary>
        public OtherProcess(IWatchdogServiceHost watchdogService, IWatchdogCallbackService watchdogCallbackService,
            int processId, string hostName, string logsDirectory, string recorderLogsDirectory, string crashReportDirectory, 
            int crashReportLimit, string werDumpsDirectory, int frozenUiDetectionTimeInMs, int resourceMonitoringSampleRateInMs, 
            int resourceMonitoringIntervalInMs)
        {
            this.watchdogService = watchdogService;
            this.watchdogCallbackService = watchdogCallbackService;
            this.HostName = hostName;
            this.LogsDirectory = logsDirectory;
            this.RecorderLogsDirectory = recorderLogsDirectory;
            this.CrashReportDirectory = crashReportDirectory;
            this.CrashReportLimit = crashReportLimit;
            this.WerDumpsDirectory = werDumpsDirectory;
            this.frozenUiDetectionTimeInMs = frozenUiDetectionTimeInMs;
            this.resourceMonitoringSampleRateInMs = resourceMonitoringSampleRateInMs;
            this.resourceMonitoringIntervalInMs = resourceMonitoringIntervalInMs;
            this.Process = Process.GetProcessById(processId);
            this.Path = this.Process.MainModule.FileName;
            this.StartTime = this.Process.StartTime;

            // A one-time snapshot ordered by module name; modules loaded after construction are
            // not recorded.
            this.modules.AddRange(
                this.Process.Modules.Cast<ProcessModule>()
                    .Select(m => new Module
                    {
                        Name = m.ModuleName,
                        Version = m.FileVersionInfo.FileVersion
                    })
                    .OrderBy(m => m.Name));
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Sends generation 2 and forced mode to the process through the callback channel; any
        /// failure, including a dropped channel, is logged and not rethrown.
        /// </summary>
        public void GcCollect()
        {
            try
            {
                watchdogCallbackService.GcCollect(2, GcCollectMode.Forced, true, true);
            }
            catch (Exception ex)
            {
                Watchdog.Logger.Log(LogLevel.Error, ex, "GcCollect failed: " + ex.Message);
            }
        }

        public string GenerateReport()
        {
            var endTimeText = this.EndTime?.ToString("R") ?? "<none>";
            var crashDumpText = !string.IsNullOrEmpty(this.CrashDumpPath) ? this.CrashDumpPath : "<none>";
            var exceptionText = !string.IsNullOrEmpty(this.ExceptionMessage) ? this.ExceptionMessage : "<none>";
            var report = new StringBuilder();
            report.AppendLine($"Process Path: {this.Path}");
            report.AppendLine($"Process Start Time: {this.StartTime:R}");
            report.AppendLine($"Process End Time: {endTimeText}");
            report.AppendLine($"Process State: {this.State}");
            report.AppendLine($"Crash Dump Path: {crashDumpText}");
            report.AppendLine($"Exception Message: {exceptionText}");
            report.AppendLine();

            var computerReport = WindowsInformationProvider.GetComputerDetails();
            report.Append(computerReport);
            report.AppendLine();

            // resourceMonitor exists only once the loop has started with both resource settings
            // positive; otherwise this is null and the section is left out.
            var resourceReport = this.resourceMonitor?.GetResourceUsageReport(true, true, true);
            if (!string.IsNullOrWhiteSpace(resourceReport))
            {
                report.Append(resourceReport);
                report.AppendLine();
            }

            ReportWriter.AppendTitle(report, $"Modules: {this.modules.Count}");
            foreach (var m in this.modules)
            {
                report.AppendLine($"{m.Name}, {m.Version}");
            }

            report.AppendLine();
            ReportWriter.AppendTitle(report, "Event Log");
            // Only Error entries newer than five minutes before now are kept, read from the local
            // Application log.
            var fetchStartDate = DateTime.Now - TimeSpan.FromMinutes(EventLogHistoryInMins);
            var eventLogEntries =
                new EventLog("Application").Entries.Cast<EventLogEntry>()
                    .Where(x => x.TimeGenerated > fetchStartDate &&
                                x.EntryType == EventLogEntryType.Error);
            foreach (var logEntry in eventLogEntries)
            {
                report.AppendLine($"{logEntry.TimeGenerated:R} {logEntry.EntryType} {logEntry.Source} {logEntry.Message}");
                report.AppendLine(logEntry.Message);
                report.AppendLine();
            }

            return report.ToString();
        }

        /// <summary>
        /// Process is copied before StopMonitoring because stopping makes the loop call
        /// OnProcessEnd, which sets the property to null. If the process already ended, the copy is
        /// null and the resulting exception is logged.
        /// </summary>
        public void KillOtherProcess()
        {
            var process = this.Process;
            StopMonitoring();
            try
            {
                process.Kill();
            }
            catch (Exception ex)
            {
                Watchdog.Logger.Log(LogLevel.Error, ex, "KillOtherProcess failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Starts a new instance from the stored executable path with no arguments; the current
        /// instance is not stopped here.
        /// </summary>
        public void RestartOtherProcess()
        {
            if (string.IsNullOrWhiteSpace(this.Path))
            {
                Watchdog.Logger.Log(LogLevel.Info, "RestartOtherProcess: No Restart, Path not set");
                return;
            }
            Watchdog.Logger.Log(LogLevel.Info, "RestartOtherProcess: Restart " + this.Path);
            if (!Watchdog.StartProcess(this.Path, null))
            {   
                Watchdog.Logger.Log(LogLevel.Error, "RestartOtherProcess: " + this.Path + " failed to Restart");
            }
        }

        /// <summary>
        /// A non-empty exception message marks the process Faulted at once; with an empty message,
        /// State is left for the wait loop to decide.
        /// </summary>
        public void Disconnect(string crashDumpPath, string exceptionMessage)
        {
            this.CrashDumpPath = crashDumpPath;
            this.ExceptionMessage = exceptionMessage;

            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                OtherProcessStateChanged(OtherProcessState.Faulted);
            }
        }

        public void StartMonitoring()
        {
            // LongRunning gives the loop its own thread, because it blocks in WaitHandle.WaitAny
            // for most of its life.
            this.watchDogTask = Task.Factory.StartNew(MonitorOtherProcess,
                CancellationToken.None, TaskCreationOptions.LongRunning,
                TaskScheduler.Default);
        }

        /// <summary>
        /// Does nothing when no loop was started. Otherwise it signals the shutdown event and
        /// blocks the caller until the loop has run OnProcessEnd and returned.
        /// </summary>
        public void StopMonitoring()
        {
            if (this.watchDogTask == null)
            {
                return;
            }

            this.shutdownWatchdogEvent.Set();
            this.watchDogTask.Wait();
            this.watchDogTask = null;
        }
        #endregion Public Methods

        #region Private Methods

        private void MonitorOtherProcess()
        {
            // Wraps the process handle without taking ownership, so the Process object still owns
            // and closes it; a process handle becomes signalled when the process exits.
            var otherProcessEvent = new ManualResetEvent(initialState: true)
            {
                SafeWaitHandle = new SafeWaitHandle(this.Process.Handle, ownsHandle: false)
            };
            // The order fixes the indexes WaitAny returns: 0 for shutdown and 1 for the process
            // handle, which the loop turns into hasFaulted.
            var waitEvents = new WaitHandle[] { this.shutdownWatchdogEvent, otherProcessEvent };

            // Deadlines are millisecond offsets on otherProcessStatusTimer; null turns that
            // schedule off.
            long? nextPingTime = null;
            if (this.frozenUiDetectionTimeInMs > 0)
            {
                nextPingTime = PingIntervalInMs;
            }

            long? nextResourceSampleTime = null;
            if (this.Process != null && this.resourceMonitoringSampleRateInMs > 0 && this.resourceMonitoringIntervalInMs > 0)
            {
                nextResourceSampleTime = this.resourceMonitoringSampleRateInMs;
                this.resourceMonitor = new ResourceMonitor(this.Process, this.resourceMonitoringIntervalInMs);
            }

            var otherProcessStatusTimer = new Stopwatch();

            void ProcessStateUpdate()
            {
                long elapsedTime = 0;
                while (true)
                {
                    // Example: nextPingTime 5000 and elapsedTime 3200 give a wait of 1800. A
                    // disabled schedule gives long.MaxValue; when both are disabled, the unchecked
                    // cast to int below yields -1, which WaitAny treats as an infinite wait.
                    long nextPingLoopTime = nextPingTime.HasValue ? Math.Max(nextPingTime.Value - elapsedTime, 0) : long.MaxValue;
                    long nextSampleLoopTime = nextResourceSampleTime.HasValue ? Math.Max(nextResourceSampleTime.Value - elapsedTime, 0) : long.MaxValue;
                    long nextWaitTime = Math.Min(nextPingLoopTime, nextSampleLoopTime);
                    // A wait of 0 means a deadline is already due, so the wait is skipped and the
                    // due work runs at once.
                    if (nextWaitTime > 0)
                    {
                        var eventIndex = WaitHandle.WaitAny(waitEvents, (int)nextWaitTime);
                        if (eventIndex != WaitHandle.WaitTimeout)
                        {
                            // Index 0 (shutdown) gives false and index 1 (process handle
                            // signalled) gives true.
                            var hasFaulted = eventIndex != 0;
                            OnProcessEnd(hasFaulted);
                            resourceMonitor?.StopMonitoring();
                            break;
                        }
                    }
        
                    elapsedTime = otherProcessStatusTimer.ElapsedMilliseconds;
                    if (nextPingTime.HasValue && nextPingTime <= elapsedTime)
                    {
                        PingAsync();
                        // The next ping is timed from the current reading, not from the missed
                        // deadline, so a late pass does not trigger a burst of catch-up pings.
                        nextPingTime = elapsedTime + PingIntervalInMs;
                    }
        
                    if (nextResourceSampleTime.HasValue)
                    {
                        if (nextResourceSampleTime <= elapsedTime)
                        {
                            resourceMonitor?.UpdateAsync();
                            nextResourceSampleTime = elapsedTime + this.resourceMonitoringSampleRateInMs;
                        }
                    }
                }
            }

            // Running is reported before the timer starts, so the first ping happens
            // PingIntervalInMs after this call.
            OtherProcessStateChanged(OtherProcessState.Running);
            otherProcessStatusTimer.Start();
            ProcessStateUpdate();
        }

        /// <summary>
        /// Faulted wins. An ending without fault keeps an earlier Faulted, for example one set by
        /// Disconnect, instead of replacing it with Exited.
        /// </summary>
        private void OnProcessEnd(bool hasFaulted)
        {
            this.EndTime = DateTime.Now;
            this.Process = null;

            if (hasFaulted)
            {
                OtherProcessStateChanged(OtherProcessState.Faulted);
            }
            else if (this.State != OtherProcessState.Faulted)
            {
                OtherProcessStateChanged(OtherProcessState.Exited);
            }
        }

        /// <summary>
        /// A repeated state is dropped, so the host is told only about real changes. This is called
        /// from the loop thread, from ping continuations and from Disconnect.
        /// </summary>
        private void OtherProcessStateChanged(OtherProcessState newState)
        {
            if (this.State == newState)
            {
                return;
            }
            this.State = newState;
            this.watchdogService.OnOtherProcessStateChanged(this);
        }

        /// <summary>
        /// Fire-and-forget from the loop. pingTimer starts when a ping cycle begins and restarts
        /// only after a ping succeeds. Example: with 600000 ms and 5000 ms pings, a process that
        /// does not answer for over ten minutes is reported Frozen at the next ping tick after
        /// that.
        /// </summary>
        private async void PingAsync()
        {
            OtherProcessState? state = null;
            
            try
            {
                lock (this.pingLock)
                {
                    // This check comes before the in-progress check, so a Ping call that never
                    // returns still leads to Frozen.
                    if (this.pingTimer.IsRunning && this.pingTimer.ElapsedMilliseconds > this.frozenUiDetectionTimeInMs)
                    {
                        state = OtherProcessState.Frozen;
                        this.pingTimer.Stop();
                        // The return still runs the outer finally, which reports the Frozen state.
                        return;
                    }
                    // Only one Ping call runs at a time; ticks during a pending call are skipped.
                    if (this.pingInProgress)
                    {
                        return;
                    }
                    this.pingInProgress = true;
                    // pingCycleStarted is cleared only by a successful ping, so failed pings keep
                    // the same timer running toward the frozen limit.
                    if (!this.pingCycleStarted)
                    {
                        this.pingCycleStarted = true;
                        this.pingTimer.Restart();
                    }
                }
                
                async Task DoPingAsync()
                {
                    try
                    {
                        // The callback Ping call is run on the thread pool, and the rest of this
                        // method continues there, not on the loop thread.
                        await Task.Run(() => watchdogCallbackService.Ping()).ConfigureAwait(false);
                        // A successful answer reports Running, which also ends an earlier Frozen
                        // state.
                        state = OtherProcessState.Running;
                        lock (this.pingLock)
                        {
                            this.pingCycleStarted = false;
                        }
                    }
                    catch (CommunicationException)
                    {
                        // Communication failures leave State unchanged; if they repeat, the cycle
                        // timer keeps growing until Frozen is reported.
                        Watchdog.Logger.Log(LogLevel.Info, "PingAsync failed: communication");
                        // Ignore
                    }
                    catch (Exception ex)
                    {
                        Watchdog.Logger.Log(LogLevel.Error, ex, "PingAsync failed: " + ex.Message);
                        // Ignore
                    }
                    finally
                    {
                        lock (this.pingLock)
                        {
                            this.pingInProgress = false;
                        }
                    }
                }
                
                await DoPingAsync();
            }
            finally
            {
                // state stays null when the tick was skipped or the ping failed, so nothing is
                // reported then.
                if (state != null)
                {
                    OtherProcessStateChanged(state.Value);
                }
            }
        }

        private readonly int frozenUiDetectionTimeInMs;
        private readonly int resourceMonitoringIntervalInMs;
        private readonly int resourceMonitoringSampleRateInMs;
        private readonly IWatchdogCallbackService watchdogCallbackService;
        private readonly IWatchdogServiceHost watchdogService;

        /// <summary>
        /// pingCycleStarted and pingInProgress are read and written only under pingLock.
        /// </summary>
        private bool pingCycleStarted;
        private bool pingInProgress;
        /// <summary>
        /// Created on the loop thread and read by GenerateReport from other threads.
        /// </summary>
        private ResourceMonitor resourceMonitor;
        private Task watchDogTask;

        private readonly List<Module> modules = new List<Module>();

        private readonly object pingLock = new object();
        private readonly Stopwatch pingTimer = new Stopwatch();
        /// <summary>
        /// Manual-reset event set only by StopMonitoring.
        /// </summary>
        private readonly ManualResetEvent shutdownWatchdogEvent = new ManualResetEvent(false);
        #endregion Private Methods
    }
}
