/*
 * Records how long each step of loading a session's configuration takes, writing one tab-separated
 * line per step to an NLog logger. CaptureForSession creates one capture per session, giving it a
 * new capture id and a copy of the static Enabled flag. Each step method then logs the step's
 * name, its start, the current time, the step's duration and the time elapsed since CaptureStart.
 * Changing Enabled later has no effect on captures that already exist.
 */
using System;
using System.Threading;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using NLog;
using LogManager = NLog.LogManager;

namespace PRIDETIX.SqlRace.Domain
{
    internal class SessionConfigurationProcessingMetrics
    {
        private static readonly Logger Logger = LogManager.GetLogger("ConfigurationProcessingMetrics");
        /// <summary>
        /// Counter shared by all threads and captures in the process; it is only changed through
        /// Interlocked, so concurrent sessions never receive the same number.
        /// </summary>
        private static int lastCaptureNumber;
        /// <summary>
        /// Fixed once for the process when the type is initialized, so ids read "&lt;ticks&gt;:1",
        /// "&lt;ticks&gt;:2" and so on, and ids from separate process runs differ in their prefix.
        /// </summary>
        private static readonly string CaptureIdPrefix = $"{DateTime.Now.Ticks}:";

        private static string NextCaptureId()
        {
            // Interlocked.Increment returns the incremented value, so the first capture number is
            // 1, not 0.
            var captureNumber = Interlocked.Increment(ref lastCaptureNumber);
            return CaptureIdPrefix + captureNumber;
        }

        private static readonly string Host = Environment.MachineName;
        private static readonly string Version = VersionInformation.GetProductVersion().ToLower();
        
        /// <summary>
        /// Volatile so that a change made on one thread is seen by CaptureForSession calls on other
        /// threads.
        /// </summary>
        private static volatile bool enabled;

        public static bool Enabled
        {
            set => enabled = value;
            get => enabled;
        }

        public static SessionConfigurationProcessingMetrics CaptureForSession(DateTime startTime, SessionKey sessionKey,
            SessionState sessionState, DbEngine dbEngine, string dbVersion)
        {
            // The flag is read only here; a null dbVersion becomes an empty string so its log
            // column is blank rather than printed as null.
            return new SessionConfigurationProcessingMetrics(enabled, startTime, NextCaptureId(), sessionKey, sessionState, dbEngine, dbVersion ?? "");
        }

        /// <summary>
        /// Copy of Enabled taken when the capture was created; Log checks only this field.
        /// </summary>
        private readonly bool logEnabled;
        private readonly string captureId;
        private readonly SessionKey sessionKey;
        private readonly SessionState sessionState;
        private readonly DbEngine dbEngine;
        private readonly string dbVersion;

        private SessionConfigurationProcessingMetrics(bool enabled, DateTime startTime, string captureId, SessionKey sessionKey, SessionState sessionState,
            DbEngine dbEngine, string dbVersion)
        {
            logEnabled = enabled;
            CaptureStart = startTime;
            this.captureId = captureId;
            this.sessionKey = sessionKey;
            this.sessionState = sessionState;
            this.dbEngine = dbEngine;
            this.dbVersion = dbVersion;
        }

        /// <summary>
        /// Settable, and both Close and the cumulative column measure from whatever value it holds
        /// when Log runs.
        /// </summary>
        public DateTime CaptureStart { get; set; }
        
        public void SessionManagerLoadInternal(DateTime start) => Log("SessionManagerLoadInternal", start);

        public void SessionManagerFindSession(DateTime start) => Log("SessionManagerFindSession", start);

        /// <summary>
        /// Passing CaptureStart as the start makes Close's duration equal its cumulative time,
        /// which is the total span of the capture.
        /// </summary>
        public void Close() => Log("Close", CaptureStart);

        public void AddFunctionsFromFunctionsStore(DateTime start) =>
            Log("AddFunctionsFromFunctionsStore", start);

        public void LoadConfigurationSets(DateTime start) => Log("LoadLoggingSets", start);

        public void LoadLoggingConfigurationSets(DateTime start) =>
            Log("LoadLoggingConfigurationSets", start);

        /// <summary>
        /// The identifier fills the configuration-set column, and the flag puts "ffc" in the last
        /// column.
        /// </summary>
        public void LoadRowConfigurationSet(DateTime start, string identifier, bool isFastConfiguration = false) =>
            Log("LoadRowConfigurationSet", start, identifier, isFastConfiguration);

        public void LoadLoggingConfigurationSet(DateTime start, string identifier, bool isFastConfiguration = false) =>
            Log("LoadLoggingConfigurationSet", start, identifier, isFastConfiguration);

        public void LoadConfigurationSet(DateTime start, string identifier, bool isFastConfiguration = false) =>
            Log("LoadConfigurationSet", start, identifier, isFastConfiguration);

        public void FindConfigByIdentifier(DateTime start, string identifier, bool isFastConfiguration = false) =>
            Log("FindConfigByIdentifier", start, identifier, isFastConfiguration);

        public void MergeConfigurationSet(DateTime start, string identifier, bool isFastConfiguration = false) =>
            Log("MergeConfigurationSet", start, identifier, isFastConfiguration);

        public void MergeConfigurationSets(DateTime start) => Log("MergeConfigurationSets", start);

        public void LoadRemainingParameters(DateTime start) => Log("LoadRemainingParameters", start);

        /// <summary>
        /// Does nothing when the capture is disabled, not even reading the clock. For example, with
        /// CaptureStart 09:59:59.50, start 10:00:00.00 and end 10:00:00.25, durationMs is 250.0 and
        /// cumulativeMs is 750.0.
        /// </summary>
        private void Log(string metric, DateTime start, string configSetIdentifier = null, bool isFastConfiguration = false)
        {
            if (logEnabled)
            {
                var end = DateTime.Now;
                var durationMs = (end - start).TotalMilliseconds;
                var cumulativeMs = (end - CaptureStart).TotalMilliseconds;
                // An empty marker rather than a missing one keeps every line at 15 tab-separated
                // fields, so the columns line up.
                var ffcField = isFastConfiguration ? "ffc" : "";
                Logger.Info(
                    $"{Version}\t{Host}\t{dbEngine}\t{dbVersion}\t{captureId}\t{CaptureStart:yyyy-MM-dd HH:mm:ss.ff}\t{sessionKey}\t{sessionState}\t{metric}\t{start:yyyy-MM-dd HH:mm:ss.ff}\t{end:yyyy-MM-dd HH:mm:ss.ff}\t{durationMs:F1}\t{cumulativeMs:F1}\t{configSetIdentifier ?? ""}\t{ffcField}");
            }
        }
    }
}
