/*
 * Records telemetry from a chosen server into a session. Settings pick a server name and a car
 * number. StartRecording then builds a RecorderQueue for that car, registers a connection with
 * ServerManager, creates the session and its configuration, and only then subscribes the queue to
 * the connection. Server names come from the connection persistence service, plus one extra
 * file-replay entry that registers against a local folder instead of a credentialed server.
 * StopRecording undoes those steps, and a session timeout also leads to it; every state change
 * goes through OnRecorderStateChanged so listeners receive both the previous and the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.TelraVex.Interfaces;
using ZenteRix.Plugins.TelraVex.Server;
using SELNEVO.Core;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Api.Properties;

namespace ZenteRix.Plugins.TelraVex.Recorder
{
    internal sealed class TelraVex : RecorderBase, ITelraVex
    {
        internal static readonly Guid UniqueId = new Guid("14EB2799-7EDB-4A42-BC2D-C228F5AE6F49");
        /// <summary>
        /// Extra server name that RefreshAvailableServerList appends to the list. Choosing it makes
        /// StartRecording mark the session historic, so StartElbetiaServer registers a folder
        /// source instead of a credentialed server.
        /// </summary>
        private const string FileTelemetryServer = "File Telemetry";
        private readonly IRecorderConfigurationService recorderConfigurationService;
        private readonly INASCARConnectionPersistenceService persistanceService;
        private readonly IConfigurationService configurationService;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly ServerManager serverManager;
        private readonly ILogger logger;
        /// <summary>
        /// Null until StartElbetiaServer registers a connection, and set back to null by
        /// StopElbetiaServer. StopRecording's null-conditional unsubscribe relies on that.
        /// </summary>
        private ServerConnection serverConnection;
        /// <summary>
        /// Created anew by each StartRecording, so each recording gets a fresh SessionKey, which
        /// StopRecording later uses to unsubscribe.
        /// </summary>
        private RecorderQueue recorderQueue;
        /// <summary>
        /// Set by the Server setter from the persisted details of the chosen server.
        /// </summary>
        private bool autoRecordAvailable;
        private bool autoRecordEnabled;
        private bool isHistoricSession;
        /// <summary>
        /// State most recently passed to OnRecorderStateChanged, reported as the previous state on
        /// the next change.
        /// </summary>
        private RecorderState lastNotifiedState;

        public TelraVex(
            ILogger logger,
            INASCARConnectionPersistenceService persistanceService,
            IRecorderBaseDependencies recorderBaseDependencies,
            IConfigurationService configurationService)
            : base(logger, recorderBaseDependencies)
        {
            this.logger = logger;
            isHistoricSession = false;
            this.serverManager = ServerManager.Instance;
            this.serverManager.Logger = this.logger;
            this.persistanceService = persistanceService;
            this.configurationService = configurationService;
            schedulerProvider = recorderBaseDependencies.SchedulerProvider;
            recorderConfigurationService = recorderBaseDependencies.RecorderConfigurationService;
            Session = new ElbetiaSession(this.logger, schedulerProvider, configurationService);
            // Seeds lastNotifiedState, so the first notification reports the initial RecorderState
            // as the previous one.
            lastNotifiedState = RecorderState;
        }

        public override bool AutoRecordAvailable => false;
        public IList<string> AvailableServerList { get; private set; }
        public IList<int> AvailableCarNumberList { get; private set; }

        public override bool Enabled { get; set; }

        /// <summary>
        /// Waiting counts as idle here, while IsBusy also counts Waiting as busy.
        /// </summary>
        public override bool IsIdle => RecorderState == RecorderState.Idle || RecorderState == RecorderState.Waiting;

        /// <summary>
        /// RecordingDisconnected, which StartAutoRecording sets, also counts as recording. That
        /// makes OnRecorderStateChanged subscribe to live updates for it.
        /// </summary>
        public override bool IsRecording => RecorderState == RecorderState.Recording || RecorderState == RecorderState.RecordingDisconnected;

        /// <summary>
        /// Manual recording is offered as soon as any non-empty server name is set; the name is not
        /// checked against the persisted list.
        /// </summary>
        public override bool ManualRecordAvailable => RecorderConfigured();

        public override string SessionIdentifierText { get; set; }

        public override SessionKey SessionKey => Session.SessionKey;

        public IElbetiaSession Session { get; set; }

        public string Server
        {
            get
            {
                return server;
            }

            // Looks the name up among the persisted connections on every set. An unknown or null
            // name yields no details and so marks auto record unavailable. Both notifications are
            // raised even when the value is unchanged.
            set
            {
                server = value;
                var serverDetails = GetDetailsForServer(server);
                autoRecordAvailable = serverDetails != null && serverDetails.AutoRecordEnabled;
                NotifyRecorderSettingChanged("Server");
                NotifyRecorderSettingChanged("AutoRecordAvailable");
            }
        }

        private string server;

        public int CarNumber
        {
            get
            {
                return carNumber;
            }

            set
            {
                carNumber = value;
                NotifyRecorderSettingChanged("CarNumber");
            }
        }
        private int carNumber;

        public override bool AutoRecordEnabled
        {
            get
            {
                return autoRecordEnabled;
            }

            // Only changes when the value differs and SetAutoRecordEnabled accepts it. With no
            // server configured the request is refused, and both the stored flag and listeners are
            // left untouched.
            set
            {
                if (autoRecordEnabled != value)
                {
                    if (SetAutoRecordEnabled(value))
                    {
                        autoRecordEnabled = value;
                        NotifyRecorderSettingChanged("AutoRecordEnabled");
                    }
                }
            }
        }

        /// <summary>
        /// Values are the current property values as strings; Server may be null when none is set.
        /// </summary>
        public override IDictionary<string, string> GetSettings()
        {
            return new Dictionary<string, string>
            {
                { "Server", Server },
                { "CarNumber", CarNumber.ToString() },
                { "AutoRecordEnabled", AutoRecordEnabled.ToString() },
                { "DeleteSessionOnClose", DeleteRecordedSessionOnClose.ToString() },
                { "AutoExportSessionsEnabled", AutoExportSessionsEnabled.ToString() }
            };
        }

        /// <summary>
        /// Base settings are applied first. Each key is then applied only if present and, for
        /// numbers and booleans, only if it parses, so a missing or malformed value keeps the
        /// current one; for example "x7" for CarNumber leaves the car unchanged. Server is restored
        /// before AutoRecordEnabled so that the configured-server check sees the restored name.
        /// </summary>
        public override void SetSettings(IDictionary<string, string> recorderSettings)
        {
            base.SetSettings(recorderSettings);

            if (recorderSettings.TryGetValue("Server", out string serverValue))
            {
                Server = serverValue;
            }
            if (recorderSettings.TryGetValue("CarNumber", out string carNumberString) &&
               int.TryParse(carNumberString, out int car))
            {
                CarNumber = car;
            }
            if (recorderSettings.TryGetValue("AutoRecordEnabled", out string autoRecordEnabledString) &&
                bool.TryParse(autoRecordEnabledString, out bool autoRecordEnabledValue))
            {
                // Goes through the property setter, so restoring true can move the recorder to
                // RecordingDisconnected straight away.
                AutoRecordEnabled = autoRecordEnabledValue;
            }
            if (recorderSettings.TryGetValue("DeleteSessionOnClose", out string deleteRecordedSessionOnCloseString) &&
               bool.TryParse(deleteRecordedSessionOnCloseString, out bool deleteSessionOnClose))
            {
                DeleteRecordedSessionOnClose = deleteSessionOnClose;
            }

        }

        /// <summary>
        /// Server and car lists and the default session identifier are filled on the task pool.
        /// IsInitialised therefore becomes true only after that work runs, possibly after
        /// Initialise has returned. The folder setting is read and logged synchronously.
        /// </summary>
        public override void Initialise()
        {
            logger.Trace("ELBETIA Telemetry Recorder '{0}': Initialise", InstanceIdentifier);

            Scheduler.Schedule(schedulerProvider.TaskPool, () =>
            {
                RefreshAvailableServerList();
                RefreshAvailableCarList();

                // Combines the plugin's prefix with the shared default identifier format.
                SessionIdentifierText = Properties.Resources.DefaultSessionIdPrefix + PresentationResources.DefaultSessionIdentifierFormat;
                IsInitialised = true;
            });

            configurationService.TryGetStringValue(
                ZenteRix.Api.Properties.Resources.SettingsSubCategoryRecorders,
                ZenteRix.Api.Properties.Resources.SettingFolders,
                PresentationResources.ConfigurationFolders,
                out string recorderFolder);

            logger.Trace("ELBETIA Telemetry Recorder Folder: '{0}'", recorderFolder);
        }

        public override bool ValidateConfiguration() => true;

        /// <summary>
        /// Registers this instance's connection details with the recorder configuration service,
        /// passing DeleteRecordedSessionOnClose along.
        /// </summary>
        public override void SetSQLRaceConnectionString() =>
            recorderConfigurationService.AddConfiguration(
                InstanceIdentifier,
                DbEngine,
                DataSource,
                GetConnectionIdentifierForRecorders(),
                GetSQLRaceConnectionString(),
                DeleteRecordedSessionOnClose);

        /// <summary>
        /// Order matters: a new queue is made for the current car, the connection is registered,
        /// and the session is created against that queue. The queue is subscribed to the connection
        /// only once the session is recording and its configuration is processed. A failure after
        /// connecting goes through StopRecording and then falls through to Idle, so that path
        /// raises the Idle change twice.
        /// </summary>
        public override void StartRecording()
        {
            // Refreshes server names first; the file-replay name is always added back.
            RefreshAvailableServerList();
            // Both branches build the same queue and differ only in isHistoricSession, which
            // StartElbetiaServer reads.
            if (Server == FileTelemetryServer)
            {
                isHistoricSession = true;
                recorderQueue = new RecorderQueue(CarNumber);
            }
            else
            {
                isHistoricSession = false;
                recorderQueue = new RecorderQueue(CarNumber);
            }

            StartElbetiaServer();

            if (serverConnection != null && serverConnection.Connected)
            {
                Session.CreateSession(recorderQueue, GetSQLRaceConnectionString(), SessionIdentifierText);
                if (Session.IsRecording)
                {
                    // Attached only once the session is recording; StopRecording detaches it
                    // again.
                    Session.SessionTimeout += HandleSessionTimeout;
                    Session.CreateConfiguration();

                    if (Session.ConfigurationProcessed)
                    {
                        // The queue is handed to the connection only after the session
                        // configuration has been processed.
                        serverConnection.Subscribe(recorderQueue);
                        RecorderState = RecorderState.Recording;
                        OnRecorderStateChanged(RecorderState);
                        return;
                    }
                }

                StopRecording();
            }
            else
            {
                logger.Error("ELBETIA Server connection FAILED");
            }
            RecorderState = RecorderState.Idle;
            OnRecorderStateChanged(RecorderState);

            return;
        }

        /// <summary>
        /// Unsubscribes by the current queue's session key, detaches the timeout handler, closes
        /// the session and deregisters the connection, then clears the queue's inner
        /// ConcurrentQueue. Called from failed starts, ForceStopRecorder and session timeouts.
        /// </summary>
        public override void StopRecording()
        {
            serverConnection?.Unsubscribe(recorderQueue.SessionKey);
            Session.SessionTimeout -= HandleSessionTimeout;
            Session.CloseSession();
            StopElbetiaServer();

            recorderQueue.Queue = null;
            RecorderState = RecorderState.Idle;
            OnRecorderStateChanged(RecorderState);
        }

        /// <summary>
        /// Rebuilds the list from scratch on each call from the persisted friendly names. The
        /// file-replay entry is appended last, so it is present even when no servers are persisted.
        /// </summary>
        public void RefreshAvailableServerList()
        {
            var serverList = persistanceService.GetAll();
            AvailableServerList = new List<string>();
            foreach (var server in serverList)
            {
                AvailableServerList.Add(server.FriendlyName);
            }

            // Create a new server type to replay trackside files directly for historic analysis.
            AvailableServerList.Add(FileTelemetryServer);
        }

        #region Private Helper Methods

        private void HandleSessionTimeout(object sender, EventArgs e)
        {
            StopRecording();
        }

        /// <summary>
        /// Only moves the state to RecordingDisconnected; no connection or session is opened here.
        /// </summary>
        private void StartAutoRecording()
        {
            RecorderState = RecorderState.RecordingDisconnected;
            OnRecorderStateChanged(RecorderState);
        }

        private void StopAutoRecording()
        {
            RecorderState = RecorderState.Idle;
            OnRecorderStateChanged(RecorderState);
        }

        /// <summary>
        /// Auto record is switched off through SetAutoRecordEnabled directly, so the
        /// autoRecordEnabled field and its setting notification are not updated.
        /// </summary>
        protected override void ForceStopRecorder()
        {
            SetAutoRecordEnabled(false);
            StopRecording();
        }

        protected override bool IsBusy() => IsRecording || RecorderState == RecorderState.Waiting;

        protected override bool IsRecordStopInProgress() => false;

        /// <summary>
        /// Only deregisters the server connection, without closing the session, and returns false
        /// whatever the timeout.
        /// </summary>
        protected override bool ShutdownRecording(int timeout)
        {
            StopElbetiaServer();
            return false;
        }

        /// <summary>
        /// Returns false with no side effects when no server is set. Otherwise it applies the state
        /// change and returns true, which lets the AutoRecordEnabled setter commit the new value.
        /// </summary>
        private bool SetAutoRecordEnabled(bool value)
        {
            if (!RecorderConfigured())
            {
                return false;
            }

            if (value)
            {
                StartAutoRecording();
            }
            else
            {
                StopAutoRecording();
            }

            return true;
        }

        /// <summary>
        /// Sets RecorderState again and remembers it as the last notified state. It subscribes to
        /// live session updates when the state counts as recording. Listeners then get the previous
        /// and new state, followed by the derived data source status.
        /// </summary>
        private void OnRecorderStateChanged(RecorderState state)
        {
            var previousState = lastNotifiedState;
            RecorderState = state;
            lastNotifiedState = state;

            logger.Trace("ELBETIA Telemetry Recorder '{0}' state changed:{1}", Name, state);

            if (IsRecording)
            {
                SubscribeToLiveSessionUpdateEvent();
            }

            NotifyRecorderStateChanged(previousState, RecorderState);
            NotifyRecorderStatusChanged(RecorderState.GetRecorderDataSourceState());
        }

        private bool RecorderConfigured()
        {
            return !string.IsNullOrEmpty(this.Server);
        }

        /// <summary>
        /// Car numbers 1 through 99 inclusive, 99 entries, independent of the chosen server.
        /// </summary>
        private void RefreshAvailableCarList()
        {
            AvailableCarNumberList = new List<int>();
            for (int i = 1; i <= 99; i++)
            {
                AvailableCarNumberList.Add(i);
            }
        }

        private void StartElbetiaServer()
        {
            // Only a connection that is still connected is deregistered before a new one is
            // registered.
            if (serverConnection != null && serverConnection.Connected)
            {
                StopElbetiaServer();
            }

            // A historic session registers a fixed local folder instead of a credentialed server.
            if (isHistoricSession)
            {
                serverConnection = serverManager.Register(schedulerProvider, @"C:\ELBETIA\race_data");
                return;
            }

            var serverDetails = GetDetailsForServer(server);

            // Registering with a server requires the CA, certificate, credentials and key file
            // paths all to be set. Any empty one falls through to the error log, and no new
            // connection is registered.
            if (serverDetails != null
                && !string.IsNullOrEmpty(serverDetails.Credentials.CAFilePath)
                && !string.IsNullOrEmpty(serverDetails.Credentials.CertFilePath)
                && !string.IsNullOrEmpty(serverDetails.Credentials.CredentialsFilePath)
                && !string.IsNullOrEmpty(serverDetails.Credentials.KeyFilePath))
            {
                serverConnection = serverManager.Register(
                    serverDetails.Server,
                    serverDetails.Credentials.CAFilePath,
                    serverDetails.Credentials.CertFilePath,
                    serverDetails.Credentials.KeyFilePath,
                    serverDetails.Credentials.CredentialsFilePath);
                return;
            }

            // This state should never happen,  but log it just in case to support troubleshooting
            logger.Error("ELBETIA Telemetry Recorder: Unable to Initialise Server '" + Server + "': Check Server Settings");
        }

        /// <summary>
        /// Deregisters by server id and clears the field, so a second call does nothing.
        /// </summary>
        private void StopElbetiaServer()
        {
            if (serverConnection != null)
            {
                serverManager.Deregister(serverConnection.ServerId);
                serverConnection = null;
            }
        }

        /// <summary>
        /// Reads the persisted connections on each call and matches the friendly name exactly;
        /// returns null when nothing matches.
        /// </summary>
        private INASCARServerConnection GetDetailsForServer(string serverName) =>
            persistanceService
                .GetAll()
                .FirstOrDefault(service => service.FriendlyName == serverName);

        #endregion
    }
}
