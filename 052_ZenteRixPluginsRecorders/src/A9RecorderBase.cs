/*
 * Implements a recorder on top of an A9 recorder adapter. SetRecorder supplies the adapter and
 * applies the stored missing-config warning setting, and it must run before Initialise, which
 * subscribes to the adapter's events on the task pool and then marks the recorder initialised.
 * Adapter events are turned into log entries, status-bar messages, bus signals and dialogs, and
 * every dialog is shown through the dispatcher scheduler. Missing-config and missing-PGV popups
 * are tracked by id in a concurrent dictionary, so that each popup sends exactly one answer back
 * to the adapter. Disposal first tries to stop recording, then detaches the handlers, destroys the
 * data recorder only if the stop succeeded, and finally disposes the adapter.
 */
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Plugins.Recorders.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using SELNEVO.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Scheduler = System.Reactive.Concurrency.Scheduler;
using ZenteRix.Api.Signals;

namespace ZenteRix.Plugins.Recorders
{
    internal class A9RecorderBase : RecorderBase, IA9Recorder
    {
        /// <summary>
        /// Label passed to the manual message box for the button that asks the recorder to retry
        /// the missing config.
        /// </summary>
        private const string MissingConfigRetryActionButtonName = "Yes";

        private readonly IDialogProvider dialogProvider;
        private readonly ILegacyConfigurationService legacyConfigurationService;
        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

        /// <summary>
        /// Holds the last value the adapter accepted; a rejected set leaves it unchanged.
        /// </summary>
        private bool autoRecordEnabled;
        private string sessionIdentifierText;
        /// <summary>
        /// Copied from the legacy setting in SetRecorder; when it is false, missing-config and PGV
        /// events only log and post status messages without showing popups.
        /// </summary>
        private bool warnOnMissingConfig;
        /// <summary>
        /// Open popups keyed by config or PGV id. Config ids and PGV ids share this single key
        /// space; an entry exists only while its popup is waiting for an answer.
        /// </summary>
        private readonly ConcurrentDictionary<uint, IWindow> missingConfigAndPgvMessageBoxes = new ConcurrentDictionary<uint, IWindow>();

        public A9RecorderBase(ILogger logger, IRecorderBaseDependencies recorderBaseDependencies, IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IDialogProvider dialogProvider, ILegacyConfigurationService legacyConfigurationService) : base(logger, recorderBaseDependencies)
        {
            this.logger = logger;
            this.dialogProvider = dialogProvider;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.legacyConfigurationService = legacyConfigurationService;

        }

        public override bool AutoRecordAvailable
        {
            // Reports false until the scheduled Initialise work has run, even if the adapter would
            // already allow auto-record.
            get { return IsInitialised && RecorderAdapter.AutoRecordAvailable; }
        }

        public override bool AutoRecordEnabled
        {
            get { return autoRecordEnabled; }
            // Only enabling runs ValidateConfiguration; disabling goes straight to the adapter.
            // Because of the short-circuit, a failed validation never reaches the adapter, and the
            // field and notification change only when the adapter returns true.
            set
            {
                var success = true;
                if (value)
                {
                    success = ValidateConfiguration();
                }

                if (success && RecorderAdapter.SetAutoRecordEnabled(value))
                {
                    autoRecordEnabled = value;
                    NotifyRecorderSettingChanged(nameof(AutoRecordEnabled));
                }
            }
        }

        public override bool Enabled { get; set; }

        public override bool IsIdle
        {
            // Idle covers both LCT states; note that IsBusy also counts LCTIdle as busy.
            get { return RecorderState == RecorderState.LCTActive || RecorderState == RecorderState.LCTIdle; }
        }

        public override bool IsRecording
        {
            get { return RecorderState == RecorderState.ManualRecording || RecorderState == RecorderState.AutoRecording; }
        }

        public override bool ManualRecordAvailable
        {
            get
            {
                return true;
            }
        }

        public IA9RecorderAdapter RecorderAdapter { get; private set; }

