/*
 * Drives a status bar: each status message signal from the bus sets the text, timestamp, command
 * and a brush for its state, and a timer later puts the bar back to "Ready". Error-state messages
 * are also queued on the UI dispatcher into a capped list, and the list's count and flag are
 * refreshed together. Recorder added and removed signals keep a sorted list of recorder item view
 * models in step, also on the dispatcher. The three bus subscriptions last until the object is
 * disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows.Input;
using System.Windows.Media;
using System.Timers;

using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Status;
using ZenteRix.Host;
using ZenteRix.Api.Signals;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Interfaces.Presentation;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Host.ViewModels
{
    internal class AtlasStatusBarViewModel : DisposableBindableBase, IAtlasStatusBarViewModel
    {
        /// <summary>
        /// Time in milliseconds before the bar returns to Ready; 8000 ms is 8 seconds.
        /// </summary>
        public const int DefaultStatusBarTimeout = 8000;

        public AtlasStatusBarViewModel(ISignalBus signalBus, ILogger logger, IDispatcherSchedulerProvider schedulerProvider, IDialogProvider dialogProvider, IRecorderEditorService recorderEditorService, IRecordersService recordersService, IRecordersMappingManager recordersMappingManager, ISessionService sessionService, IComponentResolver componentResolver, IStatusBarFactory statusBarFactory)
        {
            StatusBarTimeOut = DefaultStatusBarTimeout;
            // AutoReset is true, but the Elapsed handler stops the timer, so each restart gives
            // one reset. Interval is copied from StatusBarTimeOut only here, so setting that
            // property later does not change the timer.
            resetTimer = new Timer()
            {
                Interval = StatusBarTimeOut,
                AutoReset = true
            };

            this.signalBus = signalBus;
            this.logger = logger;
            this.recorderEditorService = recorderEditorService;
            this.schedulerProvider = schedulerProvider;
            this.dialogProvider = dialogProvider;
            this.recordersService = recordersService;
            this.recordersMappingManager = recordersMappingManager;
            this.sessionService = sessionService;
            this.componentResolver = componentResolver;
            this.statusBarFactory = statusBarFactory;

            // The subscriptions are gathered in signals so that OnDisposeManagedResources can end
            // all three with one call.
            signals.Add(signalBus.Subscribe<Api.Signals.StatusMessage>(HandleStatusMessageSignal));
            signals.Add(signalBus.Subscribe<RecorderAdded>(HandleRecorderAdded));
            signals.Add(signalBus.Subscribe<RecorderRemoved>(HandleRecorderRemoved));

            ApplicationStateColor = colorsByStatusMessageState[StatusMessageState.Ready];
            ErrorsAndWarnings = new ObservableCollection<IStatusMessageDetails>();
            registeredRecorders = new List<RecorderItemViewModel>();

            // Restores the Ready brush and text but leaves ErrorsAndWarnings alone, so collected
            // errors outlive the reset. RefreshErrors then republishes the flag and the count.
            resetTimer.Elapsed += (sender, args) =>
            {
                ApplicationStateColor = colorsByStatusMessageState[StatusMessageState.Ready];
                StatusMessage = "Ready";
                resetTimer.Stop();
                RefreshErrors();
            };
            // The timer stays idle until the first status message starts it.
            resetTimer.Stop();

            // The views are built once, and ToList enumerates the factory's sequence a single time
            // into a read-only list.
            CreateStatusBarViews();
        }

        private void CreateStatusBarViews()
        {
            this.StatusBarViews = this.statusBarFactory.CreateViews().ToList().AsReadOnly();
        }

        public SolidColorBrush ApplicationStateColor
        {
            get { return applicationStateColor; }
            set { SetProperty(ref applicationStateColor, value); }
        }

        public ICommand ClearErrorsCommand
        {
            get
            {
                // The command is created on first read and the same instance is returned
                // afterwards.
                return clearErrorsCommand ?? (clearErrorsCommand = new DelegateCommand(() =>
                {
                    ErrorsAndWarnings.Clear();
                    RefreshErrors();
                }));
            }

        }

        /// <summary>
        /// This has no backing field, so RefreshErrors raises its change notification by name.
        /// </summary>
        public int ErrorCount
        {
            get
            {
                return ErrorsAndWarnings.Count;
            }
        }

        public ObservableCollection<IStatusMessageDetails> ErrorsAndWarnings { get; }

        public bool HasErrors
        {
            get { return hasErrors; }
            set { SetProperty(ref hasErrors, value); }
        }

        public IList<RecorderItemViewModel> RegisteredRecorders
        {
            get { return registeredRecorders; }
            private set { SetProperty(ref registeredRecorders, value); }
        }

        public int StatusBarTimeOut { get; set; }

        public string StatusDateTime
        {
            get { return statusDateTime; }
            set { SetProperty(ref statusDateTime, value); }
        }

        public string StatusMessage
        {
            get { return statusMessage; }
            set { SetProperty(ref statusMessage, value); }
        }

        public ICommand StatusMessageCommand
        {
            get { return statusMessageCommand; }
            set { SetProperty(ref statusMessageCommand, value); }
        }

        public IReadOnlyList<IView> StatusBarViews { get; set; }

        protected override void OnDisposeManagedResources()
        {
            signals.Dispose();
        }

        /// <summary>
        /// The message's state must be one of the four keys in colorsByStatusMessageState,
        /// otherwise the indexer lookup throws.
        /// </summary>
        private void HandleStatusMessageSignal(Api.Signals.StatusMessage signal)
        {
            StatusMessage = signal.Data.Text;
            // "G" gives the general date and time pattern of the current culture.
            StatusDateTime = signal.Data.StatusDateTime.ToString("G");
            StatusMessageCommand = signal.Data.Command;
            ApplicationStateColor = colorsByStatusMessageState[signal.Data.State];

            // Stopping before starting restarts the countdown, so the reset comes StatusBarTimeOut
            // after the latest message. For example, messages at 0 s and 5 s give a reset at 13 s.
            resetTimer.Stop();
            resetTimer.Start();

            // Only Error-state messages enter the list; Warning and the other states change only
            // the bar itself.
            if (signal.Data.State == StatusMessageState.Error)
            {
                schedulerProvider.Dispatcher.Schedule(() =>
                {
                    // This caps the list at 20. When it is full, the oldest entry at index 0 is
                    // dropped first, so a 21st error removes the first one and the count stays at
                    // 20.
                    if (ErrorsAndWarnings.Count == 20)
                    {
                        ErrorsAndWarnings.RemoveAt(0);
                    }

                    ErrorsAndWarnings.Add(signal.Data);

                    RefreshErrors();
                });
            }
        }

        private void HandleRecorderAdded(RecorderAdded payload)
        {
            // Make sure this occurs at a time when the UI dispatcher is available.
            schedulerProvider.Dispatcher.Schedule(() =>
            {
                // Matching on the instance identifier turns a repeated added signal for the same
                // recorder into a no-op.
                if (!RegisteredRecorders.Any(r => r.RecorderViewModelBase.Recorder.InstanceIdentifier == payload.Recorder.InstanceIdentifier))
                {
                    var recorderItemViewModel = new RecorderItemViewModel(recorderEditorService, recordersMappingManager, payload.Recorder, sessionService, dialogProvider, componentResolver.Resolve<IViewService>(), logger, signalBus);
                    RegisteredRecorders.Add(recorderItemViewModel);
                    // The list is re-sorted by Model.Index, highest first (indices 1, 3, 2 become
                    // 3, 2, 1). Assigning the new list through the setter gives SetProperty a new
                    // reference, unlike the in-place Add above.
                    RegisteredRecorders = RegisteredRecorders.OrderByDescending(r => r.Model.Index).ToList();
                }
            });
        }

        private void HandleRecorderRemoved(RecorderRemoved payload)
        {
            // Make sure this occurs at a time when the UI dispatcher is available.
            schedulerProvider.Dispatcher.Schedule(() =>
            {
                // When no item matches the identifier, the signal does nothing.
                var recorderItemViewModelToRemove = RegisteredRecorders.FirstOrDefault(r => r.Model.InstanceIdentifier == payload.Recorder.InstanceIdentifier);
                if (recorderItemViewModelToRemove != null)
                {
                    RegisteredRecorders.Remove(recorderItemViewModelToRemove);
                    // Copying into a new list makes the setter see a changed reference after the
                    // in-place Remove.
                    RegisteredRecorders = RegisteredRecorders.ToList();
                    // The item is disposed only after it has left the list that views bind to.
                    recorderItemViewModelToRemove.Dispose();
                }
            });
        }

        /// <summary>
        /// Called after every change to ErrorsAndWarnings and after each timer reset, so HasErrors
        /// and ErrorCount change together.
        /// </summary>
        private void RefreshErrors()
        {
            HasErrors = ErrorsAndWarnings.Any();
            OnPropertyChanged(nameof(ErrorCount));
        }

        /// <summary>
        /// One brush per message state. Every state passed to the indexer lookups above must appear
        /// here.
        /// </summary>
        private readonly IDictionary<StatusMessageState, SolidColorBrush> colorsByStatusMessageState = new Dictionary<StatusMessageState, SolidColorBrush>
        {
            { StatusMessageState.Ready, new SolidColorBrush(Color.FromRgb(0x01, 0x77, 0xCE)) },
            { StatusMessageState.Ok, new SolidColorBrush(Color.FromRgb(0x0E, 0x63, 0x9C)) },
            { StatusMessageState.Warning, new SolidColorBrush(Color.FromRgb(0xCA, 0x51, 0x00)) },
            { StatusMessageState.Error, new SolidColorBrush(Color.FromRgb(0xFF, 0x00, 0x00)) }
        };

        private SolidColorBrush applicationStateColor;
        private DelegateCommand clearErrorsCommand;
        private bool hasErrors;
        private IList<RecorderItemViewModel> registeredRecorders;
        private string statusDateTime;
        private string statusMessage;
        private ICommand statusMessageCommand;

        private readonly CompositeDisposable signals = new CompositeDisposable();
        private readonly ISignalBus signalBus;
        private readonly ILogger logger;
        private readonly IRecorderEditorService recorderEditorService;
        private readonly IRecordersService recordersService;
        private readonly IRecordersMappingManager recordersMappingManager;
        private readonly ISessionService sessionService;
        private readonly IComponentResolver componentResolver;
        private readonly IStatusBarFactory statusBarFactory;
        private readonly Timer resetTimer;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly IDialogProvider dialogProvider;
    }
}
