/*
 * Records Stream API data into SQL Race sessions: a reader module built from the selected Stream
 * API configuration feeds a SQL Race recorder, which is rebuilt each time the module starts.
 * Settings live in properties and round-trip through GetSettings and SetSettings as strings.
 * StartRecorderModule queues a background task that waits for any previous recorder to be cleared,
 * builds, initialises, subscribes to and starts the new one, while StopRecorderModule cancels that
 * task and stops the recorder on another task. Session start and end events keep a count of open
 * sessions, and that count moves the recorder between Idle, ReadyToAutoRecord, Recording and
 * AutoRecording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Configs;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Configs;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.StreamApiRecorder.Configuration;
using RecorderMode = ZenteRix.Plugins.StreamApiRecorder.Configuration.RecorderMode;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;
using ZenteRix.Plugins.StreamApiRecorder.Properties;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using SELNEVO.Core;

namespace ZenteRix.Plugins.StreamApiRecorder.Recorder
{
    internal class StreamApiRecorder : RecorderBase, IStreamApiRecorder
    {
        /// <summary>
        /// Fixed identifier for this recorder type; being static, it is the same for every
        /// instance.
        /// </summary>
        internal static readonly Guid UniqueId = new Guid("CD54C03A-0800-4472-A0B3-53FA8A1A9078");

        private readonly ISqlRaceRecorderFactory sqlRaceRecorderFactory;

        /// <summary>
        /// Cancelled by StopRecorderModule, replaced by StartRecorderModule once cancelled, and
        /// disposed in Dispose.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Assigned at the end of CreateRecorderModule and set back to null by the background stop
        /// task; null whenever no module exists, which SessionKey and the wait loop in
        /// CreateRecorderModule rely on.
        /// </summary>
        private ISqlRaceRecorder sqlRaceRecorder;

        private readonly IRecorderConfigurationService recorderConfigurationService;

        private readonly ISchedulerProvider schedulerProvider;

        private readonly IStreamApiConfigurationPersistenceService streamApiConfigurationPersistenceService;

        private readonly IConfigurationService configurationService;

        private readonly ILogger logger;

        private readonly IReaderModuleFactory readerModuleFactory;

        /// <summary>
        /// Set true as soon as the start task is queued, before initialisation finishes and whether
        /// or not it later succeeds; cleared by StopRecorderModule.
        /// </summary>
        private bool recorderModuleStarted;

        /// <summary>
        /// Sessions started by the module minus sessions ended; every stop path resets it to 0.
        /// </summary>
        private int currentSessions;

        /// <summary>
        /// True while StopRecorderModule is stopping the module, until its background task clears
        /// it; reported through IsBusy and IsRecordStopInProgress.
        /// </summary>
        private bool isRecordStopInProgress;

        public IList<SessionDetail> SessionDetails { get; set; } = new List<SessionDetail>();

        public StreamApiRecorder(
            ILogger logger,
            IRecorderBaseDependencies recorderBaseDependencies,
            ISqlRaceRecorderFactory sqlRaceRecorderFactory,
            IStreamApiConfigurationPersistenceService streamApiConfigurationPersistenceService,
            IConfigurationService configurationService,
            IReaderModuleFactory readerModuleFactory
        )
            : base(logger, recorderBaseDependencies)
        {
            this.recorderConfigurationService = recorderBaseDependencies.RecorderConfigurationService;
            this.schedulerProvider = recorderBaseDependencies.SchedulerProvider;
            this.sqlRaceRecorderFactory = sqlRaceRecorderFactory;
            this.streamApiConfigurationPersistenceService = streamApiConfigurationPersistenceService;
            this.configurationService = configurationService;
            this.logger = logger;
            this.readerModuleFactory = readerModuleFactory;
        }

        public override bool AutoRecordAvailable => true;

        private bool autoRecordEnabled;

        public override bool AutoRecordEnabled
        {
            get => this.autoRecordEnabled;
            set
            {
                // An unchanged value, or a data source or configuration name that is blank, leaves
                // everything as it is.
                if (this.autoRecordEnabled == value || !ValidateConfiguration())
                    return;
                if (value)
                {
                    StartRecorderModule();
                    if (!recorderModuleStarted)
                        return;
                }
                else
                {
                    StopRecorderModule();
                }

                this.autoRecordEnabled = value;
                // While a session is recording the state is left alone, so only an idle recorder
                // switches between Idle and ReadyToAutoRecord.
                if (!this.IsRecording)
                    this.OnRecorderStateChange(value ? RecorderState.ReadyToAutoRecord : RecorderState.Idle);
                NotifyRecorderSettingChanged("AutoRecordEnabled");
            }
        }

        public override bool Enabled { get; set; }

        /// <summary>
        /// The four recorder states split into two pairs: the two idle states here and the two
        /// recording states in IsRecording.
        /// </summary>
        public override bool IsIdle => base.RecorderState == RecorderState.ReadyToAutoRecord || base.RecorderState == RecorderState.Idle;

        public override bool IsRecording => base.RecorderState == RecorderState.AutoRecording || base.RecorderState == RecorderState.Recording;

        public override bool ManualRecordAvailable => true;

        public SessionIdentifierSource SessionIdentifierSource { get; set; }

        private string sessionIdentifierText = "";

        public override string SessionIdentifierText
        {
            get
            {
                return sessionIdentifierText;
            }
            set
            {
                if (sessionIdentifierText == value)
                    return;
                sessionIdentifierText = value;
                NotifyRecorderSettingChanged("SessionIdentifierText");
            }
        }

        /// <summary>
        /// Falls back to SessionKey.Empty while no SQL Race recorder exists.
        /// </summary>
        public override SessionKey SessionKey => sqlRaceRecorder?.CurrentSessionKey ?? SessionKey.Empty;

        public string StreamApiDataSource { get; set; }

        public SessionDetailsSource SessionDetailsSource { get; set; }

        private string streamApiConfiguration = "";

        public string StreamApiConfiguration
        {
            get => streamApiConfiguration;
            set
            {
                if (streamApiConfiguration == value)
                    return;
                streamApiConfiguration = value;
                NotifyRecorderSettingChanged("StreamApiConfiguration");
            }
        }

        /// <summary>
        /// Each read takes the folder from the configuration service, points the persistence
        /// service at that folder plus the file name and extension, and then returns GetAll.
        /// </summary>
        public IList<IStreamApiConfiguration> StreamApiConfigurations
        {
            get
            {
                configurationService.TryGetStringValue(Resources.ConfigCategory, Resources.RecorderName,
                    Resources.StreamApiConfigurationFolderSetting, out string folderPath);
                streamApiConfigurationPersistenceService.UpdateFilePath(
                    System.IO.Path.Combine(folderPath, Resources.StreamApiConfigurationFileName
                    + Resources.StreamApiConfigurationFileExtension));

                return streamApiConfigurationPersistenceService.GetAll();
            }
        }

        public RecorderMode RecorderMode { get; set; }

        public string SessionIdentifierRegex { get; set; }

        /// <summary>
        /// Enums and bools are written with ToString, so SetSettings can read them back with
        /// Enum.TryParse and bool.TryParse; session details are stored as an XML string.
        /// </summary>
        public override IDictionary<string, string> GetSettings()
        {
            return new Dictionary<string, string>
            {
                {
                    Resources.StreamApiDataSourceSettingKey,
                    StreamApiDataSource
                },
                {
                    Resources.AutoRecordEnabledSettingKey,
                    AutoRecordEnabled.ToString()
                },
                {
                    Resources.SessionIdentifierSourceSettingKey,
                    SessionIdentifierSource.ToString()
                },
                {
                    "AutoExportSessionsEnabled",
                    AutoExportSessionsEnabled.ToString()
                },
                {
                    Resources.SessionDetailsSettingKey,
                    SessionDetailHelper.ConvertSessionDetailsToXmlString(SessionDetails)
                },
                {
                    Resources.SessionDetailsSourceSettingKey,
                    SessionDetailsSource.ToString()
                },
                {
                    Resources.StreamingApiConfigurationSettingKey,
                    StreamApiConfiguration
                },
                {
                    Resources.SessionIdentifierRegexSettingKey,
                    SessionIdentifierRegex
                },
                {
                    "DeleteSessionOnClose",
                    DeleteRecordedSessionOnClose.ToString()
                },
                {
                    Resources.RecorderModeSettingKey,
                    RecorderMode.ToString()
                }
            };
        }

        public override void Initialise()
        {
            // Defaults are applied on the task pool and the method returns at once; IsInitialised
            // becomes true only after the defaults are in place.
            Scheduler.Schedule(schedulerProvider.TaskPool, () =>
            {
                SetDefaultSettings();
                IsInitialised = true;
            });
        }

        /// <summary>
        /// Every key is optional: a missing key or a value that does not parse leaves the current
        /// value unchanged.
        /// </summary>
        public override void SetSettings(IDictionary<string, string> recorderSettings)
        {
            base.SetSettings(recorderSettings);

            if (recorderSettings.TryGetValue(Resources.StreamApiDataSourceSettingKey, out string streamApiDataSource))
                StreamApiDataSource = streamApiDataSource;

            if (recorderSettings.TryGetValue(Resources.SessionIdentifierSourceSettingKey, out string sessionIdentifierSourceValue) &&
                Enum.TryParse(sessionIdentifierSourceValue, out SessionIdentifierSource sessionIdentifierSource))
                SessionIdentifierSource = sessionIdentifierSource;

            if (recorderSettings.TryGetValue(Resources.SessionDetailsSourceSettingKey, out string sessionDetailsSourceValue) &&
                Enum.TryParse(sessionDetailsSourceValue, out SessionDetailsSource settingsSource))
                SessionDetailsSource = settingsSource;

            if (recorderSettings.TryGetValue(Resources.SessionDetailsSettingKey, out string sessionDetailsValue))
                SessionDetails = SessionDetailHelper.ConvertXmlStringToSessionDetails(sessionDetailsValue);

            if (recorderSettings.TryGetValue(Resources.StreamingApiConfigurationSettingKey, out string configurationFile))
                StreamApiConfiguration = configurationFile;

            if (recorderSettings.TryGetValue(Resources.SessionIdentifierRegexSettingKey, out string sessionIdentifierRegex))
                SessionIdentifierRegex = sessionIdentifierRegex;

            // Applied after the data source and configuration name, so that ValidateConfiguration
            // in the AutoRecordEnabled setter sees the values loaded above.
            if (recorderSettings.TryGetValue(Resources.AutoRecordEnabledSettingKey, out string autoRecordEnabled) &&
                bool.TryParse(autoRecordEnabled, out bool autoRecord))
                AutoRecordEnabled = autoRecord;

            if (recorderSettings.TryGetValue(Resources.RecorderModeSettingKey, out string recorderMode) &&
                Enum.TryParse(recorderMode, out RecorderMode mode))
                RecorderMode = mode;
        }

        public override void SetSQLRaceConnectionString()
        {
            // Registers this instance's database details and connection string with the shared
            // recorder configuration service under InstanceIdentifier.
            recorderConfigurationService.AddConfiguration(InstanceIdentifier, DbEngine, DataSource,
                GetConnectionIdentifierForRecorders(), GetSQLRaceConnectionString(),
                DeleteRecordedSessionOnClose);
        }

        public override void StartRecording()
        {
            // The state becomes Recording as soon as a start is requested, without waiting for the
            // first session to begin.
            StartRecorderModule();
            if (recorderModuleStarted)
            {
                OnRecorderStateChange(RecorderState.Recording);
            }
            else
            {
                OnRecorderStateChange(RecorderState.Idle);
            }
        }

        public override void StopRecording()
        {
            // The count is reset before the module stops, and turning off AutoRecordEnabled
            // afterwards finds the module already stopped.
            currentSessions = 0;
            base.StopRecording();
            StopRecorderModule();
            AutoRecordEnabled = false;
            OnRecorderStateChange(RecorderState.Idle);
            NotifyRecorderSettingChanged("StopRecording");
        }

        public override bool ValidateConfiguration()
        {
            // Both names must be non-blank; after SetDefaultSettings the data source "Default"
            // passes, but the empty configuration name fails until one is chosen.
            bool invalidStreamApiConfiguration = string.IsNullOrWhiteSpace(StreamApiConfiguration);
            bool invalidStreamApiDataSourceSetting = string.IsNullOrWhiteSpace(StreamApiDataSource);

            return !invalidStreamApiConfiguration && !invalidStreamApiDataSourceSetting;
        }

        protected override void ForceStopRecorder()
        {
            // Never check for whether the recorder module was running before just calling Stop in order to guarantee the state is correct
            currentSessions = 0;
            StopRecorderModule();
            // A stop during AutoRecording drops back to ReadyToAutoRecord so auto record stays
            // armed; any other state goes to Idle.
            OnRecorderStateChange(base.RecorderState == RecorderState.AutoRecording ? RecorderState.ReadyToAutoRecord : RecorderState.Idle);
        }

        /// <summary>
        /// An armed auto record counts as busy even when no session is open.
        /// </summary>
        protected override bool IsBusy() => IsRecording || base.RecorderState == RecorderState.ReadyToAutoRecord || isRecordStopInProgress;

        protected override bool IsRecordStopInProgress() => isRecordStopInProgress;

        /// <summary>
        /// Returns true as soon as the stop has been requested, without waiting for the background
        /// stop of the SQL Race recorder.
        /// </summary>
        protected override bool ShutdownRecording(int timeout)
        {
            currentSessions = 0;
            StopRecorderModule();
            OnRecorderStateChange(base.RecorderState == RecorderState.AutoRecording ? RecorderState.ReadyToAutoRecord : RecorderState.Idle);
            return true;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // The module is stopped first because StopRecorderModule calls Cancel on the token
                // source that is disposed next.
                StopRecorderModule();
                cancellationTokenSource.Dispose();
            }
            base.Dispose(isDisposing);
        }

        private void OnRecordingStarted(object sender, EventArgs e)
        {
            currentSessions++;
            // Reports AutoRecording or Recording depending on whether auto record is on when the
            // session starts.
            OnRecorderStateChange(AutoRecordEnabled ? RecorderState.AutoRecording : RecorderState.Recording);
        }

        private void OnRecordingStopped(object sender, EventArgs e)
        {
            // Only the last session to end changes state. For example, with two sessions open the
            // first end takes the count to 1 and returns; the second takes it to 0.
            currentSessions--;

            if (currentSessions != 0)
                return;

            OnRecorderStateChange(base.RecorderState == RecorderState.AutoRecording ? RecorderState.ReadyToAutoRecord : RecorderState.Idle);

            // After a manual recording the module is stopped as well; with auto record on it keeps
            // running for the next session.
            if (base.RecorderState == RecorderState.Idle)
                StopRecorderModule();
        }

        private void OnRecorderStateChange(RecorderState state)
        {
            // The old state is captured before being overwritten so the notification can report
            // both states, and every change into a recording state subscribes to live session
            // updates.
            var oldState = RecorderState;
            RecorderState = state;

            if (IsRecording)
                SubscribeToLiveSessionUpdateEvent();
            NotifyRecorderStateChanged(oldState, state);
            NotifyRecorderStatusChanged(RecorderState.GetRecorderDataSourceState());
        }

        #region Recorder module management

        private async Task CreateRecorderModule(CancellationToken token)
        {
            // Polls once a second until the stop task of a previous module has cleared
            // sqlRaceRecorder; a cancelled token makes Task.Delay throw
            // OperationCanceledException, which StartRecorderModule catches.
            while (sqlRaceRecorder != null && !token.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromSeconds(1), token);
            }

            // Picks the configuration whose Name matches the selected name; with no match, or a
            // null result, an empty configuration is used.
            var configuration = StreamApiConfigurations.FirstOrDefault(x => (x.Name == StreamApiConfiguration),
                                    ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.StreamApiConfiguration.CreateEmptyStreamApiConfiguration())
                ?? ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.StreamApiConfiguration.CreateEmptyStreamApiConfiguration();

            var readingConfiguration = new PacketReadingConfiguration(streamApiDataSourceName: StreamApiDataSource,
                                                                             dataRegexFilter: SessionIdentifierRegex,
                                                                             ReadingType.Auto,
                                                                             validDataStreams: null);

            // The broker's session identifier is used only when the source is Broker, otherwise
            // SessionIdentifierText; ToDictionary throws ArgumentException if two session details
            // share a name.
            var writingConfiguration = new WritingConfig(connectionString: GetSQLRaceConnectionString(),
                                                         useStreamApiSessionIdentifier: SessionIdentifierSource == SessionIdentifierSource.Broker,
                                                         sessionIdentifierText: SessionIdentifierText,
                                                         useStreamApiSessionDetails: SessionDetailsSource == SessionDetailsSource.LiveDataSession,
                                                         sessionDetails: SessionDetails.ToDictionary(x => x.SessionDetailName, x => x.SessionDetailValue));

            // RecorderMode is cast to ReadingMode by its numeric value, so the two enums must keep
            // matching values.
            var readingMode = new StreamReadingConfig((ReadingMode)RecorderMode);

            var reader = readerModuleFactory.Create(streamingApiConfiguration: configuration.StreamingApiConfiguration,
                                                    readingConfiguration: readingConfiguration,
                                                    streamReadingConfig: readingMode);

            var sqlRecorder = sqlRaceRecorderFactory.Create(readerModule: reader, writingConfig: writingConfiguration, initializeSqlRace: false);

            // The new recorder is assigned only if the start was not cancelled while it was being
            // built, so a cancelled start leaves the field untouched.
            if (token.IsCancellationRequested)
                return;
            sqlRaceRecorder = sqlRecorder;
        }

        private void StartRecorderModule()
        {
            // A second start while one is requested or running does nothing.
            if (recorderModuleStarted)
                return;

            // A token source cancelled by an earlier stop is replaced, otherwise the new start
            // would be cancelled at once.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                cancellationTokenSource.Dispose();
                cancellationTokenSource = new CancellationTokenSource();
            }
            var token = cancellationTokenSource.Token;

            Task.Run(async () =>
            {
                try
                {
                    await this.CreateRecorderModule(token);
                    // Build, cancellation check, initialise, a check for a failed initialisation,
                    // and a second cancellation check run in this order, so a stop that arrives
                    // during initialisation keeps events from being subscribed and the recorder
                    // from starting.
                    token.ThrowIfCancellationRequested();
                    await sqlRaceRecorder.InitialiseAsync(token);

                    if (!sqlRaceRecorder.IsInitialised)
                    {
                        logger.Error("Recording Module failed to initialise.");
                        return;
                    }

                    if (token.IsCancellationRequested)
                    {
                        logger.Information("Recording Module initialisation cancelled.");
                        return;
                    }

                    // Handlers are attached before Start so that the first SessionStarted is not
                    // missed.
                    SubscribeToRecorderModuleEvents();
                    sqlRaceRecorder.Start();
                }
                catch (OperationCanceledException)
                {
                    logger.Information("Recording Module initialisation cancelled.");
                }
                catch (InvalidOperationException exception)
                {
                    logger.Error("Failed to initialise recorder module.", exception);
                }
            }, token);
            // The flag is set on the calling thread, before the task has done any work, so that
            // later start and stop calls see it straight away.
            recorderModuleStarted = true;
        }

        private void StopRecorderModule()
        {
            // The busy flag is raised first so IsBusy stays true for the whole stop, including the
            // background part.
            isRecordStopInProgress = true;
            if (!recorderModuleStarted)
            {
                isRecordStopInProgress = false;
                return;
            }

            recorderModuleStarted = false;

            // Cancelling stops a pending CreateRecorderModule wait or assignment and the start
            // task's remaining steps.
            cancellationTokenSource.Cancel();

            // If the start task has not yet assigned a recorder, the cancellation above is all
            // that is needed.
            if (sqlRaceRecorder == null)
            {
                isRecordStopInProgress = false;
                return;
            }

            // unsubscribe from SqlRaceRecorderModule events
            UnsubscribeFromRecorderModuleEvents();

            Task.Run(() =>
            {
                if (sqlRaceRecorder == null)
                {
                    isRecordStopInProgress = false;
                    return;
                }

                sqlRaceRecorder.Stop();

                UnsubscribeFromRecorderModuleEvents();

                // Clearing the field also ends the wait loop in any CreateRecorderModule that is
                // waiting for this recorder to go away.
                sqlRaceRecorder = null;
                isRecordStopInProgress = false;
            });
        }

        #endregion

        #region Recorder module Events

        private void SetDefaultSettings()
        {
            // Set directly on the base, not through OnRecorderStateChange, so no state
            // notification is raised.
            base.RecorderState = RecorderState.Idle;

            SessionIdentifierText = PresentationResources.DefaultSessionIdentifierFormat;
            SessionDetailsSource = SessionDetailsSource.RecorderDefault;
            SessionIdentifierSource = SessionIdentifierSource.ManualEntry;
            StreamApiDataSource = "Default";
            StreamApiConfiguration = "";
            // With "*" as the regex, the empty configuration name and Live mode in place, a fresh
            // recorder fails ValidateConfiguration until a configuration name is set.
            SessionIdentifierRegex = "*";
            RecorderMode = RecorderMode.Live;
            SessionDetails = SessionDetailsConstants.DefaultSessionDetails;
        }

        private void SubscribeToRecorderModuleEvents()
        {
            // Attached by the start task only after a successful initialisation, and detached
            // again in StopRecorderModule.
            sqlRaceRecorder.SessionStarted += OnRecordingStarted;
            sqlRaceRecorder.SessionEnded += OnRecordingStopped;
        }

        private void UnsubscribeFromRecorderModuleEvents()
        {
            sqlRaceRecorder.SessionStarted -= OnRecordingStarted;
            sqlRaceRecorder.SessionEnded -= OnRecordingStopped;
        }
        #endregion
    }
}