        public override string SessionIdentifierText
        {
            get { return sessionIdentifierText; }
            // Pushes the new text to the adapter before notifying listeners, so they read a value
            // the adapter already has.
            set
            {
                sessionIdentifierText = value;
                RecorderAdapter.SetSessionIdentifier(sessionIdentifierText); 
                NotifyRecorderSettingChanged(nameof(SessionIdentifierText));
            }
        }

        public override SessionKey SessionKey
        {
            get { return RecorderAdapter.SessionKey; }
        }

        public void DeleteSessionDetail(string sessionDetailName)
        {
            RecorderAdapter.DeleteSessionDetail(sessionDetailName);
            NotifyRecorderSettingChanged("DeleteSessionDetail");
        }

        public SessionDetailsSource GetCurrentSessionDetailsSource()
        {
            return RecorderAdapter.GetCurrentSessionDetailsSource();
        }

        /// <summary>
        /// Builds a fresh list on each call, copying name, value and fixed flag from the adapter's
        /// details and marking each one as unmodified; it is empty when the adapter returns no
        /// details.
        /// </summary>
        public IList<SessionDetail> GetSessionDetails()
        {
            var sessionDetailsfromInterface = new List<SessionDetail>();

            foreach (var sessionDetail in RecorderAdapter.GetSessionDetails())
            {
                sessionDetailsfromInterface.Add(new SessionDetail()
                {
                    SessionDetailName = sessionDetail.DetailName,
                    SessionDetailValue = sessionDetail.DetailValue,
                    IsFixedDetail = sessionDetail.IsFixedDetail,
                    IsModified = false,
                });
            }

            return sessionDetailsfromInterface;
        }

        public void SetSessionDetail(string sessionDetailName, string sessionDetailValue)
        {
            RecorderAdapter.SetSessionDetail(sessionDetailName, sessionDetailValue);
            NotifyRecorderSettingChanged("SetSessionDetail");
        }

        public void UpdateSessionDetailsSource(SessionDetailsSource updatedSessionDetailsSource)
        {
            RecorderAdapter.UpdateSessionDetailsSource(updatedSessionDetailsSource);
            NotifyRecorderSettingChanged("UpdateSessionDetailsSource");
        }

        public override IDictionary<string, string> GetSettings()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The subscriptions and the default identifier are applied later on the task pool, so
        /// IsInitialised and AutoRecordAvailable stay false for a short time after this returns.
        /// RecorderAdapter must already be set by SetRecorder when the scheduled action runs.
        /// </summary>
        public override void Initialise()
        {
            logger.Trace("A9RecorderBase Recorder '{0}': Initialise", InstanceIdentifier);

            Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, new Action(() =>
            {
                RecorderAdapter.OnStatusChanged += OnRecorderStateChanged;
                RecorderAdapter.OnPGVMissing += OnRecorderPGVMissing;
                RecorderAdapter.OnConfigMissing += OnRecorderConfigMissing;
                RecorderAdapter.OnMissingConfigFound += OnRecorderMissingConfigFound;
                RecorderAdapter.OnUnitLoggingQuestion += OnUnitLoggingQuestion;
                RecorderAdapter.OnPGVLoaded += OnRecorderPGVLoaded;
                RecorderAdapter.OnMissingPUL += OnRecorderMissingPUL;
                RecorderAdapter.OnRecorderFeedback += HandleOnRecorderFeedback;
                RecorderAdapter.OnOffloadProgressChanged += OnOffloadProgressChanged;
                // Assigning through the property also sends the identifier to the adapter and
                // raises a setting-changed notification.
                SessionIdentifierText = PresentationResources.DefaultSessionIdentifierFormat;
                IsInitialised = true;
            }));
        }

        /// <summary>
        /// Reads the warn flag from the legacy configuration, with true as the default passed, and
        /// applies it as the adapter's default missing-config answer (true gives ALWAYS, false
        /// gives IGNORE). It also sets unit-logging to ALWAYS.
        /// </summary>
        public void SetRecorder(IA9RecorderAdapter recorderAdapter)
        {
            RecorderAdapter = recorderAdapter;
            legacyConfigurationService.GetValue("ATLAS\\9.0\\AdvRecSettings",
                            "WarnMissingConfig",
                            out bool warn,
                            defaultValue: true);

            SetDefaultMissingConfigResponse(warn);
            RecorderAdapter.SetDefaultUnitLoggingResponse();
        }

