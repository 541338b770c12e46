using System.Reactive.Disposables;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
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
        protected RecorderViewModelBase(ISignalBus signalBus, ILogger logger, IRecorder recorder,
            ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel, IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            SignalBus = signalBus;
            Logger = logger;
            Recorder = recorder;
            SqlRaceConfigurationViewModel = sqlRaceConfigurationViewModel;
            DispatcherSchedulerProvider = dispatcherSchedulerProvider;
            Disposables.Add(signalBus.Subscribe<RecorderStateChanged>(signal =>
            {
                if (signal.Recorder == Recorder)
                {
                    RefreshRecorderDetails();
                }
            }));
            SubscribeToRecorderEvents();
        }

        public IRecorder Recorder { get; }

        public string RecorderNameText => Recorder.Name;

        public RecorderState RecorderState => Recorder.RecorderState;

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
        /// Whether the recorder's session may be loaded as a session of the program.
        /// </summary>
        public virtual bool CanRecorderBeLoadedAsSession => !Recorder.IsRecording;

        protected ISignalBus SignalBus { get; }

        protected ILogger Logger { get; }

        protected ISqlRaceConfigurationViewModel SqlRaceConfigurationViewModel { get; }

        protected IDispatcherSchedulerProvider DispatcherSchedulerProvider { get; }

        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        /// <summary>
        /// Tells bindings that the recorder's state (and what follows from it) changed.
        /// </summary>
        protected void NotifyRecorderStateChanged()
        {
            OnPropertyChanged(nameof(RecorderState));
            OnPropertyChanged(nameof(AutoRecordEnabled));
            OnPropertyChanged(nameof(CanRecorderBeLoadedAsSession));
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
