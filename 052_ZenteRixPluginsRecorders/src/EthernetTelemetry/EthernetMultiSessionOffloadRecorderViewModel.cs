/*
 * Drives the multi-session offload view. It shows the recorder's session list, lets the user
 * select, clear or hide offloaded sessions, and asks the recorder for sessions on a new thread.
 * Results come back as a SessionsToOffloadUpdated signal, which is handled on the dispatcher.
 * While the recorder is recording, a background loop polls progress for the selected sessions once
 * a second. The cancellation token source field is shared by that loop, the status handler and the
 * unsubscribe path, and each start of recording replaces it.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.EthernetTelemetry.Models;
using ZenteRix.Plugins.Recorders.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    internal sealed class EthernetMultiSessionOffloadRecorderViewModel : EthernetRecorderViewModelBase
    {
        #region Fields

        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private bool canModifySessions;
        private bool isBusy;
        private IEthernetMultiSessionOffloadRecorder msoRecorder;
        private bool offloadedSessionsHidden;
        /// <summary>
        /// Cancelled when recording stops or events are dropped; each start of recording polls on
        /// a fresh one.
        /// </summary>
        private CancellationTokenSource progressCancellationToken;
        private bool recordingStarted;

        #endregion Fields

        #region Constructors

        public EthernetMultiSessionOffloadRecorderViewModel(ISignalBus signalBus, IRecorder recorder, IViewFactory viewFactory, IViewRegistry viewRegistry, IDialogProvider dialogProvider, 
            IDispatcherSchedulerProvider schedulerProvider, ILogger logger, ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel)
            : base(signalBus, recorder, viewFactory, viewRegistry, logger, sqlRaceConfigurationViewModel, schedulerProvider)
        {
            // Created before any handler can run, because the constructor may start polling on it
            // further down.
            progressCancellationToken = new CancellationTokenSource();
            this.schedulerProvider = schedulerProvider;

            SelectAllSessionsCommand = new DelegateCommand(SelectAllSessions);
            ClearAllSessionsCommand = new DelegateCommand(ClearAllSessions);
            HideOffloadedSessionsCommand = new DelegateCommand(HideOffloadedSessions);
            QuerySessionsCommand = new DelegateCommand(QuerySessions);
            SignalBus.Subscribe<OffloadSessionSelected>(HandleOffloadSessionSelected);
            SignalBus.Subscribe<SessionsToOffloadUpdated>(HandleSessionsToOffload);
            // These handlers are detached again in UnsubscribeFromRecorderEvents.
            MultiSessionOffloadRecorder.RecorderStatusChanged += HandleRecorderStatusChanged;
            MultiSessionOffloadRecorder.RecorderSettingChanged += HandleRecorderSettingChanged;
            // Sessions can be edited only while the recorder is not recording.
            CanModifySessions = !MultiSessionOffloadRecorder.IsRecording;
            if (Sessions.Any() && MultiSessionOffloadRecorder.IsRecording)
            {
                // This means that when a recording starts and then the app is unexpectedly closed, the recorder will restart the offload upload progress if it has the recorder opened.
                recordingStarted = true;
                // QueryProgress polls on whichever source the field holds at the moment it runs.
                Task.Factory.StartNew(QueryProgress, progressCancellationToken.Token);
            }
            // Sessions only reads the recorder's list, so the view is told to read it now.
            OnPropertyChanged(nameof(Sessions));
        }

        #endregion Constructors

        #region Properties

        public bool CanModifySessions
        {
            get => canModifySessions;
            set => SetProperty(ref canModifySessions, value);
        }

        public override bool CanRecorderBeLoadedAsSession => false;

        public ICommand ClearAllSessionsCommand { get; }

        public ICommand HideOffloadedSessionsCommand { get; }

        /// <summary>
        /// The text names the action the next click performs, based on the current hidden flag.
        /// </summary>
        public string HideShowButtonText => offloadedSessionsHidden ? "Show Offloaded" : "Hide Offloaded";

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        /// <summary>
        /// Casts Recorder once and caches the result; if the cast gives null, it is tried again on
        /// each access.
        /// </summary>
        private IEthernetMultiSessionOffloadRecorder MultiSessionOffloadRecorder => msoRecorder ?? (msoRecorder = Recorder as IEthernetMultiSessionOffloadRecorder);

        public ICommand QuerySessionsCommand { get; }

        public ICommand SelectAllSessionsCommand { get; }

        /// <summary>
        /// No copy is made: this is the adapter's list, so a new query changes what this returns,
        /// and the view needs a property change to rebind.
        /// </summary>
        public IList<OffloadSession> Sessions => MultiSessionOffloadRecorder.Sessions;

        #endregion Properties

        #region Methods

        protected override void UnsubscribeFromRecorderEvents()
        {
            base.UnsubscribeFromRecorderEvents();

            // Stops any running progress loop before the recorder events are dropped.
            progressCancellationToken.Cancel();
            MultiSessionOffloadRecorder.RecorderStatusChanged -= HandleRecorderStatusChanged;
            MultiSessionOffloadRecorder.RecorderSettingChanged -= HandleRecorderSettingChanged;
        }
        
        private void ClearAllSessions()
        {
            foreach (var session in Sessions)
            {
                session.IsSelected = false;
            }
        }

        /// <summary>
        /// Finds the session by units, type and id; progress for a session that is no longer in the
        /// list is dropped.
        /// </summary>
        private void HandleOffloadProgress(int progress, string units, string type, ushort sessionId)
        {
            var offloadSession = Sessions.FirstOrDefault(s => s.Units == units && s.Type == type && s.SessionId == sessionId);
            if(offloadSession != null)
            {
                offloadSession.OffloadProgress = progress;
            }
        }

        private void HandleOffloadSessionSelected(OffloadSessionSelected offloadSessionSelected)
        {
            // Passes the checkbox state down to the recorder, so the offload uses the same
            // selection.
            MultiSessionOffloadRecorder.UpdateOffloadSessionSelectedState(offloadSessionSelected.Data.Type, offloadSessionSelected.Data.Units, offloadSessionSelected.Data.SessionId, offloadSessionSelected.Data.IsSelected);
        }

        /// <summary>
        /// Any setting change refreshes all ten availability and enabled properties, whichever
        /// setting actually changed.
        /// </summary>
        private void HandleRecorderSettingChanged(object sender, Api.ValueChangedEventArgs<string> e)
        {
            OnPropertyChanged(nameof(ExportConfigAsTextAvailable));
            OnPropertyChanged(nameof(ExportConfigAsTextEnabled));
            OnPropertyChanged(nameof(EventsAvailable));
            OnPropertyChanged(nameof(EventsEnabled));
            OnPropertyChanged(nameof(ExportMFilesAvailable));
            OnPropertyChanged(nameof(ExportMFilesEnabled));
            OnPropertyChanged(nameof(DataVersionsAvailable));
            OnPropertyChanged(nameof(DataVersionsEnabled));
            OnPropertyChanged(nameof(RowDataAvailable));
            OnPropertyChanged(nameof(RowDataEnabled));
        }

        private void HandleRecorderStatusChanged(object sender, Api.ValueChangedEventArgs<DataSourceState> e)
        {
            if (e.NewValue == DataSourceState.Recording)
            {
                recordingStarted = true;
                // Each start of recording launches its own polling loop on a fresh token.
                progressCancellationToken.Cancel();
                var cts = new CancellationTokenSource();
                progressCancellationToken = cts;
                // The loop is given the local source, not the field, so it keeps watching its own
                // token after the field is replaced.
                Task.Factory.StartNew(() => PollProgress(cts), cts.Token);
            }
            else if(recordingStarted){
                progressCancellationToken.Cancel();
                recordingStarted = false;
            }
            // Recording locks editing; every other state, stopped included, unlocks it and marks
            // each session as having no upload in progress.
            CanModifySessions = e.NewValue != DataSourceState.Recording;

            foreach (var session in Sessions)
            {
                session.NoUploadInProgress = CanModifySessions;
            }
        }

        private void HandleSessionsToOffload(SessionsToOffloadUpdated sessionsToOffloadUpdated)
        {
            // The signal bus is shared, so updates carrying another recorder's name are ignored.
            if(sessionsToOffloadUpdated.RecorderName == RecorderNameText)
            {
                // Runs on the dispatcher because the signal can arrive on the thread QuerySessions
                // used, and the work changes bound properties.
                Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
                {
                    // New sessions start with nothing selected, and the busy and editing flags set
                    // by QuerySessions are undone.
                    ClearAllSessions();
                    IsBusy = false;
                    CanModifySessions = true;
                    OnPropertyChanged(nameof(Sessions));
                });
            }
        }

        private void HideOffloadedSessions()
        {
            foreach (var session in Sessions)
            {
                // When hidden, every session is shown again; otherwise only sessions not yet
                // offloaded stay visible. The flag flips after the loop, and the button text
                // follows it.
                if (offloadedSessionsHidden)
                {
                    session.ShowSession = true;
                }
                else
                {
                    session.ShowSession = !session.IsOffloaded;
                }
            }
            offloadedSessionsHidden = !offloadedSessionsHidden;
            OnPropertyChanged(nameof(HideShowButtonText));
        }

        private void QueryProgress()
        {
            PollProgress(progressCancellationToken);
        }

        /// <summary>
        /// Each pass asks the recorder for progress only on selected sessions still under 100
        /// percent, then waits one second. Cancellation is checked once per pass, so a stop can
        /// take up to a second to take effect. At the end, a new source is swapped in only if the
        /// field still holds this loop's own source, so a newer source from a later recording start
        /// is left in place.
        /// </summary>
        private void PollProgress(CancellationTokenSource cts)
        {
            while (!cts.IsCancellationRequested)
            {
                foreach (var session in Sessions)
                {
                    if (session.IsSelected && session.OffloadProgress < 100)
                    {
                        var progress = MultiSessionOffloadRecorder.GetProgressInfo(session.Units, session.Type, session.SessionId);
                        HandleOffloadProgress(progress, session.Units, session.Type, session.SessionId);
                    }
                }
                Thread.Sleep(1000);
            }
            // Once the loop is cancelled recreate the token source so it can listen for a new recording session
            Interlocked.CompareExchange(ref progressCancellationToken, new CancellationTokenSource(), cts);
        }

        /// <summary>
        /// IsBusy and CanModifySessions stay set until HandleSessionsToOffload clears them; the
        /// recorder query runs on a new thread, off the dispatcher.
        /// </summary>
        private void QuerySessions()
        {
            IsBusy = true;
            CanModifySessions = false;
            Scheduler.Schedule(schedulerProvider.NewThread, () => MultiSessionOffloadRecorder.GetSessionsToOffload(RecorderNameText));
        }

        private void SelectAllSessions()
        {
            foreach (var session in Sessions)
            {
                session.IsSelected = true;
            }
        }

        #endregion Methods
    }
}