        /// <summary>
        /// The export folder is applied after the connection; with the base adapter,
        /// SetExportFolder does nothing and returns true.
        /// </summary>
        public override void SetSQLRaceConnectionString()
        {
            RecorderAdapter.SetSQLRaceConnection(InstanceIdentifier, DbEngine, DataSource, GetConnectionIdentifierForRecorders(), GetSQLRaceConnectionString(), DeleteRecordedSessionOnClose);
            NotifyRecorderSettingChanged("SetSQLRaceConnectionString");
            RecorderAdapter.SetExportFolder(ExportFolder);
        }

        public override void StartRecording()
        {
            if (!IsRecording)
            {
                logger.Trace("A9RecorderBase Recorder '{0}': Start Recording", Name);
                RecorderAdapter.StartRecording();
            }
        }

        /// <summary>
        /// The base stop logic always runs; the adapter is asked to stop only while the state is
        /// manual or auto recording.
        /// </summary>
        public override void StopRecording()
        {
            base.StopRecording();
            if (IsRecording)
            {
                logger.Trace("A9RecorderBase Recorder '{0}': Stop Recording", Name);
                RecorderAdapter.StopRecording();
            }
        }

        public override bool ValidateConfiguration()
        {
            return true;
        }

        /// <summary>
        /// Unlike StopRecording, this turns auto-record off and calls the adapter's stop without
        /// checking the current state.
        /// </summary>
        protected override void ForceStopRecorder()
        {
            RecorderAdapter.SetAutoRecordEnabled(false);
            RecorderAdapter.StopRecording();
        }

        /// <summary>
        /// Busy means recording, stopping, or in the LCTIdle state; LCTActive alone does not count
        /// as busy.
        /// </summary>
        protected override bool IsBusy()
        {
            return IsRecording || IsRecordStopInProgress() || RecorderState == RecorderState.LCTIdle;
        }

        protected override bool IsRecordStopInProgress()
        {
            return RecorderAdapter.IsRecordStopInProgress();
        }

        /// <summary>
        /// A timeout of 60 is passed to StopAndWait only when recording or auto-record is on. If
        /// that stop fails, the data recorder is left in place and an error is logged, but the
        /// adapter is still disposed.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            logger.Trace("A9RecorderBase Recorder '{0}': Disposing", Name);
            var success = true;
            if (IsRecording || AutoRecordEnabled)
            {
                success = ShutdownRecording(60);
            }

            RecorderAdapter.OnStatusChanged -= OnRecorderStateChanged;
            RecorderAdapter.OnPGVMissing -= OnRecorderPGVMissing;
            RecorderAdapter.OnPGVLoaded -= OnRecorderPGVLoaded;
            RecorderAdapter.OnMissingPUL -= OnRecorderMissingPUL;
            RecorderAdapter.OnUnitLoggingQuestion -= OnUnitLoggingQuestion;
            RecorderAdapter.OnConfigMissing -= OnRecorderConfigMissing;
            RecorderAdapter.OnMissingConfigFound -= OnRecorderMissingConfigFound;
            RecorderAdapter.OnRecorderFeedback -= HandleOnRecorderFeedback;
            RecorderAdapter.OnOffloadProgressChanged -= OnOffloadProgressChanged;

            if (success)
            {
                RecorderAdapter.DestroyDataRecorder();
            }
            else
            {
                logger.Error("A9Recorder Base Recorder '{0}': Unable to destroy recorder due to timeout", Name);
            }

