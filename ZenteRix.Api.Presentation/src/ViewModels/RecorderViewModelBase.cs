using System.Reactive.Disposables;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// Base of the recorders' editor view models: the recorder, its name, state and auto-record setting, refreshed
    /// when the recorder's state changes; the derived view model follows its recorder's own events between
    /// <see cref="SubscribeToRecorderEvents"/> and <see cref="UnsubscribeFromRecorderEvents"/>.
    /// </summary>
    public abstract class RecorderViewModelBase : DisposableBindableBase
    {
        private bool refreshing;

        protected RecorderViewModelBase(ISignalBus signalBus, ILogger logger, IRecorder recorder,
            ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel, IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            SignalBus = signalBus;
            Logger = logger;
            Recorder = recorder;
            SqlRaceConfigurationViewModel = sqlRaceConfigurationViewModel;
            DispatcherSchedulerProvider = dispatcherSchedulerProvider;
            // The editor's SQL Race settings start on the recorder's own; what the user chooses there goes to the recorder.
            sqlRaceConfigurationViewModel.Init(recorder.DbEngine, recorder.DataSource, false, false, null);
            sqlRaceConfigurationViewModel.PropertyChanged += (sender, e) => SaveSqlRaceConfig();
            StartRecordingCommand = new DelegateCommand(Recorder.StartRecording, () => ManualStartRecordEnabled);
            StopRecordingCommand = new DelegateCommand(Recorder.StopRecording, () => ManualStopRecordEnabled);
            UpdateManualStartRecordEnabled();
            UpdateManualStopRecordEnabled();
            Disposables.Add(signalBus.Subscribe<RecorderStateChanged>(signal =>
            {
                if (signal.Recorder == Recorder)
                {
                    RefreshRecorderDetails();
                }
            }));
            // Starting and stopping by hand follow the recorder's state and its initialisation; the commands are told on the UI thread.
            Disposables.Add(signalBus.Subscribe<RecorderStateChanged>(signal =>
            {
                if (signal.Recorder == Recorder)
                {
                    UpdateManualStartRecordEnabled();
                    UpdateManualStopRecordEnabled();
                }
            }, dispatcherSchedulerProvider.Dispatcher));
            Disposables.Add(signalBus.Subscribe<RecorderInitialised>(signal =>
            {
                if (signal.Recorder == Recorder)
                {
                    UpdateManualStartRecordEnabled();
                    UpdateManualStopRecordEnabled();
                }
            }, dispatcherSchedulerProvider.Dispatcher));
            SubscribeToRecorderEvents();
        }

        public IRecorder Recorder { get; }

        public string RecorderNameText => Recorder.Name;

        public RecorderState RecorderState => Recorder.RecorderState;

        public AtlasColor RecorderColor => Recorder.RecorderColor;

        /// <summary>
        /// Whether the recorder's session becomes the set's primary session.
        /// </summary>
        public bool PromoteToPrimary => Recorder.PromoteToPrimary;

        /// <summary>
        /// Whether the recorder is initialised.
        /// </summary>
        public bool IsInitialised => Recorder.IsInitialised;

        public virtual bool AutoRecordEnabled
        {
            get => Recorder.AutoRecordEnabled;
            set
            {
                if (Recorder.AutoRecordEnabled != value)
                {
                    Recorder.AutoRecordEnabled = value;
                    OnPropertyChanged(nameof(AutoRecordEnabled));
                }
            }
        }

        /// <summary>
        /// Whether the recorder's session may be loaded as a session of the program (recording or not: a recording
        /// recorder's session loads live); a recorder that makes no single session says no.
        /// </summary>
        public virtual bool CanRecorderBeLoadedAsSession => true;

        /// <summary>
        /// Whether the user may start the recorder by hand now: it records by hand and is idle, and the view model is not
        /// rebuilding its lists.
        /// </summary>
        public bool ManualStartRecordEnabled { get; private set; }

        /// <summary>
        /// Whether the user may stop the recorder by hand now: it records by hand and is recording.
        /// </summary>
        public bool ManualStopRecordEnabled { get; private set; }

        /// <summary>
        /// Starts the recorder by hand (enabled by <see cref="ManualStartRecordEnabled"/>).
        /// </summary>
        public DelegateCommand StartRecordingCommand { get; }

        /// <summary>
        /// Stops the recorder by hand (enabled by <see cref="ManualStopRecordEnabled"/>).
        /// </summary>
        public DelegateCommand StopRecordingCommand { get; }

        /// <summary>
        /// True while the view model rebuilds its lists.
        /// </summary>
        public bool Refreshing
        {
            get => refreshing;
            set
            {
                if (refreshing != value)
                {
                    refreshing = value;
                    OnPropertyChanged(nameof(Refreshing));
                }
            }
        }

        /// <summary>
        /// Keeps the recorder at the level too.
        /// </summary>
        public void AddPersistenceLevel(PersistenceLevel persistenceLevel)
        {
            Recorder.AddPersistenceLevel(persistenceLevel);
        }

        /// <summary>
        /// No longer keeps the recorder at the level.
        /// </summary>
        public void RemovePersistenceLevel(PersistenceLevel persistenceLevel)
        {
            Recorder.RemovePersistenceLevel(persistenceLevel);
        }

        protected ISignalBus SignalBus { get; }

        protected ILogger Logger { get; }

        /// <summary>
        /// The recorder's SQL Race settings (database engine and data source) shown in its editor.
        /// </summary>
        public ISqlRaceConfigurationViewModel SqlRaceConfigurationViewModel { get; }

        protected IDispatcherSchedulerProvider DispatcherSchedulerProvider { get; }

        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        /// <summary>
        /// Gives the recorder the engine and data source of its SQL Race settings and its SQL Race connection as it is
        /// now, before a change that starts or stops what it records.
        /// </summary>
        protected void SaveSqlRaceConfig()
        {
            if (Recorder is RecorderBase recorder)
            {
                recorder.DbEngine = SqlRaceConfigurationViewModel.DbEngine;
                recorder.DataSource = SqlRaceConfigurationViewModel.DataSource;
            }

            Recorder.SetSQLRaceConnectionString();
        }

        /// <summary>
        /// Tells bindings that the recorder's state (and what follows from it) changed.
        /// </summary>
        protected void NotifyRecorderStateChanged()
        {
            OnPropertyChanged(nameof(RecorderState));
            OnPropertyChanged(nameof(AutoRecordEnabled));
            OnPropertyChanged(nameof(CanRecorderBeLoadedAsSession));
        }

        /// <summary>
        /// Works out <see cref="ManualStartRecordEnabled"/> again and tells bindings.
        /// </summary>
        protected void UpdateManualStartRecordEnabled()
        {
            ManualStartRecordEnabled = Recorder.ManualRecordAvailable && Recorder.IsIdle && !Refreshing;
            OnPropertyChanged(nameof(ManualStartRecordEnabled));
            StartRecordingCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Works out <see cref="ManualStopRecordEnabled"/> again and tells bindings.
        /// </summary>
        protected void UpdateManualStopRecordEnabled()
        {
            ManualStopRecordEnabled = Recorder.ManualRecordAvailable && Recorder.IsRecording;
            OnPropertyChanged(nameof(ManualStopRecordEnabled));
            StopRecordingCommand.RaiseCanExecuteChanged();
        }

        protected abstract void RefreshRecorderDetails();

        protected abstract void SubscribeToRecorderEvents();

        protected abstract void UnsubscribeFromRecorderEvents();

        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromRecorderEvents();
            Disposables.Dispose();
            base.OnDisposeManagedResources();
        }
    }
}
