using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;

namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// The part that every recorder shares: a recording is a SQL Race session on the recorder's
    /// connection, made when recording starts with the recorder's session details, and closed
    /// (or deleted, when the connection was set so) when it stops. What a telemetry unit would
    /// send into the session comes from the unit, which answers nothing here: no unit is
    /// reachable from this engine.
    /// </summary>
    public abstract class RecorderModule : IRecorderModule, IDisposable
    {
        /// <summary>
        /// Guards the session details, the missing-config answers, the recording and the status
        /// changes made by start, stop and destroy.
        /// </summary>
        private readonly object syncRoot = new object();
        private readonly List<SessionDetail> sessionDetails = new List<SessionDetail>();
        private readonly Dictionary<uint, MissingConfigResponse> missingConfigResponses = new Dictionary<uint, MissingConfigResponse>();
        private string sessionIdentifier;
        private string connectionString;
        private bool deleteSessionOnClose;
        private bool autoRecordEnabled;
        private bool stopInProgress;
        private IClientSession recording;
        private DateTime recordingStarted;
        private RecorderState status = RecorderState.Idle;
        private Guid configurationId;

        protected RecorderModule(string recorderName)
        {
            RecorderName = recorderName;
        }

        public event NewRecordStatusHandler OnStatusChanged;

        public event RecorderFeedbackHandler OnRecorderFeedback;

#pragma warning disable CS0067 // Raised by a unit's answers and questions, which no unit gives here.
        public event MissingPGVHandler OnMissingPGV;

        public event PGVLoadedHandler OnPGVLoaded;

        public event MissingPULHandler OnMissingPUL;

        public event MissingConfigHandler OnMissingConfig;

        public event MissingConfigHandler OnMissingConfigFound;

        public event UnitLoggingQuestionHandler OnUnitLoggingQuestion;

        public event OffloadProgressHandler OnOffloadProgress;
#pragma warning restore CS0067

        public string RecorderName { get; }

        public virtual bool AutoRecordAvailable => true;

        /// <summary>
        /// Null while nothing is being recorded.
        /// </summary>
        public object SessionKey => recording?.Session.Key;

        public DetailsFrom SessionDetailsFrom { get; set; }

        public RecorderState Status => status;

        public MissingConfigResponse DefaultMissingConfigResponse { get; private set; }

        public UnitLoggingResponse DefaultUnitLoggingResponse { get; private set; }

        public UnitLoggingResponse UnitLoggingResponse { get; private set; }

        /// <summary>
        /// A detail of the same name is replaced.
        /// </summary>
        public void SetSessionDetail(string detailName, string detailValue)
        {
            lock (syncRoot)
            {
                sessionDetails.RemoveAll(x => x.DetailName == detailName);
                sessionDetails.Add(new SessionDetail(detailName, detailValue, false));
            }
        }

        public void RemoveSessionDetail(string detailName)
        {
            lock (syncRoot)
            {
                sessionDetails.RemoveAll(x => x.DetailName == detailName);
            }
        }

        public IList<SessionDetail> GetSessionDetails()
        {
            lock (syncRoot)
            {
                return sessionDetails.ToList();
            }
        }

        public void SetSessionIdentifier(string identifier)
        {
            // Read only when a recording starts. Null or empty gives a name built from the
            // recorder name and the start time.
            sessionIdentifier = identifier;
        }

        /// <summary>
        /// True when SQL Race can open the connection; the sessions recorded then go there, and the
        /// server listener finds them there until the recorder is destroyed.
        /// </summary>
        public bool SetSQLRaceConnection(Guid recorderId, string dbEngine, string dataSource, string connectionIdentifier, string connection, bool deleteOnClose)
        {
            Recorders.ConfigLog($"{RecorderName} {recorderId}: SQL Race connection '{connectionIdentifier}' (engine {dbEngine}, data source '{dataSource}').");
            // On failure the connection, delete flag and configuration set earlier are left as
            // they were.
            if (string.IsNullOrEmpty(connection) || !SessionManager.CreateSessionManager().IsAvailable(connection))
            {
                Recorders.ConfigLog($"{RecorderName} {recorderId}: connection '{connectionIdentifier}' is not available.");
                return false;
            }

            connectionString = connection;
            deleteSessionOnClose = deleteOnClose;
            // Kept so that DestroyDataRecorder removes this same configuration. It stays
            // Guid.Empty if no connection was ever accepted.
            configurationId = recorderId;
            RecordersConfiguration.GetRecordersConfiguration().AddConfiguration(recorderId, dbEngine, dataSource, connectionIdentifier, connection, deleteOnClose);
            return true;
        }

        public string GetSQLRaceConnection()
        {
            return connectionString;
        }

        /// <summary>
        /// False when the recorder cannot record automatically.
        /// </summary>
        public bool SetAutoRecordEnabled(bool enabled)
        {
            // Turning auto record off is always allowed.
            if (enabled && !AutoRecordAvailable)
            {
                return false;
            }

            lock (syncRoot)
            {
                autoRecordEnabled = enabled;
                // While recording, the status keeps showing the recording; the next stop picks
                // AutoRecordIdle or Idle from this flag.
                if (recording == null)
                {
                    SetStatus(enabled ? RecorderState.AutoRecordIdle : RecorderState.Idle);
                }
            }

            return true;
        }

        /// <summary>
        /// Makes the session of the recording, with the session details as its items; without a
        /// connection the recorder says so and stays as it is.
        /// </summary>
        public void StartRecording()
        {
            lock (syncRoot)
            {
                if (recording != null)
                {
                    return;
                }

                if (connectionString == null)
                {
                    Feedback("Recording not started: no SQL Race connection is set.");
                    return;
                }

                DateTime now = DateTime.Now;
                string identifier = string.IsNullOrEmpty(sessionIdentifier) ? $"{RecorderName} {now:yyMMdd HHmmss}" : sessionIdentifier;
                recording = SessionManager.CreateSessionManager().CreateSession(connectionString, SELNEVO.Core.SessionKey.NewKey(), identifier, now, "Session");
                // The details are copied into the session only here. Details set later reach only
                // the next recording.
                foreach (SessionDetail detail in sessionDetails)
                {
                    recording.Session.Items.Add(new SessionDataItem(detail.DetailName, detail.DetailValue));
                }

                recordingStarted = now;
                Feedback($"Recording {identifier}.");
                SetStatus(autoRecordEnabled ? RecorderState.AutoRecording : RecorderState.ManualRecording);
            }
        }

        public void StopRecording()
        {
            lock (syncRoot)
            {
                if (recording == null)
                {
                    return;
                }

                // Read without the lock by IsRecordStopInProgress, so other threads can see a stop
                // in progress while this one holds syncRoot.
                stopInProgress = true;
                try
                {
                    // The key is taken before Close and the nulling, because it is still needed
                    // for the delete and the message.
                    var key = recording.Session.Key;
                    recording.Session.Flush();
                    recording.Close();
                    // If Flush or Close throws, the recording stays set and the status is not
                    // changed, since the exception passes SetStatus by.
                    recording = null;
                    if (deleteSessionOnClose)
                    {
                        SessionManager.CreateSessionManager().Delete(key, connectionString);
                    }

                    Feedback($"Recording of session {key} stopped.");
                    if (Recorders.PerformanceStatsEnabled)
                    {
                        Recorders.Log($"{RecorderName}: recording took {DateTime.Now - recordingStarted}.");
                    }
                }
                finally
                {
                    stopInProgress = false;
                }

                SetStatus(autoRecordEnabled ? RecorderState.AutoRecordIdle : RecorderState.Idle);
            }
        }

        public bool IsRecordStopInProgress()
        {
            return stopInProgress;
        }

        /// <summary>
        /// Ends any recording and removes the recorder's configuration; the recorder then records no more.
        /// </summary>
        public void DestroyDataRecorder()
        {
            // StopRecording takes syncRoot itself, so the stop is done before auto record is
            // switched off.
            StopRecording();
            lock (syncRoot)
            {
                autoRecordEnabled = false;
                RecordersConfiguration.GetRecordersConfiguration().RemoveConfiguration(configurationId);
                SetStatus(RecorderState.Stopped);
            }
        }

        public void SetDefaultMissingConfigResponse(MissingConfigResponse response)
        {
            DefaultMissingConfigResponse = response;
        }

        public void SetMissingConfigResponse(uint configId, MissingConfigResponse response)
        {
            lock (syncRoot)
            {
                missingConfigResponses[configId] = response;
            }
        }

        public void SetDefaultUnitLoggingResponse(UnitLoggingResponse response)
        {
            DefaultUnitLoggingResponse = response;
        }

        public void SetUnitLoggingResponse(UnitLoggingResponse response)
        {
            UnitLoggingResponse = response;
        }

        public void Dispose()
        {
            DestroyDataRecorder();
        }

        protected void Feedback(string message)
        {
            Recorders.Log($"{RecorderName}: {message}");
            OnRecorderFeedback?.Invoke(message);
        }

        private void SetStatus(RecorderState newStatus)
        {
            // Raises OnStatusChanged only on a real change. The callers shown hold syncRoot here,
            // so handlers run with it held, and Feedback's handlers do too.
            if (status == newStatus)
            {
                return;
            }

            status = newStatus;
            OnStatusChanged?.Invoke(newStatus);
        }
    }
}