            base.OnDisposeManagedResources();
            RecorderAdapter.Dispose();
        }

        /// <summary>
        /// The old state is captured before it is overwritten so that the notification carries both
        /// states. The live-session subscription is made on every change that lands in a recording
        /// state.
        /// </summary>
        protected virtual void OnRecorderStateChanged(object sender, RecordStateChangeEventArgs eventArgs)
        {
            var oldState = RecorderState;
            RecorderState = eventArgs.State;
            logger.Trace("A9RecorderBase Recorder '{0}' state changed:{1}", Name, RecorderState);
            if (IsRecording)
            {
                SubscribeToLiveSessionUpdateEvent();
            }

            NotifyRecorderStateChanged(oldState, RecorderState);
            NotifyRecorderStatusChanged(RecorderState.GetRecorderDataSourceState());
        }

        /// <summary>
        /// Returns true immediately when not busy; otherwise it returns whatever StopAndWait
        /// reports within the timeout.
        /// </summary>
        protected override bool ShutdownRecording(int timeout)
        {
            SignalBus.SendStatusMessage(String.Format("Shutting down A9RecorderBase Recorder '{0}'", Name), StatusMessageState.Success);

            logger.Trace("A9RecorderBase Recorder '{0}': Terminating Recording", Name);
            if (IsBusy() && !base.StopAndWait(timeout))
            {
                logger.Error("Unable to terminate A9RecorderBase Recorder '{0}' before application shutdown due.", Name);
                return false;
            }

            return true;
        }

        internal void SetDefaultMissingConfigResponse(bool warn)
        {
            warnOnMissingConfig = warn;
            RecorderAdapter.SetDefaultMissingConfigResponse(warnOnMissingConfig);
        }

        /// <summary>
        /// The message goes to the log and the status bar at once, while the OK box is deferred to
        /// the dispatcher so that it runs on the UI thread.
        /// </summary>
        private void HandleOnRecorderFeedback(object sender, string message)
        {
            logger.Information(message);
            SignalBus.SendStatusMessage(message);
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, new Action(() =>
            {
                dialogProvider.ShowOkMessageBox(message);
            }));
        }

        /// <summary>
        /// A nonzero percentage replaces the text, so 40 shows "Upload 40% complete ", while 0
        /// shows the adapter's own message. The bus signal always carries the original message.
        /// </summary>
        private void OnOffloadProgressChanged(object sender, OffloadProgressEventArgs offloadProgressEventArgs)
        {
            var offloadProgressMessage = offloadProgressEventArgs.Message;
            if (offloadProgressEventArgs.Percentage != 0)
            {
                offloadProgressMessage = $"Upload {offloadProgressEventArgs.Percentage}% complete ";
            }
            SignalBus.SendStatusMessage($"{Name}: {offloadProgressMessage}", StatusMessageState.InProgress);
            SignalBus.Send(new RecorderOffloadProgress(this, offloadProgressEventArgs.Percentage, offloadProgressEventArgs.Message));

        }

        /// <summary>
        /// The id is formatted as hexadecimal, so config id 255 appears as "FF" in both the log
        /// text and the popup text.
        /// </summary>
        private void OnRecorderConfigMissing(object sender, uint configId)
        {
            string configMessage = Name + ": " + RecorderConstants.GetMissingConfigLogMessage(configId.ToString("X"));
            logger.Error(configMessage);
            SignalBus.SendStatusMessage(configMessage, StatusMessageState.Error);
            ShowMissingConfigOrPgvPopupIfRequired(configId, RecorderConstants.GetMissingConfigUserMessage(configId.ToString("X")));
        }

        /// <summary>
        /// Runs on the dispatcher and closes the popup tracked for this id, if there is one; it
        /// does nothing when no popup is open.
        /// </summary>
        private void OnRecorderMissingConfigFound(object sender, uint configId)
        {
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, new Action(() =>
            {
                if (missingConfigAndPgvMessageBoxes.TryGetValue(configId, out var window))
                {
                    window.Close();
                }
            }));
        }

        /// <summary>
        /// Missing PUL files only log and post an error status; no popup is shown for them.
        /// </summary>
        private void OnRecorderMissingPUL(object sender, string checkSum)
        {
            string pulMessage = Name + ": " + RecorderConstants.GetMissingPulFileUserMessage(checkSum);
            logger.Error(pulMessage);
            SignalBus.SendStatusMessage(pulMessage, StatusMessageState.Error);
        }

        private void OnRecorderPGVLoaded(object sender, string pgvDescription)
        {
            string pgvLogMessage = Name + ": " + pgvDescription;
            logger.Information(pgvLogMessage);
            SignalBus.SendStatusMessage(pgvLogMessage);
        }

        /// <summary>
        /// Uses the PGV id as the popup key, which shares the dictionary with config ids.
        /// </summary>
        private void OnRecorderPGVMissing(object sender, MissingPgvEventArgs pgvEventArgs)
        {
            string pgvMessage = Name + ": " + RecorderConstants.GetMissingPGVLogMessage(pgvEventArgs.Description);
            logger.Error(pgvMessage);
            SignalBus.SendStatusMessage(pgvMessage, StatusMessageState.Error);
            ShowMissingConfigOrPgvPopupIfRequired(pgvEventArgs.Id, RecorderConstants.GetMissingPGVUserMessage(pgvEventArgs.Description));
        }

        /// <summary>
        /// The Yes/No answer is sent to the adapter from the dispatcher: Yes maps to
        /// UNITLOGGING_RESPONSE, and any other result maps to the enum default.
        /// </summary>
        private void OnUnitLoggingQuestion(object sender, string message)
        {
            logger.Information(message);
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, new Action(() =>
            {
                var result = dialogProvider.ShowYesNoMessageBox(message);
                RecorderAdapter.SetUnitLoggingResponse(result == DialogResult.Yes);
            }));
        }

        /// <summary>
        /// The existence check runs on the calling thread, but the window is created and added on
        /// the dispatcher. Both the retry action and the Closed handler call TryRemove first, so
        /// whichever happens first sends the only answer: retry for the button, ignore for a close.
        /// </summary>
        private void ShowMissingConfigOrPgvPopupIfRequired(uint id, string dialogMessage)
        {
            if (warnOnMissingConfig && !missingConfigAndPgvMessageBoxes.TryGetValue(id, out _))
            {
                Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
                {
                    Action ignoreMissingConfigAndWaitForConfigInsertion = () =>
                    {
                        if (missingConfigAndPgvMessageBoxes.TryRemove(id, out _))
                        {
                            RecorderAdapter.SetMissingConfigResponse(id, retry: true);
                        }
                    };
                    var window = dialogProvider.ShowManualMessageBox(dialogMessage, ignoreMissingConfigAndWaitForConfigInsertion, MissingConfigRetryActionButtonName);
                    // Registering the window lets OnRecorderMissingConfigFound close it later, and
                    // lets later events for the same id skip opening a duplicate popup.
                    missingConfigAndPgvMessageBoxes.TryAdd(id, window);
                    window.Closed += IgnoreMissingConfig;

                    // Removes the entry in case the popup is closed
                    void IgnoreMissingConfig(object s, EventArgs args)
                    {
                        if (missingConfigAndPgvMessageBoxes.TryRemove(id, out _))
                        {
                            RecorderAdapter.SetMissingConfigResponse(id, retry: false);
                            // The handler detaches itself only after it has removed the entry;
                            // once the retry button has already answered, it finds nothing to
                            // remove and sends nothing.
                            window.Closed -= IgnoreMissingConfig;
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Carries the PGV configuration id together with its description from the adapter to the
    /// recorder.
    /// </summary>
    internal sealed class MissingPgvEventArgs : EventArgs
    {
        public MissingPgvEventArgs(uint id, string message)
        {
            this.Id = id;
            this.Description = message;
        }

        public string Description { get; private set; }
        public uint Id { get; private set; }
    }

    /// <summary>
    /// Carries the offload percentage and message; a percentage of 0 makes the recorder show the
    /// message text instead of a percentage.
    /// </summary>
    internal sealed class OffloadProgressEventArgs : EventArgs
    {
        public OffloadProgressEventArgs(int percentage, string message)
        {
            this.Percentage = percentage;
            this.Message = message;
        }

        public int Percentage { get; private set; }
        public string Message { get; private set; }
    }
}
