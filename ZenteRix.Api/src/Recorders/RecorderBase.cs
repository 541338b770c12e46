using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// Base of the recorders: identity and the common settings (name, data source, export and delete-on-close),
    /// the state and its notifications (the RecorderStateChanged signal, RecorderStatusChanged, RecorderUpdated on a
    /// setting change), and stopping: disposing shuts the recording down, waiting up to a minute for it to stop.
    /// </summary>
    public abstract class RecorderBase : DisposableBase, IRecorder
    {
        private const int ShutdownTimeoutSeconds = 60;
        private readonly ILogger logger;
        private DataSourceState dataSourceState = DataSourceState.NotInitialised;
        private IDisposable liveSessionSubscription;
        private bool isInitialised;

        protected RecorderBase(ILogger logger, IRecorderBaseDependencies recorderBaseDependencies)
        {
            this.logger = logger;
            SignalBus = recorderBaseDependencies.SignalBus;
            InstanceIdentifier = Guid.NewGuid();
            Name = GetType().Name;
            RecorderState = RecorderState.NotInitialised;
        }

        /// <summary>
        /// Raised when the data source state shown for the recorder changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<DataSourceState>> RecorderStatusChanged;

        /// <summary>
        /// The recorder's identity; the recorders service gives a restored recorder its saved identity before it initialises.
        /// </summary>
        public Guid InstanceIdentifier { get; set; }

        /// <summary>
        /// The identifier of the recorder type the recorder was created as (set by the recorders service).
        /// </summary>
        public string RegistrationId { get; set; }

        public string Name { get; set; }

        public int Index { get; set; }

        public string DataSource { get; set; }

        public string DbEngine { get; set; }

        public AtlasColor RecorderColor { get; set; }

        public PersistenceLevel PersistenceLevel { get; set; }

        public RecorderState RecorderState { get; protected set; }

        /// <summary>
        /// Whether the recorder finished its initialisation; <see cref="RecorderInitialised"/> announces it when it does.
        /// </summary>
        public bool IsInitialised
        {
            get => isInitialised;
            protected set
            {
                var initialised = value && !isInitialised;
                isInitialised = value;
                if (initialised)
                {
                    SignalBus?.Send(new RecorderInitialised(this));
                }
            }
        }

        public bool AutoExportSessionsEnabled { get; set; }

        public bool DeleteRecordedSessionOnClose { get; set; }

        public bool PromoteToPrimary { get; set; }

        /// <summary>
        /// The folder the recorded sessions are exported to.
        /// </summary>
        public string ExportFolder { get; set; }

        public abstract bool AutoRecordAvailable { get; }

        public abstract bool AutoRecordEnabled { get; set; }

        public abstract bool Enabled { get; set; }

        public abstract bool IsIdle { get; }

        public abstract bool IsRecording { get; }

        public abstract bool ManualRecordAvailable { get; }

        public abstract string SessionIdentifierText { get; set; }

        public abstract SELNEVO.Core.SessionKey SessionKey { get; }

        protected ISignalBus SignalBus { get; }

        public abstract IDictionary<string, string> GetSettings();

        public abstract void Initialise();

        public abstract void SetSQLRaceConnectionString();

        public abstract bool ValidateConfiguration();

        /// <summary>
        /// Takes the common settings that are present (Name, DataSource, DbEngine, AutoExportSessionsEnabled,
        /// ExportFolder, PromoteToPrimary, RecorderColor); an override takes its own after the base.
        /// </summary>
        public virtual void SetSettings(IDictionary<string, string> recorderSettings)
        {
            if (recorderSettings.TryGetValue(nameof(Name), out var name))
            {
                Name = name;
            }

            if (recorderSettings.TryGetValue(nameof(DataSource), out var dataSource))
            {
                DataSource = dataSource;
            }

            if (recorderSettings.TryGetValue(nameof(DbEngine), out var dbEngine))
            {
                DbEngine = dbEngine;
            }

            if (recorderSettings.TryGetValue(nameof(AutoExportSessionsEnabled), out var autoExport) && bool.TryParse(autoExport, out var autoExportEnabled))
            {
                AutoExportSessionsEnabled = autoExportEnabled;
            }

            if (recorderSettings.TryGetValue(nameof(ExportFolder), out var exportFolder))
            {
                ExportFolder = exportFolder;
            }

            if (recorderSettings.TryGetValue(nameof(PromoteToPrimary), out var promote) && bool.TryParse(promote, out var promoteToPrimary))
            {
                PromoteToPrimary = promoteToPrimary;
            }

            if (recorderSettings.TryGetValue(nameof(RecorderColor), out var recorderColor))
            {
                RecorderColor = new AtlasColor(recorderColor);
            }
        }

        /// <summary>
        /// Starts a manual recording; a recorder that records only automatically keeps the base, which refuses.
        /// </summary>
        public virtual void StartRecording()
        {
            if (!ManualRecordAvailable)
            {
                logger.Warning($"Recorder '{Name}' records automatically only: manual start ignored.");
            }
        }

        /// <summary>
        /// Ends the recording's live session for the program; an override stops its data source after the base. A
        /// recorder that records automatically only (with no stop of its own) is forced to stop while busy (recording, or
        /// waiting for a source).
        /// </summary>
        public virtual void StopRecording()
        {
            liveSessionSubscription?.Dispose();
            liveSessionSubscription = null;
            logger.Trace($"Recorder '{Name}': stop recording");
            if (IsBusy() && !ManualRecordAvailable)
            {
                ForceStopRecorder();
            }
        }

        /// <summary>
        /// The connection string of the recorder's SQL Race database (with its engine when set); null when no data
        /// source is set.
        /// </summary>
        protected string GetSQLRaceConnectionString()
        {
            if (string.IsNullOrEmpty(DataSource))
            {
                return null;
            }

            return string.IsNullOrEmpty(DbEngine) ? $"Data Source={DataSource}" : $"DbEngine={DbEngine};Data Source={DataSource}";
        }

        /// <summary>
        /// The identifier under which the recorder's connection is known.
        /// </summary>
        protected string GetConnectionIdentifierForRecorders()
        {
            return $"{Name} ({InstanceIdentifier:N})";
        }

        public event EventHandler<ValueChangedEventArgs<string>> RecorderSettingChanged;

        public bool HasPersistenceLevel(PersistenceLevel persistenceLevel)
        {
            return (PersistenceLevel & persistenceLevel) != 0;
        }

        public void AddPersistenceLevel(PersistenceLevel persistenceLevel)
        {
            PersistenceLevel |= persistenceLevel;
        }

        public void RemovePersistenceLevel(PersistenceLevel persistenceLevel)
        {
            PersistenceLevel &= ~persistenceLevel;
        }

        protected void NotifyRecorderSettingChanged(string settingName)
        {
            SignalBus.Send(new RecorderUpdated(this, settingName));
            RecorderSettingChanged?.Invoke(this, new ValueChangedEventArgs<string>(settingName));
        }

        protected void NotifyRecorderStateChanged(RecorderState oldState, RecorderState newState)
        {
            SignalBus.Send(new RecorderStateChanged(this, oldState, newState));
        }

        protected void NotifyRecorderStatusChanged(DataSourceState newState)
        {
            var oldState = dataSourceState;
            dataSourceState = newState;
            if (oldState != newState)
            {
                RecorderStatusChanged?.Invoke(this, new ValueChangedEventArgs<DataSourceState>(oldState, newState));
            }
        }

        /// <summary>
        /// Follows the start of telemetry in the recorder's session (once): it is told as a setting change so that views refresh.
        /// </summary>
        protected void SubscribeToLiveSessionUpdateEvent()
        {
            liveSessionSubscription ??= SignalBus.Subscribe<TelemetryStarted>(signal =>
            {
                if (signal.Data == SessionKey)
                {
                    NotifyRecorderSettingChanged(nameof(SessionKey));
                }
            });
        }

        protected abstract void ForceStopRecorder();

        protected abstract bool IsBusy();

        protected abstract bool IsRecordStopInProgress();

        /// <summary>
        /// Stops the recording and waits up to the timeout (seconds) until the recorder is no longer busy.
        /// </summary>
        protected bool StopAndWait(int timeout)
        {
            StopRecording();
            var clock = Stopwatch.StartNew();
            while (IsBusy() || IsRecordStopInProgress())
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(timeout))
                {
                    return false;
                }

                Thread.Sleep(50);
            }

            return true;
        }

        /// <summary>
        /// Ends the recording when the program closes; false when it did not stop within the timeout (seconds), in
        /// which case the recorder is forced to stop.
        /// </summary>
        protected virtual bool ShutdownRecording(int timeout)
        {
            if (!IsBusy() || StopAndWait(timeout))
            {
                return true;
            }

            ForceStopRecorder();
            return false;
        }

        protected override void OnDisposeManagedResources()
        {
            if (!ShutdownRecording(ShutdownTimeoutSeconds))
            {
                logger.Error($"Recorder '{Name}' did not stop within {ShutdownTimeoutSeconds} s.");
            }

            liveSessionSubscription?.Dispose();
        }
    }
}
