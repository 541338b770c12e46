/*
 * Describes a monitored external process: its Process handle, its start time and nullable end
 * time, its state, and the directories for logs, crash reports and dumps. It also declares
 * operations to start or stop monitoring, collect garbage in, kill, restart, disconnect and
 * generate a report for it.
 */
using System;
using System.Diagnostics;

using ZenteRix.Diagnostics;

namespace ZenteRix.WatchdogHost.Services
{
    internal interface IOtherProcess
    {
        string CrashDumpPath { get; set; }
        string CrashReportDirectory { get; set; }
        int CrashReportLimit { get; set; }
        DateTime? EndTime { get; }
        string HostName { get; }
        string LogsDirectory { get; }
        string Path { get; }
        Process Process { get; }
        string RecorderLogsDirectory { get; }
        DateTime StartTime { get; }
        OtherProcessState State { get; }
        string WerDumpsDirectory { get; set; }

        /// <summary>
        /// Disconnect takes both the crash dump path and an exception message.
        /// </summary>
        void Disconnect(string crashDumpPath, string exceptionMessage);
        void GcCollect();
        string GenerateReport();
        void KillOtherProcess();
        void RestartOtherProcess();
        void StartMonitoring();
        void StopMonitoring();
    }
}
