/*
 * Records the selected USB logger bin files, one after another, into SQL Race sessions. Initialise
 * runs on the task pool: it applies default settings, builds the recording module and lists the
 * bin files found in the configured folder. StartRecording validates the settings, takes a
 * snapshot of the selected files and runs RecordAllFiles on a background task. RecordAllFiles
 * waits until any earlier module has finished terminating, rebuilds and starts the module inside a
 * ServiceHost, then reads each file and polls once a second until the state returns to Idle. The
 * SQL Race SessionEnded handler sets that Idle state, and after the last file it also stops the
 * module. The host's TerminationComplete handler clears recorderModuleStarted, which lets the next
 * run begin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Plugins.Recorders.Common.Helpers;
using ZenteRix.Plugins.USBLoggerRecorder.Properties;
using SELNEVO.Core;
using MELRONIX.DataPlatforms.USB.Logger.Recorder;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.QuadDecoder.Core.Configs;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Core;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Configs;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.USBLoggerRecorder.Recorder
{
    internal sealed class UsbLoggerRecorder : RecorderBase, IUsbLoggerRecorder
    {
        /// <summary>
        /// The Guid under which the plugin registers both this recorder and its editor.
        /// </summary>
        internal static readonly Guid UniqueGuid = new Guid("D188CB7B-4773-48A1-986D-8EF9ACEB5687");

        private readonly IUsbLoggerRecorderFactory usbLoggerRecorderFactory;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly ILegacyConfigurationService legacyConfigurationService;
        private readonly IRecorderConfigurationService recorderConfigurationService;
        private readonly ILogger secu4Logger;

        private readonly IFileSystemProvider fileSystemProvider;
        private readonly IDialogProvider dialogProvider;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

        /// <summary>
        /// Holds (session key, hex id) pairs so that a failed CFG or PGV raises only one error
        /// dialog per session. The sets are kept separately: CFG ids are formatted to eight hex
        /// digits and PGV ids to four.
        /// </summary>
        private readonly HashSet<(string sessionKey, string id)> errorMessageShown = new HashSet<(string, string)>();

        /// <summary>
        /// Both counters are reset in StartRecording. filesRecorded is incremented before each file
        /// is read, so SessionEnded can tell when the last selected file has finished.
        /// </summary>
        private int totalFilesToRecord;

        private int filesRecorded;

        private SessionKey sessionKey = SessionKey.Empty;
        private MELRONIX.DataPlatforms.Core.ServiceHost serviceHost;
        private MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction.IUsbLoggerRecorder usbLoggerRecorder;
        private CancellationTokenProvider recordingModuleCancellationTokenProvider;
        private CancellationTokenSource pluginCancellationTokenSource;
        /// <summary>
        /// Set true only at the end of StartRecorderModule and cleared only in
        /// ServiceHost_TerminationComplete. RecordAllFiles waits on it, and StopRecorderModule and
        /// Dispose check it.
        /// </summary>
        private bool recorderModuleStarted;
        private Task recordingTask;
        /// <summary>
        /// The name of the file being read. It is used in the progress text and in the progress
        /// event.
        /// </summary>
        private string currentFileName = "";

        public UsbLoggerRecorder(
            ISecuLoggerToAtlasLogger logger,
            IRecorderBaseDependencies recorderBaseDependencies,
            IUsbLoggerRecorderFactory usbLoggerRecorderFactory,
            ISchedulerProvider schedulerProvider,
            ILegacyConfigurationService legacyConfigurationService,
            IFileSystemProvider fileSystemProvider,
            IDialogProvider dialogProvider,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider) : base(logger.AtlasLogger, recorderBaseDependencies)
        {
            this.recorderConfigurationService = recorderBaseDependencies.RecorderConfigurationService;
            this.usbLoggerRecorderFactory = usbLoggerRecorderFactory;
            this.schedulerProvider = schedulerProvider;
            this.legacyConfigurationService = legacyConfigurationService;
            this.secu4Logger = logger;
            this.fileSystemProvider = fileSystemProvider;
            this.dialogProvider = dialogProvider;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;

            // This source is replaced in StartRecording once it has been cancelled, so that each
            // run gets a token that is not already cancelled.
            this.pluginCancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Only manual recording is offered: auto record is reported as unavailable while manual
        /// record is available.
        /// </summary>
        public override bool AutoRecordAvailable => false;

        public override bool AutoRecordEnabled { get; set; }

        public override bool Enabled { get; set; }

        public override bool IsIdle => RecorderState == RecorderState.Idle;

        public override bool IsRecording => RecorderState == RecorderState.Recording;

        public override bool ManualRecordAvailable => true;

        public override string SessionIdentifierText { get; set; }

        public override SessionKey SessionKey => this.sessionKey;

        public SessionDetailsSource SessionDetailsSource { get; set; }

        public IList<SessionDetail> SessionDetails { get; set; } = SessionDetailsConstants.DefaultSessionDetails;

        public string UsbLoggerBinFolderPaths { get; set; }

        public bool AppendUsbLogFileNameToSession { get; set; }

        public IList<UsbLogBinFileInfo> UsbLogBinFileInfos { get; private set; } = new List<UsbLogBinFileInfo>();

        public event EventHandler<UsbLogBinFileProcessingProgressEventArgs> BinFileProcessingProgressUpdated;

        /// <summary>
        /// Every value is stored as a string. Session details are stored as an XML string, and
        /// enums and bools through ToString. SetSettings reads back the folder path, session
        /// identifier, session details, details source and append flag under the same keys. The two
        /// delete and export flags are written here but are not read in this class's SetSettings,
        /// which passes the whole dictionary on to the base afterwards.
        /// </summary>
        public override IDictionary<string, string> GetSettings()
        {
            return new Dictionary<string, string>
            {
                { Resources.UsbLoggerBinFilePathSetting, UsbLoggerBinFolderPaths},
                { Resources.SessionIdentifierSetting, SessionIdentifierText},
                { "SessionDetails", SessionDetailHelper.ConvertSessionDetailsToXmlString(SessionDetails)},
                { "SessionDetailsSource", SessionDetailsSource.ToString()},
                { "DeleteSessionOnClose", DeleteRecordedSessionOnClose.ToString()},
                { "AutoExportSessionsEnabled", AutoExportSessionsEnabled.ToString()},
                { Resources.AppendUsbLogFileNameToSessionSetting, AppendUsbLogFileNameToSession.ToString()}
            };
        }

        public override void Initialise()
        {
            // The work is scheduled on the task pool, and IsInitialised is set only after all
            // three steps have completed. Because SetDefaultSettings resets the folder path to an
            // empty string, the refresh in this sequence ends with an empty file list.
            Scheduler.Schedule(schedulerProvider.TaskPool, () =>
            {
                SetDefaultSettings();
                CreateRecorderModule();
                RefreshUsbLogBinFilesList();
                IsInitialised = true;

            });
        }

        public override void SetSettings(IDictionary<string, string> recorderSettings)
        {
            // Each key is optional. A missing key, or a value that fails Enum.TryParse or
            // bool.TryParse, leaves the current property value as it is.
            if (recorderSettings.TryGetValue(Resources.UsbLoggerBinFilePathSetting, out var usbLoggerBinFolderPaths))
            {
                UsbLoggerBinFolderPaths = usbLoggerBinFolderPaths;
            }

            if (recorderSettings.TryGetValue(Resources.SessionIdentifierSetting, out var sessionIdentifier))
            {
                SessionIdentifierText = sessionIdentifier;
            }

            if (recorderSettings.TryGetValue("SessionDetails", out string sessionDetails))
            {
                SessionDetails = SessionDetailHelper.ConvertXmlStringToSessionDetails(sessionDetails);
            }

            if (recorderSettings.TryGetValue("SessionDetailsSource", out string sessionDetailsSourceString) &&
                Enum.TryParse(sessionDetailsSourceString, out SessionDetailsSource sessionDetailsSource))
            {
                SessionDetailsSource = sessionDetailsSource;
            }

            if (recorderSettings.TryGetValue(Resources.AppendUsbLogFileNameToSessionSetting, out string appendUsbLogFileNameToSessionString) &&
                bool.TryParse(appendUsbLogFileNameToSessionString, out bool appendUsbLogFileNameToSession))
            {
                AppendUsbLogFileNameToSession = appendUsbLogFileNameToSession;
            }

            base.SetSettings(recorderSettings);
        }

        public override void SetSQLRaceConnectionString()
        {
            // Registers the SQL Race connection details for this recorder instance, including
            // whether to delete the recorded session on close, and then raises a settings-changed
            // notification.
            recorderConfigurationService.AddConfiguration(InstanceIdentifier, DbEngine, DataSource, GetConnectionIdentifierForRecorders(),
                    GetSQLRaceConnectionString(), DeleteRecordedSessionOnClose);

            NotifyRecorderSettingChanged("SetSQLRaceConnectionString");
        }

        public override void StartRecording()
        {
            // A repeated start while already recording is ignored.
            if (RecorderState == RecorderState.Recording)
            {
                return;
            }

            if (!ValidateConfiguration())
            {
                ShowErrorDialog("No Bin File path is selected.");
                return;
            }

            // ForceStopRecorder and Dispose cancel this source. A cancelled token would make
            // Task.Run skip the work, so a fresh source is made here.
            if (pluginCancellationTokenSource.IsCancellationRequested)
            {
                pluginCancellationTokenSource.Dispose();
                pluginCancellationTokenSource = new CancellationTokenSource();
            }

            // ToList takes a snapshot of the selection, so selection changes made after the start
            // do not alter this run. For example, with three files ticked, totalFilesToRecord is
            // 3.
            var usbLogFilesToRecord = UsbLogBinFileInfos.Where(x => x.IsSelected).ToList();
            totalFilesToRecord = usbLogFilesToRecord.Count;
            filesRecorded = 0;

            recordingTask = Task.Run(() =>
            {
                RecordAllFiles(usbLogFilesToRecord, pluginCancellationTokenSource.Token);
            }, pluginCancellationTokenSource.Token);
        }

        public override void StopRecording()
        {
            // The base stop runs first. ForceStopRecorder then sets the state to Idle and cancels
            // the background run.
            base.StopRecording();
            ForceStopRecorder();
        }

        public override bool ValidateConfiguration()
        {
            // All three conditions must hold: a non-blank folder path, at least one selected file,
            // and a non-blank SQL Race connection string. StartRecording shows the same error
            // message whichever condition fails.
            return !string.IsNullOrWhiteSpace(UsbLoggerBinFolderPaths) &&
                   UsbLogBinFileInfos.Any(x => x.IsSelected == true) &&
                   !string.IsNullOrWhiteSpace(GetSQLRaceConnectionString());
        }

        public void RefreshUsbLogBinFilesList()
        {
            // The existing list is cleared before the path is checked, so a blank path leaves it
            // empty.
            UsbLogBinFileInfos.Clear();
            if (string.IsNullOrWhiteSpace(UsbLoggerBinFolderPaths))
            {
                return;
            }
            // Only the top folder is searched, for names ending in the resource-defined extension.
            // Each file found is added as an unselected entry with 0% progress and its progress
            // hidden.
            var files = fileSystemProvider.GetFilesInFolder(UsbLoggerBinFolderPaths, $"*{Resources.UsbLogFileExtension}", SearchOption.TopDirectoryOnly).ToList();
            foreach (var file in files)
            {
                UsbLogBinFileInfos.Add(new UsbLogBinFileInfo
                {
                    FileName = fileSystemProvider.GetFileNameWithExtension(file),
                    FilePath = file,
                    IsProgressVisible = false,
                    IsSelected = false,
                    ProgressPercentage = 0
                }
                    );
            }
        }

        protected override void ForceStopRecorder()
        {
            // The state is set to Idle first, which also releases the wait loop in RecordAllFiles.
            // The cancel and module stop happen only once a recording task has been created.
            OnRecorderStateChange(RecorderState.Idle);
            if (recordingTask == null)
            {
                return;
            }

            pluginCancellationTokenSource.Cancel();
            StopRecorderModule();
        }

        protected override bool IsBusy()
        {
            return RecorderState == RecorderState.Recording;
        }

        protected override bool IsRecordStopInProgress()
        {
            return IsRecording;
        }

        protected override bool ShutdownRecording(int timeout)
        {
            // Reports success straight away. The host is stopped on a background task by
            // StopRecorderModule, so the timeout is not waited on.
            ForceStopRecorder();
            return true;
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            // Managed resources are released only when called from Dispose, not from a finalizer.
            if (!isDisposing)
                return;

            pluginCancellationTokenSource.Cancel();
            // Task.Dispose throws unless the task has completed, so a task that is still running
            // is left as it is.
            if (recordingTask != null && recordingTask.IsCompleted)
            {
                recordingTask.Dispose();
            }
            // While the module is running, the host is terminated asynchronously and still holds
            // the token provider. In that case, disposal is deferred to TerminationComplete using
            // this captured reference, which later reassignment of the field cannot affect.
            var moduleCancellationTokenProvider = recordingModuleCancellationTokenProvider;
            var disposeProviderOnTermination = recorderModuleStarted && serviceHost != null;
            if (disposeProviderOnTermination)
            {
                serviceHost.TerminationComplete += (sender, e) => moduleCancellationTokenProvider?.Dispose();
            }
            StopRecorderModule();
            // Without a running host there is nothing to wait for, so the provider is disposed
            // immediately. The null-conditional call covers the case where no module was ever
            // started.
            if (!disposeProviderOnTermination)
            {
                moduleCancellationTokenProvider?.Dispose();
            }
            pluginCancellationTokenSource.Dispose();
        }

        /// <summary>
        /// Called once the host has started. TerminationComplete is attached here but detached by
        /// its own handler, which is why UnsubscribeFromEvents does not touch it. ProgressUpdater
        /// may be null, so progress is forwarded only when one exists.
        /// </summary>
        private void SubscribeToEvents()
        {
            if (usbLoggerRecorder == null)
            {
                return;
            }
            usbLoggerRecorder.CfgProcessingFailed += UsbLoggerRecorder_CfgProcessingFailed;
            usbLoggerRecorder.PgvProcessingFailed += UsbLoggerRecorder_PgvProcessingFailed;
            usbLoggerRecorder.SqlRaceRecorder.SessionStarted += SqlRaceRecorder_SessionStarted;
            usbLoggerRecorder.SqlRaceRecorder.SessionEnded += SqlRaceRecorder_SessionEnded;
            serviceHost.TerminationComplete += ServiceHost_TerminationComplete;
            if (usbLoggerRecorder.ProgressUpdater != null)
            {
                usbLoggerRecorder.ProgressUpdater.ProgressPercentageUpdated += ProgressUpdater_ProgressPercentageChanged;
            }
        }

        /// <summary>
        /// The mirror of SubscribeToEvents, called from the termination handler. It detaches the
        /// recorder, SQL Race and progress handlers.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            if (usbLoggerRecorder == null)
            {
                return;
            }
            usbLoggerRecorder.CfgProcessingFailed -= UsbLoggerRecorder_CfgProcessingFailed;
            usbLoggerRecorder.PgvProcessingFailed -= UsbLoggerRecorder_PgvProcessingFailed;
            usbLoggerRecorder.SqlRaceRecorder.SessionEnded -= SqlRaceRecorder_SessionEnded;
            usbLoggerRecorder.SqlRaceRecorder.SessionStarted -= SqlRaceRecorder_SessionStarted;
            if (usbLoggerRecorder.ProgressUpdater != null)
            {
                usbLoggerRecorder.ProgressUpdater.ProgressPercentageUpdated -= ProgressUpdater_ProgressPercentageChanged;
            }
        }

        private void UsbLoggerRecorder_PgvProcessingFailed(object sender, MELRONIX.DataPlatforms.Contracts.Specification.Entities.SessionPgvProcessingFailedEventArgs e)
        {
            // The id is formatted as four upper-case hex digits. For example, PgvId 26 gives
            // "001A", which serves both as the deduplication key and as the text of the message.
            var id = $"{e.PgvId:X4}";
            ShowErrorDialogOnce(e.SessionKey, id, "Failed to process PGV " + id + " due to " + e.ErrorMessage );
        }

        private void UsbLoggerRecorder_CfgProcessingFailed(object sender, MELRONIX.DataPlatforms.Contracts.Specification.Entities.SessionCfgProcessingFailedEventArgs e)
        {
            // CFG ids are padded to eight hex digits, so ConfigId 255 gives "000000FF".
            var id = $"{e.ConfigId:X8}";
            ShowErrorDialogOnce(e.SessionKey, id, "Failed to process CFG " + id + " due to " + e.ErrorMessage);
        }

        private void ShowErrorDialog(string message)
        {
            // The dialog is marshalled onto the dispatcher because callers run on task-pool
            // threads or in module event handlers.
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                dialogProvider.ShowErrorMessageBox(message, "USB Logger Recorder Error", null);
            });
        }
        private void ShowErrorDialogOnce(string errorSessionKey, string id, string message)
        {
            // If a dialog for this session and id pair has already been scheduled, the failure is
            // not shown again. The pair is recorded right after scheduling.
            if (errorMessageShown.Any(x => x.sessionKey == errorSessionKey && x.id == id))
            {
                return;
            }

            ShowErrorDialog(message);
            errorMessageShown.Add((errorSessionKey, id));
        }

        private void SetDefaultSettings()
        {
            SessionDetailsSource = SessionDetailsSource.SessionDetailsControl;
            SessionIdentifierText = PresentationResources.DefaultSessionIdentifierFormat;
            SessionDetails = SessionDetailsConstants.DefaultSessionDetails;
            UsbLoggerBinFolderPaths = "";
            // The file list is replaced with a new instance rather than cleared.
            // AppendUsbLogFileNameToSession defaults to true.
            UsbLogBinFileInfos = new List<UsbLogBinFileInfo>();
            AppendUsbLogFileNameToSession = true;
        }

        private void RecordAllFiles(IEnumerable<UsbLogBinFileInfo> files, CancellationToken cancellationToken)
        {
            // A module from an earlier run may still be terminating; wait for it before replacing it.
            while (recorderModuleStarted)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                // If cancellation arrives during the delay, Wait(cancellationToken) throws
                // OperationCanceledException. This ends the method without reaching the checks.
                Task.Delay(1000, cancellationToken).Wait(cancellationToken);
            }

            // The module is rebuilt for every run, so changes to the settings or connection string
            // made since Initialise take effect.
            CreateRecorderModule();
            StartRecorderModule();

            foreach (var file in files)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                // The counter is incremented before reading. With two files, SessionEnded sees 1
                // of 2 after the first file and keeps the module running, then sees 2 of 2 after
                // the second file and stops it.
                filesRecorded++;
                // Setting the state to Recording before ReadFile ensures that the wait below runs
                // until the SessionEnded handler sets it back to Idle.
                OnRecorderStateChange(RecorderState.Recording);
                currentFileName = file.FileName;
                SendOffloadProgress(0);
                usbLoggerRecorder.UsbLogFileReader.ReadFile(cancellationToken, file.FilePath);
                // Polls once a second until the file's session has ended. The break leaves only
                // this wait; the outer check then stops the loop over the files.
                while (RecorderState != RecorderState.Idle)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    Task.Delay(1000, cancellationToken).Wait(cancellationToken);
                }
            }
        }

        private void CreateRecorderModule()
        {
            // Four writing units and four processing units are used, with internal batch decoding.
            var processingConfig = new ProcessingConfig(numberWritingUnit: 4, numberProcessingUnit: 4, batchingLevel: BatchDecodingLevel.Internal);
            // Session detail names become dictionary keys, so a duplicate name makes ToDictionary
            // throw ArgumentException.
            var sqlRaceWriteConfig = new WritingConfig(GetSQLRaceConnectionString(), AppendUsbLogFileNameToSession, SessionIdentifierText, true,
                SessionDetails.ToDictionary(x => x.SessionDetailName, x => x.SessionDetailValue));

            // Each of the three preference values is a semicolon-separated folder list, split into
            // arrays. The config and PGV folders go to EssentialsConfig and the RDA folders to
            // RdaConfig.
            legacyConfigurationService.GetValue("ATLAS\\9.0\\Preferences", Recorders.Common.Properties.Resources.Atlas9ConfigFolder, out var cfgFolderPath);
            legacyConfigurationService.GetValue("ATLAS\\9.0\\Preferences", Recorders.Common.Properties.Resources.Atlas9ParameterUnlockListDir, out var rdaFoldersString);
            legacyConfigurationService.GetValue("ATLAS\\9.0\\Preferences", Recorders.Common.Properties.Resources.Atlas9SystemMonitor7BaseFolder, out var pgvFoldersString);

            var essentialsConfig = new EssentialsConfig(cfgFolderPath.Split(';'), pgvFoldersString.Split(';'));

            var rdaConfig = new RdaConfig(rdaFoldersString.Split(';'));
            var reaDConfig = new UsbLoggerReaderConfig("", "usb_logger", false, 10, 5, 10, 5);
            // The module is only built here. It is started separately by StartRecorderModule.
            usbLoggerRecorder = usbLoggerRecorderFactory.Create(reaDConfig, processingConfig, rdaConfig, essentialsConfig, sqlRaceWriteConfig, false);
        }

        private void StartRecorderModule()
        {
            // If the module is already running, or none has been built, nothing is started.
            if (recorderModuleStarted)
            {
                return;
            }

            if (usbLoggerRecorder == null)
            {
                return;
            }

            var serviceRepository = new ServiceRepository();

            // The token provider from the previous run is disposed before a new one is given to
            // the new host.
            recordingModuleCancellationTokenProvider?.Dispose();
            recordingModuleCancellationTokenProvider = new CancellationTokenProvider();

            serviceHost = new MELRONIX.DataPlatforms.Core.ServiceHost(secu4Logger, recordingModuleCancellationTokenProvider, serviceRepository);

            // The recorder must be in the repository before InitiateAll and StartAll, so the host
            // initiates and starts it.
            serviceRepository.Add(usbLoggerRecorder);

            serviceHost.InitiateAll();
            serviceHost.StartAll();

            SubscribeToEvents();
            // The flag is set only after the host has started and the handlers are attached.
            recorderModuleStarted = true;
        }

        private void ProgressUpdater_ProgressPercentageChanged(object sender, int e)
        {
            SendOffloadProgress(e);
        }

        /// <summary>
        /// The last step of the termination sequence. The handler detaches itself, drops the other
        /// handlers and clears the started flag, which lets a waiting RecordAllFiles build a new
        /// module.
        /// </summary>
        private void ServiceHost_TerminationComplete(object sender, DateTime e)
        {
            serviceHost.TerminationComplete -= ServiceHost_TerminationComplete;
            UnsubscribeFromEvents();
            recorderModuleStarted = false;
        }

        private void SendOffloadProgress(int percentage)
        {
            // Each update runs on its own task and is not awaited, so updates may arrive out of
            // order. The signal text reads, for example, "Processing 2 of 3 files. Currently
            // processing file a.bin. 40% processed.", and the file event is raised after the
            // signal has been sent.
            Task.Run(async () =>
            {
                await SignalBus.SendAsync(new RecorderOffloadProgress(this, percentage, $"Processing {filesRecorded} of {totalFilesToRecord} files. Currently processing file {currentFileName}. {percentage}% processed."));
                BinFileProcessingProgressUpdated?.Invoke(this, new UsbLogBinFileProcessingProgressEventArgs(currentFileName, percentage));
            });
        }

        private void StopRecorderModule()
        {
            if (!recorderModuleStarted)
            {
                return;
            }

            if (serviceHost == null)
            {
                return;
            }

            // StopAll and Terminate run on a background task, so the caller is not blocked, even
            // when that caller is one of the module's own event handlers. recorderModuleStarted
            // stays true until TerminationComplete fires.
            Task.Run(() =>
            {
                serviceHost.StopAll();
                serviceHost.Terminate();
            });
        }

        private void SqlRaceRecorder_SessionEnded(object sender, EventArgs e)
        {
            // The module is stopped only after the last selected file's session has ended. Earlier
            // files keep it running for the next read.
            if (filesRecorded == totalFilesToRecord)
            {
                StopRecorderModule();
            }
            // Setting the state to Idle here is the signal that releases the per-file wait in
            // RecordAllFiles.
            base.StopRecording();
            OnRecorderStateChange(RecorderState.Idle);
        }

        private void SqlRaceRecorder_SessionStarted(object sender, EventArgs e)
        {
            // The new session's key is taken from the SQL Race recorder, the base class subscribes
            // to live session updates, and the state becomes Recording.
            this.sessionKey = usbLoggerRecorder.SqlRaceRecorder.CurrentSessionKey;
            base.SubscribeToLiveSessionUpdateEvent();

            OnRecorderStateChange(RecorderState.Recording);
        }

        private void OnRecorderStateChange(RecorderState recorderState)
        {
            var previousState = RecorderState;

            // Setting the state it already has does nothing, so repeated calls such as Recording
            // per file and on SessionStarted raise no duplicate notifications.
            if (previousState == recorderState)
            {
                return;
            }

            RecorderState = recorderState;
            // The state change is reported first, then the data source status derived from the new
            // state.
            NotifyRecorderStateChanged(previousState, recorderState);
            base.NotifyRecorderStatusChanged(RecorderState.GetRecorderDataSourceState());
        }
    }
}
