using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain;

namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// The recording engine of the process: Initialise starts SQL Race, sets the listener that
    /// serves the recorded sessions and opens the recorder and configuration logs; recorders are
    /// made here and disposed by Shutdown.
    /// </summary>
    public static class Recorders
    {
        private const string DefaultRecorderLogFileName = "RecorderLog.txt";
        private const string DefaultConfigLogFileName = "RecorderConfigLog.txt";
        private static readonly object SyncRoot = new object();
        private static readonly List<IDisposable> CreatedRecorders = new List<IDisposable>();
        private static StreamWriter recorderLog;
        private static StreamWriter configLog;

        public static bool IsInitialised { get; private set; }

        /// <summary>
        /// The folder the logs go to when Initialise is given none.
        /// </summary>
        public static string DefaultLogFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DorroTor Electronic Systems", "ATLAS 9", "Log");

        public static bool Initialise(string serverId, int port)
        {
            return Initialise(serverId, port, string.Empty, DefaultRecorderLogFileName, DefaultConfigLogFileName);
        }

        /// <summary>
        /// serverId is the address that the session server listens on, port its port; an empty
        /// logFolder means the default log folder. False, with the reason in the recorder log,
        /// when the listener address is not valid or SQL Race does not start; a second call after
        /// a successful one does nothing.
        /// </summary>
        public static bool Initialise(string serverId, int port, string logFolder, string recorderLogFileName, string configLogFileName)
        {
            lock (SyncRoot)
            {
                if (IsInitialised)
                {
                    return true;
                }

                string folder = string.IsNullOrEmpty(logFolder) ? DefaultLogFolder : logFolder;
                Directory.CreateDirectory(folder);
                recorderLog = OpenLog(Path.Combine(folder, recorderLogFileName));
                configLog = OpenLog(Path.Combine(folder, configLogFileName));

                if (!IPAddress.TryParse(serverId, out IPAddress address) || port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
                {
                    Log($"Initialise failed: '{serverId}' port {port} is not a server listener address.");
                    CloseLogs();
                    return false;
                }

                try
                {
                    PRIDETIX.SqlRace.Domain.Core.Initialize(new ConfigurationContainer());
                    PRIDETIX.SqlRace.Domain.Core.ConfigureServer(true, new IPEndPoint(address, port));
                    var serverListener = PRIDETIX.SqlRace.Domain.SessionManager.CreateSessionManager().ServerListener;
                    serverListener.Initialize();
                    serverListener.Start();
                }
                catch (Exception ex)
                {
                    Log("Initialise failed: SQL Race did not start: " + ex.Message);
                    CloseLogs();
                    return false;
                }

                Log($"Initialised, server listener {address}:{port}.");
                IsInitialised = true;
                return true;
            }
        }

        /// <summary>
        /// Where the Ethernet recorders keep the cars they know.
        /// </summary>
        public static string CarDefinitionsFile =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DorroTor Electronic Systems", "ATLAS 9", "CarDefinitions.txt");

        /// <summary>
        /// Whether the recorders log how long each recording took.
        /// </summary>
        public static bool PerformanceStatsEnabled { get; private set; }

        public static void SetPerformanceStatsEnabled(bool enabled)
        {
            PerformanceStatsEnabled = enabled;
        }

        public static OOPDataFeedRecorder CreateOOPDataFeedRecorder() => Created(new OOPDataFeedRecorder());

        public static DataServerTelemetryRecorder CreateDataServerTelemetryRecorder() => Created(new DataServerTelemetryRecorder());

        public static EthernetTelemetryRecorder CreateEthernetTelemetryRecorder() => Created(new EthernetTelemetryRecorder());

        public static EthernetOffloadRecorder CreateEthernetOffloadRecorder() => Created(new EthernetOffloadRecorder());

        public static EthernetMultiSessionOffloadRecorder CreateEthernetMultiSessionOffloadRecorder() => Created(new EthernetMultiSessionOffloadRecorder());

        public static FileTelemetryRecorder CreateFileTelemetryRecorder() => Created(new FileTelemetryRecorder());

        /// <summary>
        /// Disposes every recorder made since Initialise and closes the logs.
        /// </summary>
        public static void Shutdown()
        {
            lock (SyncRoot)
            {
                foreach (IDisposable recorder in CreatedRecorders)
                {
                    recorder.Dispose();
                }

                CreatedRecorders.Clear();
                PRIDETIX.SqlRace.Domain.SessionManager.CreateSessionManager().ServerListener.Stop();
                Log("Shut down.");
                CloseLogs();
                IsInitialised = false;
            }
        }

        private static T Created<T>(T recorder)
            where T : IDisposable
        {
            lock (SyncRoot)
            {
                CreatedRecorders.Add(recorder);
            }

            return recorder;
        }

        internal static void Log(string message)
        {
            Write(recorderLog, message);
        }

        internal static void ConfigLog(string message)
        {
            Write(configLog, message);
        }

        private static void Write(StreamWriter log, string message)
        {
            if (log == null)
            {
                return;
            }

            lock (log)
            {
                log.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}");
            }
        }

        private static StreamWriter OpenLog(string path)
        {
            var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            return new StreamWriter(stream) { AutoFlush = true };
        }

        private static void CloseLogs()
        {
            recorderLog?.Dispose();
            configLog?.Dispose();
            recorderLog = null;
            configLog = null;
        }
    }
}
