/*
 * Drives the timeline view: it keeps a main canvas sized to the window and passes the drawing of
 * compare sets, session bars, lap markers and cursor positions to a CompareSetManager. Input
 * arrives from signal-bus messages (some handled on the dispatcher, some on the task pool),
 * keyboard shortcuts, session-service events, and events raised by each container and composite
 * session. Changes to a session's timebase, end time, laps, markers or compare mode do not redraw
 * at once. They enqueue a TimelineRefresh, which the update loop drains in Update, keeps only the
 * latest per session key, and flushes every half second of accumulated time. Subscriptions are
 * made in the constructor, on container add, on session load and during full synchronisation. They
 * are removed on container removal, on session unloading and on disposal, and most UI changes are
 * marshalled to the dispatcher with Scheduler.Schedule.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Signals.Messages;
using ZenteRix.Platform.Interfaces;
using ZenteRix.Plugins.Controls.Helpers;
using ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems;
using ZenteRix.Platform.Data;
using ZenteRix.Plugins.F1Timeline.Helpers;
using ZenteRix.Plugins.F1Timeline.Interfaces;
using ZenteRix.Plugins.F1Timeline.KeyHandling;
using ZenteRix.Plugins.F1Timeline.Signals;
using SELNEVO.Core;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    /// <summary>
    /// Implements IUpdateable so the registered update loop calls Update on each tick; that tick is
    /// where queued refresh signals are coalesced and flushed.
    /// </summary>
    internal class F1TimelineViewModel : ViewModelBase, IF1TimelineViewModel, IUpdateable
    {
        /// <summary>
        /// Batch size for dequeuing refresh signals, and also the size of the reusable buffer; a
        /// full batch means more may be waiting, so the drain loop goes round again.
        /// </summary>
        private const int NewSignalsCount = 16;
        /// <summary>
        /// Sampling window in milliseconds for OffsetChanged events; within each 50 ms window at
        /// most the latest offset event reaches the handler.
        /// </summary>
        private const int OffsetChangedThrottling = 50;

        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly CompareSetManager compareSetManager;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        /// <summary>
        /// Reused across ticks to avoid allocating per Update; only the first entries reported by
        /// Dequeue are valid, and the slots after them may still hold signals from an earlier
        /// batch.
        /// </summary>
        private readonly ISignal[] newSignals = new ISignal[NewSignalsCount];
        private readonly ITimebaseHelperAdapter timebaseHelperAdapter;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly ILogger logger;
        /// <summary>
        /// Latest TimelineRefresh per composite session key; repeated events for one session
        /// between flushes collapse to a single entry, so each session is refreshed at most once
        /// per flush.
        /// </summary>
        private readonly ConcurrentDictionary<CompositeSessionKey, TimelineRefresh> mostRecentTimelineUpdateSignal;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly ISignalQueue signalQueue;
        private readonly IUpdateLoop updateLoop;
        private readonly IXAxisMappingsController xAxisMappingsController;

        /// <summary>
        /// Taken from the compare-set manager in the constructor, so the view and the manager work
        /// on the same canvas; its Height is recomputed after every layout-changing update.
        /// </summary>
        private Canvas canvasMain;

        /// <summary>
        /// One sampled offset subscription per composite session key; it is replaced when a session
        /// is subscribed again and disposed when the session unloads or the view model
        /// unsubscribes.
        /// </summary>
        private readonly ConcurrentDictionary<CompositeSessionKey, IDisposable> offsetChangedSubscriptions =
            new ConcurrentDictionary<CompositeSessionKey, IDisposable>();
        /// <summary>
        /// Flush period for coalesced refreshes, set once to 0.5 s in the constructor;
        /// timeSinceLastUpdate accumulates elapsed ticks against it.
        /// </summary>
        private TimeSpan targetElapsedTime;
        private TimeSpan timeSinceLastUpdate;

        /// <summary>
        /// The order of steps matters: the compare-set manager must exist before the canvas is read
        /// from it; the signal queue is created before any session events that enqueue into it are
        /// subscribed; and registration with the update loop comes last, so Update never runs on
        /// half-built state.
        /// </summary>
        public F1TimelineViewModel(IKeyHandlingServiceFactory keyHandlingServiceFactory,
            IActiveDisplayManager activeDisplayManager, IUpdateLoop updateLoop,
            ITimelineViewModelServices services, ICStyleStringFormatConverter formatStringConverter,
            ISignalQueueFactory signalQueueFactory, ITimebaseHelperAdapter timebaseHelperAdapter)
        {
            FormatStringConverter = formatStringConverter;

            this.activeDisplayManager = activeDisplayManager;

            signalBus = services.SignalBus;
            logger = services.Logger;
            sessionService = services.SessionService;
            dispatcherSchedulerProvider = services.SchedulerProvider;
            this.updateLoop = updateLoop;
            xAxisMappingsController = services.XAxisMappingsController;
            this.timebaseHelperAdapter = timebaseHelperAdapter;

            // The key handling service is scoped to this view model's InstanceIdentifier and is
            // disposed in OnDisposeManagedResources.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);
            // The preview handler runs before the registered shortcuts and can suppress them, see
            // HandlePreviewKeyHandler.
            keyHandlingService.PreviewKeyHandler += HandlePreviewKeyHandler;

            compareSetManager = new CompareSetManager(services);

            mostRecentTimelineUpdateSignal = new ConcurrentDictionary<CompositeSessionKey, TimelineRefresh>();

            canvasMain = compareSetManager.GetMainCanvas();

            signalQueue = signalQueueFactory.Create();

            SubscribeToSignalsAndEvents();

            // Sizes the canvas from the main window width straight away, so the first layout does
            // not wait for a size-changed command.
            UpdateDisplayAreaWidth();

            InitialiseKeyboardShortcuts();

            // Containers and sessions that already exist in the session service are only drawn and
            // subscribed by PerformFullSynchronisation; otherwise only containers announced later
            // through CompositeSessionContainerAdded are picked up.
            if (compareSetManager.IsFullSynchronisationRequired())
            {
                PerformFullSynchronisation();
            }

            // Sets a 0.5 s flush period for UpdateDataRequests; this also resets the accumulated
            // time because the period changes from its default of zero.
            SetUpdateFrequencyHertz(TimeSpan.FromSeconds(0.5));

            // Sign up to the updating engine.
            this.updateLoop.Register(this, "Timeline");
        }

        /// <summary>
        /// Draining the queue first means refresh signals enqueued since the previous tick are
        /// included in a flush that happens on this same tick.
        /// </summary>
        public void Update (TimeSpan elapsedTime)
        {
            ProcessSignalQueue();
            UpdateDataRequests(elapsedTime);
        }

        /// <summary>
        /// Unregistering from the update loop first stops Update from running during teardown;
        /// signal-bus subscriptions are held in Disposables and are not removed here.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            updateLoop.Unregister(this);

            UnsubscribeFromEvents();
            keyHandlingService.Dispose();

            base.OnDisposeManagedResources();
        }

        #region Commands

        /// <summary>
        /// The window argument is ignored; the width is always re-read from the main window.
        /// </summary>
        private void ExecuteCommandSizeChanged(IWindow window)
        {
            UpdateDisplayAreaWidth();
        }

        public ICommand CommandSizeChanged { get; private set; }

        #endregion

        #region Event Handling

        /// <summary>
        /// Runs on the dispatcher: it finds the container whose InstanceIdentifier matches SetGuid
        /// and redraws each of its composite sessions. If no container matches, only the canvas
        /// height is recomputed.
        /// </summary>
        private void HandleCompareSetManagerCompareSetsCollapsed(object sender, CompareSetCollapsedEventArgs e)
        {
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                var compareSetConts = sessionService.CompositeSessionContainerControllers;
                var container =
                        compareSetConts.FirstOrDefault(csc => csc.InstanceIdentifier == e.SetGuid);

                if (container != null)
                {
                    foreach (var compositeSession in container.CompositeSessions)
                    {
                        RefreshSessionItems(compositeSession);
                    }
                }

                // recalculate height of timeline
                canvasMain.Height = compareSetManager.GetHeight(false);
            });
        }

        /// <summary>
        /// Static because it only inspects the sender; key presses that originate in a TextBox are
        /// marked suppressed, and key presses from any other sender pass through unchanged.
        /// </summary>
        private static void HandlePreviewKeyHandler(object sender, KeyInputInfo e)
        {
            // This will prevent cursor movement shortcuts from being triggered while the user is manually entering text into a timeline TextBox
            if (sender is TextBox)
            {
                e.IsSuppressed = true;
            }
        }

        /// <summary>
        /// Registers ten shortcuts; each one maps to the same private action that the matching bus
        /// signal uses, so a key press and a signal behave alike.
        /// </summary>
        private void InitialiseKeyboardShortcuts()
        {
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ZoomIn, HandleZoomIn, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ZoomOut, HandleZoomOut, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.NextLap, HandleMoveToNextLap, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.CursorLap, HandleMoveToCurrentLap, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.PreviousLap, HandleMoveToPreviousLap, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SessionStart, HandleMoveToSessionStart, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SessionEnd, HandleMoveToSessionEnd, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.FastestLap, HandleTimelineMoveToFastestLap, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.AllLaps, HandleSelectAllLaps, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.TimedLaps, HandleSelectTimedLaps, false);
        }

        /// <summary>
        /// Only TimelineRefresh signals are acted on, and other ids are ignored. AddOrUpdate
        /// overwrites, so three refreshes for session A and one for session B in the same tick
        /// leave two entries, each holding the latest signal for its key.
        /// </summary>
        private void ProcessSignal(ISignal signal)
        {
            if (signal.SignalId == SignalIds.TimelineRefreshId)
            {
                var signalRefresh = (TimelineRefresh)signal;
                mostRecentTimelineUpdateSignal.AddOrUpdate(signalRefresh.CompositeSessionController.Key, signalRefresh,
                    (key, oldValue) => signalRefresh);
            }
        }

        /// <summary>
        /// Dequeues in batches until a batch comes back short. For example, with 20 queued signals
        /// the first call returns 16 and the loop repeats, and the second returns 4 and the loop
        /// stops; with exactly 16 queued, a second call returns 0 and the loop stops.
        /// </summary>
        private void ProcessSignalQueue()
        {
            int signalCount;
            do
            {
                signalCount = signalQueue.Dequeue(newSignals, NewSignalsCount);
                for (var i = 0; i < signalCount; i++)
                {
                    var signal = newSignals[i];
                    ProcessSignal (signal);
                }
            } while (signalCount == NewSignalsCount);
        }

        /// <summary>
        /// The accumulator is reset only when the period actually changes, so setting the same
        /// value again does not delay the next flush.
        /// </summary>
        private void SetUpdateFrequencyHertz(TimeSpan value)
        {
            if (targetElapsedTime != value)
            {
                targetElapsedTime = value;
                timeSinceLastUpdate = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Adds the tick time and flushes once the accumulated time reaches the period. With a 0.5
        /// s period and 0.2 s ticks, the third tick gives 0.6 s, so it flushes and keeps 0.1 s. A
        /// single 1.2 s tick flushes once and then makes two passes over an already cleared
        /// dictionary, leaving 0.2 s.
        /// </summary>
        private void UpdateDataRequests(TimeSpan elapsedTime)
        {
            timeSinceLastUpdate += elapsedTime;

            while (timeSinceLastUpdate >= targetElapsedTime)
            {
                foreach (var kvp in mostRecentTimelineUpdateSignal)
                {
                    if (kvp.Value != null)
                    {
                        // Redraws lap markers, timebase and cursor for the session carried by the
                        // latest signal; that session's guards decide whether anything is drawn.
                        RefreshSessionTimebaseItemsWithLapMarkers(kvp.Value.CompositeSessionController);
                    }
                }

                // Clearing after the pass means a session is not redrawn on later flushes until a
                // new refresh signal arrives for it.
                mostRecentTimelineUpdateSignal.Clear();

                // Subtracting the period instead of zeroing keeps the remainder, so the flush
                // cadence does not drift with uneven tick lengths.
                timeSinceLastUpdate -= targetElapsedTime;
            }
        }

        /// <summary>
        /// Handlers subscribed through this run on the dispatcher scheduler, so they may touch UI
        /// objects directly; the subscription is kept in Disposables.
        /// </summary>
        private void SubscribeToSignalOnUiThread<T>(Action<T> action)
            where T : ISignal
        {
            Disposables.Add(
                signalBus.Subscribe(
                    action,
                    dispatcherSchedulerProvider.Dispatcher));
        }

        /// <summary>
        /// Handlers subscribed through this run on the task pool, so any UI work they need must be
        /// scheduled onto the dispatcher by the code they call.
        /// </summary>
        private void SubscribeToSignalOnBackgroundThread<T>(Action<T> action)
            where T : ISignal
        {
            Disposables.Add(
                signalBus.Subscribe(
                    action,
                    dispatcherSchedulerProvider.TaskPool));
        }

        private void SubscribeToSignalsAndEvents()
        {
            // The command is created here rather than in the property, so it exists before any
            // binding reads CommandSizeChanged.
            CommandSizeChanged = new DelegateCommand<IWindow>(ExecuteCommandSizeChanged, null);

            // Session, compare-mode and offset signals are handled on the dispatcher because they
            // go on to update compare-set state.
            SubscribeToSignalOnUiThread<SessionIdentifierChanged>(HandleSessionIdentifierChanged);
            SubscribeToSignalOnUiThread<CompositeSessionModeChanged>(HandleCompositeSessionControllerModeChanged);
            SubscribeToSignalOnUiThread<CompositeSessionContainerAdded>(HandleSessionServiceCompositeSessionContainerAdded);

            SubscribeToSignalOnUiThread<TimelineCompareModeSignal>(HandleCompareModeSignal);
            SubscribeToSignalOnUiThread<TimelineSessionOffsetSignal>(HandleSessionOffsetSignal);

            // Navigation, zoom and show-all signals are handled on the task pool; they act on
            // session controllers rather than on the canvas.
            SubscribeToSignalOnBackgroundThread<TimelineMoveToNextLapSignal>(HandleMoveToNextLap);
            SubscribeToSignalOnBackgroundThread<TimelineMoveToCurrentLapSignal>(HandleMoveToCurrentLap);
            SubscribeToSignalOnBackgroundThread<TimelineMoveToPreviousLapSignal>(HandleMoveToPreviousLap);
            SubscribeToSignalOnBackgroundThread<MoveToSessionStartSignal>(HandleMoveToSessionStart);
            SubscribeToSignalOnBackgroundThread<MoveToSessionEndSignal>(HandleMoveToSessionEnd);
            SubscribeToSignalOnBackgroundThread<TimelineMoveToFastestLapSignal>(HandleTimelineMoveToFastestLap);
            SubscribeToSignalOnBackgroundThread<ShowAllCompareSetsSignal>(HandleShowAllCompareSets);
            SubscribeToSignalOnBackgroundThread<ZoomInSignal>(HandleZoomIn);
            SubscribeToSignalOnBackgroundThread<ZoomOutSignal>(HandleZoomOut);
            SubscribeToSignalOnBackgroundThread<TimelineMoveToLapSignal>(HandleMoveToLap);
            SubscribeToSignalOnBackgroundThread<TimelineMoveToLapsSignal>(HandleMoveToLaps);
            SubscribeToSignalOnBackgroundThread<TimelineSetCursorSignal>(HandleMoveToTime);
            SubscribeToSignalOnBackgroundThread<SetCursorDistanceSignal>(HandleMoveToDistance);
            SubscribeToSignalOnBackgroundThread<TimelineMoveToTimeBaseSignal>(HandleMoveToTimeBase);

            // Plain .NET events are removed explicitly in UnsubscribeFromEvents, unlike the bus
            // subscriptions above.
            sessionService.CompositeSessionContainerRemoving += HandleSessionServiceCompositeSessionContainerRemoving;

            compareSetManager.CompareSetsCollapsed += HandleCompareSetManagerCompareSetsCollapsed;
        }

        #region CompareMode

        private void HandleCompareModeSignal(TimelineCompareModeSignal signal)
        {
            compareSetManager.UpdateCompareMode(signal.Data.CompositeSessionContainerController, signal.Data.SessionCompareMode);
        }

        #endregion

        #region Move Playhead on Timeline

        /// <summary>
        /// Converts a distance into a time and moves the cursor there. It uses the controller in
        /// the signal, or else the active display's primary session. With a lap number, the
        /// distance is measured forwards from that lap's start time; without one, it is treated as
        /// an absolute distance over the whole composite session.
        /// </summary>
        private void HandleMoveToDistance(SetCursorDistanceSignal signal)
        {
            var compositeSession = signal.Data.CompositeSessionController ?? GetCompositeSessionControllerForActiveDisplay();

            var containerId = compositeSession.CompositeSessionContainerInstanceIdentifier;
            var container = sessionService.CompositeSessionContainerControllers.FirstOrDefault(cssc =>
                cssc.InstanceIdentifier == containerId);
            // Takes the first x-axis mapping whose name is not "Time", so at least one such
            // mapping must exist, because First throws on an empty match.
            var mapping = xAxisMappingsController.XAxisMappings.First(x => x.Name != "Time");
            var instance = xAxisMappingsController.GetXAxisMappingInstanceFor(mapping, container);

            long timeValue = 0;
            if (signal.Data.LapNumber.HasValue)
            {
                // The lap number must exist among the session's laps, because First throws when no
                // lap matches.
                var distanceStart = compositeSession.Laps
                    .First(l => l.Number == signal.Data.LapNumber).StartTime;
                timeValue = instance.CalculateTimeFromValue(distanceStart, PanningDirection.Forwards,
                    signal.Data.Distance);
            }
            else
            {
                timeValue = instance.CalculateTimeFromAbsoluteValue(compositeSession,
                    signal.Data.Distance);
            }

            // The panner is paused before the point is set, so forwards or backwards playback does
            // not carry the cursor straight past the requested time.
            PausePannerForSession(compositeSession);
            compositeSession.SetPoint(timeValue, false);
        }

        private void HandleMoveToLap(TimelineMoveToLapSignal signal)
        {
            // A controller in the signal data takes precedence; when it is null, MoveToLap falls
            // back to the active display's primary session.
            MoveToLap(signal.Data.LapId, signal.Data.SessionKey, signal.Data.CompositeSessionController);
        }

        private void HandleMoveToLaps(TimelineMoveToLapsSignal signal)
        {
            MoveToLaps(signal.Data.FirstLapId, signal.Data.FirstSessionKey, signal.Data.LastLapId, signal.Data.LastSessionKey,
                signal.Data.CompositeSessionController);
        }

        private void HandleMoveToTime(TimelineSetCursorSignal signal)
        {
            MoveToTime(signal.Data.Time, signal.Data.CompositeSessionController);
        }

        private void HandleMoveToTimeBase(TimelineMoveToTimeBaseSignal signal)
        {
            MoveToTimeBase(signal.Data.StartTime, signal.Data.EndTime, signal.Data.CompositeSessionController);
        }

        #endregion

        #region Offset

        /// <summary>
        /// Passes the container, the session and the new offset to the manager; the sampled
        /// OffsetChanged stream separately refreshes the displayed offset.
        /// </summary>
        private void HandleSessionOffsetSignal(TimelineSessionOffsetSignal signal)
        {
            compareSetManager.UpdateSessionOffset(signal.Data.CompositeSessionContainerController, signal.Data.CompositeSessionController, signal.Data.Offset);
        }

        #endregion

        /// <summary>
        /// When no controller is given and no active display resolves to one, the null-conditional
        /// call makes this a no-op, and PausePannerForSession ignores null too.
        /// </summary>
        private void MoveToLap(int lapId, SessionKey sessionKey, ICompositeSessionController compositeSessionController = null)
        {
            compositeSessionController ??= GetCompositeSessionControllerForActiveDisplay();
            PausePannerForSession (compositeSessionController);
            compositeSessionController?.SetTimeBaseToLapId(lapId, sessionKey);
        }

        /// <summary>
        /// Same fallback and pause as MoveToLap, but it spans from the start lap to the end lap,
        /// and each lap is qualified by its own session key.
        /// </summary>
        private void MoveToLaps(int startLapId, SessionKey startLapSessionKey, int endLapId, SessionKey endLapSessionKey,
            ICompositeSessionController compositeSessionController = null)
        {
            compositeSessionController ??= GetCompositeSessionControllerForActiveDisplay();
            PausePannerForSession (compositeSessionController);

            compositeSessionController?.SetTimeBaseToLaps(startLapId, startLapSessionKey, endLapId, endLapSessionKey);
        }

        /// <summary>
        /// Sets only the cursor point; the timebase is left unchanged.
        /// </summary>
        private void MoveToTime (long time, ICompositeSessionController compositeSessionController = null)
        {
            compositeSessionController ??= GetCompositeSessionControllerForActiveDisplay();
            PausePannerForSession (compositeSessionController);
            compositeSessionController?.SetPoint(time, false);
        }

        /// <summary>
        /// Sets both ends of the timebase in one call after the same fallback and pause as the
        /// other moves.
        /// </summary>
        private void MoveToTimeBase (long startTime, long endTime, ICompositeSessionController compositeSessionController = null)
        {
            compositeSessionController ??= GetCompositeSessionControllerForActiveDisplay();
            PausePannerForSession (compositeSessionController);
            compositeSessionController?.SetTimebase(startTime, endTime, true);
        }

        /// <summary>
        /// Pauses only when the controller is primary and its container is playing in either
        /// direction. Stopped or paused panners, and non-primary sessions, are left alone.
        /// </summary>
        private void PausePannerForSession (ICompositeSessionController compositeSessionController)
        {
            if (compositeSessionController != null && compositeSessionController.IsPrimary)
            {
                var container = sessionService.GetCompositeSessionContainerController(compositeSessionController.Key);
                if (container != null && (container.PannerState() == PanningState.Playing_Forwards ||
                                          container.PannerState() == PanningState.Playing_Backwards))
                {
                    container.PausePanner();
                }
            }
        }

        /// <summary>
        /// Scans every composite session in every container and relabels each one that contains a
        /// session with the signalled key, so one key shared by several composite sessions updates
        /// all of them.
        /// </summary>
        private void HandleSessionIdentifierChanged(SessionIdentifierChanged signal)
        {
            var compareSets = sessionService.CompositeSessionContainerControllers;

            foreach (var container in compareSets)
            {
                foreach (var compositeSession in container.CompositeSessions)
                {
                    if (compositeSession.SessionControllers.Any(session => session.Key == signal.SessionKey))
                    {
                        RefreshTimelineContainerLabel(container, compositeSession, signal.Identifer);
                    }
                }
            }
        }

        /// <summary>
        /// The controllers are captured now, but the label change runs later on the dispatcher.
        /// </summary>
        private void RefreshTimelineContainerLabel(ICompositeSessionContainerController container, ICompositeSessionController compositeSession, string value)
        {
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                compareSetManager.UpdateSessionName(container.InstanceIdentifier, compositeSession.InstanceIdentifier, value);
            });
        }

        /// <summary>
        /// Mirrors SubscribeToContainerEvents and SubscribeToCompositeSessionEvents, but only for
        /// containers still listed by the session service. A handler added to either subscribe
        /// method must also be removed here and in the removing and unloading handlers.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            sessionService.CompositeSessionContainerRemoving -= HandleSessionServiceCompositeSessionContainerRemoving;

            compareSetManager.CompareSetsCollapsed -= HandleCompareSetManagerCompareSetsCollapsed;

            if (sessionService.CompositeSessionContainerControllers != null)
            {
                foreach (var container in sessionService.CompositeSessionContainerControllers)
                {
                    container.SetNumberChanged -= HandleCompositeSessionContainerSetNumberChanged;
                    container.SetColorChanged -= HandleCompositeSessionContainerSetColorChanged;
                    container.IsOnTimelineChanged -= HandleCompositeSessionContainerIsOnTimelineChanged;
                    container.PrimaryCompositeSessionChanged -= HandlePrimaryCompositeSessionChanged;
                    container.CompositeSessionEnabledChanged -= HandleCompositeSessionEnabledChanged;
                    container.CompositeSessionLoaded -= HandleCompositeSessionLoaded;
                    container.CompositeSessionUnloading -= HandleCompositeSessionUnloading;
                    container.CompositeSessionCompareModeChanged -= HandleCompositeSessionCompareModeChanged;

                    if (container.CompositeSessions != null)
                    {
                        foreach (var compositeSession in container.CompositeSessions)
                        {
                            compositeSession.ColorPropertyChanged -= HandleCompositeSessionControllerColorPropertyChanged;
                            compositeSession.EndTimeChanged -= HandleCompositeSessionControllerEndTimeChanged;
                            compositeSession.PointChanged -= HandleCompositeSessionControllerPointChanged;
                            compositeSession.SessionRemoved -= HandleCompositeSessionControllerSessionRemoved;
                            compositeSession.SessionAdded -= HandleCompositeSessionControllerSessionAdded;
                            compositeSession.TimebaseChanged -= HandleCompositeSessionControllerTimebaseChanged;
                            compositeSession.PrimarySessionChanged -= HandleCompositeSessionControllerPrimarySessionChanged;
                            compositeSession.StateChanged -= HandleCompositeSessionControllerStateChanged;
                            compositeSession.LapsRebuilt -= HandleCompSessionControllerLapsRebuilt;
                            compositeSession.NewFastestLap -= HandleCompSessionControllerNewFastestLap;
                            compositeSession.MarkerAdded -= HandleCompSessionControllerMarkerAdded;
                        }
                    }
                }
            }

            // Disposing stops the sampled offset streams; the dictionary is then cleared so
            // nothing refers to the disposed subscriptions.
            foreach (var subscription in offsetChangedSubscriptions.Values)
            {
                subscription.Dispose();
            }

            offsetChangedSubscriptions.Clear();
        }

        /// <summary>
        /// Reads IsOnTimeline from the container when the dispatcher runs the action, not from the
        /// event args, and recomputes the height because visibility changes the layout.
        /// </summary>
        private void HandleCompositeSessionContainerIsOnTimelineChanged(object sender,
            ValueChangedEventArgs<bool> e)
        {
            var compareSet = (ICompositeSessionContainerController)sender;
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                compareSetManager.UpdateCompareSetVisibility(compareSet.InstanceIdentifier, compareSet.IsOnTimeline);
                canvasMain.Height = compareSetManager.GetHeight(false);
            });
        }

        /// <summary>
        /// As with visibility, the colour is read from the container when the dispatcher action
        /// runs.
        /// </summary>
        private void HandleCompositeSessionContainerSetColorChanged(object sender,
            ValueChangedEventArgs<AtlasColor> e)
        {
            var compareSet = (ICompositeSessionContainerController)sender;
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                compareSetManager.UpdateCompareSetColour(compareSet.InstanceIdentifier, compareSet.SetColor);
            });
        }

        private void HandleCompositeSessionContainerSetNumberChanged(object sender,
            ValueChangedEventArgs<int> valueChangedEventArgs)
        {
            var compareSet = (ICompositeSessionContainerController)sender;
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                compareSetManager.UpdateCompareSetNumber(compareSet.InstanceIdentifier, compareSet.SetNumber);
            });
        }

        /// <summary>
        /// Both controllers come from the event args and are passed to the manager on the
        /// dispatcher.
        /// </summary>
        private void HandleCompositeSessionEnabledChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                compareSetManager.UpdateEnabledState(e.CompositeSessionContainerController, e.CompositeSessionController);
            });
        }

        #region CompositeSessionControllerEvents

        /// <summary>
        /// Converts the colour for the session icon and also pushes the composite session's colour
        /// to the session service, both on the dispatcher.
        /// </summary>
        private void HandleCompositeSessionControllerColorPropertyChanged(object sender,
            ColorChangedEventArgs e)
        {
            var compSession = (ICompositeSessionController)sender;
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                var color = e.Color.ToMediaColor();

                compareSetManager.SetSessionIconColour(compSession.CompositeSessionContainerInstanceIdentifier, compSession.InstanceIdentifier, color);
                sessionService.SetLoadedSessionCompositeSessionColor(compSession);
            });
        }

        /// <summary>
        /// Queued rather than drawn at once, so a burst of end-time changes collapses into one
        /// redraw per flush.
        /// </summary>
        private void HandleCompositeSessionControllerEndTimeChanged(object sender, EventArgs eventArgs)
        {
            signalQueue.Enqueue(new TimelineRefresh ((ICompositeSessionController)sender));
        }

        /// <summary>
        /// Unlike the queued events, a mode change redraws immediately; this handler runs on the
        /// dispatcher via its bus subscription.
        /// </summary>
        private void HandleCompositeSessionControllerModeChanged(CompositeSessionModeChanged payload)
        {
            RefreshSessionItems(payload.Data.CompositeSessionController);
        }

        /// <summary>
        /// The event args are ignored; the manager recomputes the displayed offsets itself. This
        /// runs on the dispatcher through ObserveOn.
        /// </summary>
        private void HandleCompositeSessionControllerOffsetChanged(OffsetChangedEventArgs eventArgs)
        {
            compareSetManager.RefreshDisplayedOffset();
        }

        /// <summary>
        /// A lighter path than a full refresh: only the cursor position is recomputed. It returns
        /// early for empty sessions, for sessions no longer registered with the session service,
        /// for a start time of zero or less, and for a missing container. The percentage is
        /// computed on the raising thread, and only the manager call is dispatched.
        /// </summary>
        private void HandleCompositeSessionControllerPointChanged(object sender, PointChangedEventArgs eventArgs)
        {
            var compSession = (ICompositeSessionController)sender;
            if (compSession.State == SessionState.Empty)
            {
                return;
            }

            var session = GetCompositeSessionController (compSession.CompositeSessionContainerInstanceIdentifier, compSession.InstanceIdentifier);
            if (session == null)
            {
                return;
            }

            if (session.StartTime <= 0)
            {
                return;
            }

            var compareSet = GetCompositeSessionContainerController(session.CompositeSessionContainerInstanceIdentifier);
            if (compareSet == null)
            {
                return;
            }

            // The range and percentage use the registered controller, while the cursor time comes
            // from the sender.
            var sessionRange = CompositeSessionHelper.GetSessionRange(session);
            var cursorTime = compSession.Point;
            var cursorStartPercentage = CompositeSessionHelper.CalculatePercentagePosition(cursorTime, session,
                sessionRange);
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                compareSetManager.SetTimebasePointDetails(
                    compSession.CompositeSessionContainerInstanceIdentifier, compSession.InstanceIdentifier,
                    cursorStartPercentage, cursorTime, session.IsPrimary);
            });
        }

        /// <summary>
        /// Queued like the end-time changes, so panning that changes the timebase many times is
        /// drawn once per flush.
        /// </summary>
        private void HandleCompositeSessionControllerTimebaseChanged(object sender, TimebaseChangedEventArgs e)
        {
            signalQueue.Enqueue(new TimelineRefresh ((ICompositeSessionController)sender));
        }

        #endregion

        /// <summary>
        /// A change of primary session inside one composite session changes both its drawn items
        /// and its label, which takes the controller's Identifier.
        /// </summary>
        private void HandleCompositeSessionControllerPrimarySessionChanged(object sender,
            PrimarySessionChangedEventArgs eventArgs)
        {
            var compSession = (ICompositeSessionController)sender;
            var compareSet = GetCompositeSessionContainerController(compSession.CompositeSessionContainerInstanceIdentifier);
            RefreshSessionItems(compSession);
            RefreshTimelineContainerLabel(compareSet, compSession, compSession.Identifier);
        }

        /// <summary>
        /// Looks up the container and composite session again by the identifiers carried on the
        /// removed session controller, then rebuilds that entry through UpdateContainer.
        /// </summary>
        private void HandleCompositeSessionControllerSessionRemoved(object sender,
            SessionRemovedEventArgs eventArgs)
        {
            var compareSet = GetCompositeSessionContainerController(eventArgs.SessionController.CompositeSessionContainerInstanceIdentifier);
            var compSession = GetCompositeSessionController (eventArgs.SessionController.CompositeSessionContainerInstanceIdentifier, eventArgs.SessionController.CompositeSessionInstanceIdentifier);
            UpdateContainer(compareSet, compSession);
        }

        /// <summary>
        /// Container events are subscribed at once on this thread. Drawing the new compare set,
        /// sizing the canvas and adding the already available sessions happen on the dispatcher.
        /// Session-level events are not subscribed here; they are subscribed when each session
        /// raises CompositeSessionLoaded.
        /// </summary>
        private void HandleSessionServiceCompositeSessionContainerAdded(CompositeSessionContainerAdded payload)
        {
            var container = payload.Data.CompositeSessionContainer;
            SubscribeToContainerEvents(container);
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                compareSetManager.AddNewCompareSet(payload.Data.CompositeSessionContainer.InstanceIdentifier,
                    payload.Data.CompositeSessionContainer.SetNumber,
                    payload.Data.CompositeSessionContainer.SetColor,
                    payload.Data.CompositeSessionContainer.IsOnTimeline);

                canvasMain.Height = compareSetManager.GetHeight(false);

                foreach (var compSession in container.CompositeSessions.Where(compSession => compSession.IsAvailable))
                {
                    UpdateContainer(container, compSession);
                }
            });
        }

        /// <summary>
        /// This set of eight handlers must stay in step with the removals in UnsubscribeFromEvents
        /// and HandleSessionServiceCompositeSessionContainerRemoving.
        /// </summary>
        private void SubscribeToContainerEvents(ICompositeSessionContainerController compositeSessionContainer)
        {
            compositeSessionContainer.SetNumberChanged += HandleCompositeSessionContainerSetNumberChanged;
            compositeSessionContainer.SetColorChanged += HandleCompositeSessionContainerSetColorChanged;
            compositeSessionContainer.IsOnTimelineChanged += HandleCompositeSessionContainerIsOnTimelineChanged;
            compositeSessionContainer.PrimaryCompositeSessionChanged += HandlePrimaryCompositeSessionChanged;
            compositeSessionContainer.CompositeSessionEnabledChanged += HandleCompositeSessionEnabledChanged;
            compositeSessionContainer.CompositeSessionLoaded += HandleCompositeSessionLoaded;
            compositeSessionContainer.CompositeSessionUnloading += HandleCompositeSessionUnloading;
            compositeSessionContainer.CompositeSessionCompareModeChanged += HandleCompositeSessionCompareModeChanged;
        }

        /// <summary>
        /// Tears down everything tied to one session: its event handlers, any pending refresh for
        /// its key, and its offset subscription, and then its entry in the manager. A null
        /// controller is logged and skipped, and the canvas height is still recomputed.
        /// </summary>
        private void HandleCompositeSessionUnloading(object sender, CompositeSessionControllerEventArgs e)
        {
            var compositeSessionController = e.CompositeSessionController;
            if (compositeSessionController == null)
            {
                logger.Error("Received incomplete event of type CompositeSessionControllerEventArgs");
            }
            else
            {
                // Unsubscribe from events
                compositeSessionController.ColorPropertyChanged -= HandleCompositeSessionControllerColorPropertyChanged;
                compositeSessionController.EndTimeChanged -= HandleCompositeSessionControllerEndTimeChanged;
                compositeSessionController.PointChanged -= HandleCompositeSessionControllerPointChanged;
                compositeSessionController.SessionRemoved -= HandleCompositeSessionControllerSessionRemoved;
                compositeSessionController.SessionAdded -= HandleCompositeSessionControllerSessionAdded;
                compositeSessionController.TimebaseChanged -= HandleCompositeSessionControllerTimebaseChanged;
                compositeSessionController.PrimarySessionChanged -= HandleCompositeSessionControllerPrimarySessionChanged;
                compositeSessionController.StateChanged -= HandleCompositeSessionControllerStateChanged;
                compositeSessionController.LapsRebuilt -= HandleCompSessionControllerLapsRebuilt;
                compositeSessionController.NewFastestLap -= HandleCompSessionControllerNewFastestLap;
                compositeSessionController.MarkerAdded -= HandleCompSessionControllerMarkerAdded;
                // Drops a pending refresh, so the next flush does not redraw a session that is
                // unloading.
                mostRecentTimelineUpdateSignal.TryRemove(compositeSessionController.Key, out _);
            }

            // Each session holds its own offset subscription, which is disposed when that
            // session unloads.
            if (compositeSessionController == null ||
                !offsetChangedSubscriptions.TryRemove(compositeSessionController.Key, out var subscription))
            {
                // Reached when the controller is null and also when no offset subscription is
                // stored for its key.
                logger.Error("View Model has not been fully initialised: offsetChangedSubscription is empty");
            }
            else
            {
                subscription.Dispose();
            }

            // The manager entry is removed on the dispatcher, and the height is recomputed even
            // when the event was incomplete.
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                if (e.CompositeSessionContainerController == null || e.CompositeSessionController == null)
                {
                    logger.Error("Received incomplete event of type CompositeSessionControllerEventArgs");
                }
                else
                {
                    compareSetManager.RemoveCompositeSessionContainer(e.CompositeSessionContainerController.InstanceIdentifier,
                        e.CompositeSessionController.InstanceIdentifier);
                }

                canvasMain.Height = compareSetManager.GetHeight(false);
            });
        }

        /// <summary>
        /// Resolves the composite session from the container that raised the event and queues a
        /// refresh for it instead of redrawing at once.
        /// </summary>
        private void HandleCompositeSessionCompareModeChanged(object sender, SessionCompareModeArgs e)
        {
            var compareSet = (ICompositeSessionContainerController)sender;
            var compositeSession = GetCompositeSessionController(compareSet.InstanceIdentifier, e.CompositeSessionInstanceIdentifier);
            signalQueue.Enqueue(new TimelineRefresh (compositeSession));
        }

        /// <summary>
        /// Updates the session details in the manager. A non-primary session in a fastest-lap
        /// compare mode also has its timebase moved to its new fastest lap through the adapter.
        /// </summary>
        private void HandleCompSessionControllerNewFastestLap(object sender, NewFastestLapEventArgs e)
        {
            var compSession = (ICompositeSessionController)sender;
            var compareSet = GetCompositeSessionContainerController(compSession.CompositeSessionContainerInstanceIdentifier);
            SetCompositeSessionDetails(compareSet, compSession);

            if (!compSession.IsPrimary && compSession.SessionCompareMode.IsFastestLapMode())
            {
                timebaseHelperAdapter.MoveToFastestLap(dispatcherSchedulerProvider, compSession);
            }
        }

        /// <summary>
        /// Markers change the drawn lap items, so the redraw is queued like the lap and timebase
        /// changes.
        /// </summary>
        private void HandleCompSessionControllerMarkerAdded(object sender, EventArgs e)
        {
            signalQueue.Enqueue(new TimelineRefresh ((ICompositeSessionController)sender));
        }

        /// <summary>
        /// Subscribes before drawing, so changes raised while the entry is being built still reach
        /// this view model.
        /// </summary>
        private void HandleCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            var compareSet = e.CompositeSessionContainerController;
            var compSessionController = e.CompositeSessionController;
            SubscribeToCompositeSessionEvents(compSessionController);

            UpdateContainer(compareSet, compSessionController);
        }

        /// <summary>
        /// Subscribes the eleven plain event handlers and builds a sampled, dispatcher-observed
        /// stream for OffsetChanged; this set must match the removals in
        /// HandleCompositeSessionUnloading and UnsubscribeFromEvents.
        /// </summary>
        private void SubscribeToCompositeSessionEvents(ICompositeSessionController compSessionController)
        {

            compSessionController.ColorPropertyChanged += HandleCompositeSessionControllerColorPropertyChanged;
            compSessionController.EndTimeChanged += HandleCompositeSessionControllerEndTimeChanged;
            compSessionController.PointChanged += HandleCompositeSessionControllerPointChanged;
            compSessionController.SessionRemoved += HandleCompositeSessionControllerSessionRemoved;
            compSessionController.SessionAdded += HandleCompositeSessionControllerSessionAdded;
            compSessionController.TimebaseChanged += HandleCompositeSessionControllerTimebaseChanged;
            compSessionController.PrimarySessionChanged += HandleCompositeSessionControllerPrimarySessionChanged;
            compSessionController.StateChanged += HandleCompositeSessionControllerStateChanged;
            compSessionController.LapsRebuilt += HandleCompSessionControllerLapsRebuilt;
            compSessionController.NewFastestLap += HandleCompSessionControllerNewFastestLap;
            compSessionController.MarkerAdded += HandleCompSessionControllerMarkerAdded;

            // FromEventPattern attaches to OffsetChanged only while subscribed. Sample forwards
            // the latest event of each 50 ms window that had one, so ten changes within 50 ms
            // produce one call, and ObserveOn runs that call on the dispatcher.
            var offsetChangedSubscription = Observable.FromEventPattern<OffsetChangedEventArgs>(
                    h => compSessionController.OffsetChanged += h,
                    h => compSessionController.OffsetChanged -= h)
                .Select(x => x.EventArgs)
                .Sample(TimeSpan.FromMilliseconds(OffsetChangedThrottling)).ObserveOn(dispatcherSchedulerProvider.Dispatcher)
                .Subscribe(HandleCompositeSessionControllerOffsetChanged);

            // If the same key is subscribed again, for example by a load after full
            // synchronisation, the earlier stream is disposed so only one remains active.
            if (offsetChangedSubscriptions.TryRemove(compSessionController.Key, out var previousSubscription))
            {
                previousSubscription.Dispose();
            }

            offsetChangedSubscriptions[compSessionController.Key] = offsetChangedSubscription;
        }

        /// <summary>
        /// Rebuilt laps move every lap marker, so a refresh is queued for the sender.
        /// </summary>
        private void HandleCompSessionControllerLapsRebuilt(object sender, EventArgs e)
        {
            signalQueue.Enqueue(new TimelineRefresh ((ICompositeSessionController)sender));
        }

        /// <summary>
        /// Runs entirely on the dispatcher: it updates the manager's entry, resizes the canvas,
        /// redraws the items and restores the compare-mode selection. Any exception is logged, so
        /// it does not escape the dispatcher action.
        /// </summary>
        private void UpdateContainer(ICompositeSessionContainerController compareSet, ICompositeSessionController compSessionController)
        {
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                try
                {
                    compareSetManager.UpdateCompositeSessionContainer(
                        compareSet.InstanceIdentifier,
                        compSessionController.InstanceIdentifier,
                        compSessionController.Identifier,
                        compSessionController.Color,
                        compSessionController.Enabled);

                    canvasMain.Height = compareSetManager.GetHeight(false);
                    
                    RefreshSessionItems(compSessionController);
                    compareSetManager.RefreshCompareModeSelection(compareSet, compSessionController);
                }
                catch (Exception ex)
                {
                    logger.Error("Error in HandleSessionLoaded", ex);
                }
            });
        }

        /// <summary>
        /// Mirrors the removal handler: it resolves the container and composite session by the
        /// added session's identifiers and rebuilds that entry.
        /// </summary>
        private void HandleCompositeSessionControllerSessionAdded(object sender,
            SessionAddedEventArgs eventArgs)
        {
            var compareSet = GetCompositeSessionContainerController(eventArgs.SessionController.CompositeSessionContainerInstanceIdentifier);
            var compSession = GetCompositeSessionController(eventArgs.SessionController.CompositeSessionContainerInstanceIdentifier, eventArgs.SessionController.CompositeSessionInstanceIdentifier);
            UpdateContainer(compareSet, compSession);
        }

        /// <summary>
        /// A shorthand for scheduling an action on the dispatcher scheduler.
        /// </summary>
        private void RunOnDispatcher(Action action)
        {
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, action);
        }

        /// <summary>
        /// Handles a change of primary composite session within a container. Index reset and marker
        /// sync run on the dispatcher with the new primary, which may be null. The container is
        /// found from the new primary, or else the old one; if neither gives a container, nothing
        /// else happens.
        /// </summary>
        private void HandlePrimaryCompositeSessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs e)
        {
            RunOnDispatcher(() =>
            {
                compareSetManager.ResetPrimarySessionIndex(e.NewPrimaryCompositeSessionController);
                compareSetManager.SynchroniseMarkers(e.NewPrimaryCompositeSessionController);
            });

            ICompositeSessionContainerController compareSet = null;

            if (e.NewPrimaryCompositeSessionController != null)
            {
                compareSet =
                    GetCompositeSessionContainerController(e.NewPrimaryCompositeSessionController
                        .CompositeSessionContainerInstanceIdentifier);
            }
            else if (e.OldPrimaryCompositeSessionController != null)
            {
                compareSet =
                    GetCompositeSessionContainerController(e.OldPrimaryCompositeSessionController
                        .CompositeSessionContainerInstanceIdentifier);
            }

            if (compareSet == null)
                return;

            // Both sessions are refreshed in the manager; SetCompositeSessionDetails ignores
            // whichever is null.
            SetCompositeSessionDetails(compareSet, e.NewPrimaryCompositeSessionController);
            SetCompositeSessionDetails(compareSet, e.OldPrimaryCompositeSessionController);

            if (e.NewPrimaryCompositeSessionController != null)
            {
                RefreshSessionItems(e.NewPrimaryCompositeSessionController);
            }

            var oldPrimarySession = e.OldPrimaryCompositeSessionController;
            // The old primary is moved to its fastest lap only if it is still present, is no
            // longer primary, is not being removed, and uses a fastest-lap compare mode.
            if (oldPrimarySession != null && !oldPrimarySession.IsPrimary && !oldPrimarySession.IsRemoving &&
                e.OldPrimaryCompositeSessionController.SessionCompareMode.IsFastestLapMode())
            {
                timebaseHelperAdapter.MoveToFastestLap(dispatcherSchedulerProvider, e.OldPrimaryCompositeSessionController);
            }

            if (e.NewPrimaryCompositeSessionController != null)
            {
                RefreshTimelineContainerLabel(compareSet, e.NewPrimaryCompositeSessionController, e.NewPrimaryCompositeSessionController.Identifier);
            }
        }

        /// <summary>
        /// The container is looked up while it is still listed, so its handlers can be detached
        /// before it goes away; the compare set is then removed and the canvas resized on the
        /// dispatcher.
        /// </summary>
        private void HandleSessionServiceCompositeSessionContainerRemoving(object sender,
            IdentifierEventArgs<CompositeSessionContainerIdentifier> payload)
        {
            var compositeSessionContainer = GetCompositeSessionContainerController(payload.Identifier);

            compositeSessionContainer.SetNumberChanged -= HandleCompositeSessionContainerSetNumberChanged;
            compositeSessionContainer.SetColorChanged -= HandleCompositeSessionContainerSetColorChanged;
            compositeSessionContainer.IsOnTimelineChanged -= HandleCompositeSessionContainerIsOnTimelineChanged;
            compositeSessionContainer.PrimaryCompositeSessionChanged -= HandlePrimaryCompositeSessionChanged;
            compositeSessionContainer.CompositeSessionEnabledChanged -= HandleCompositeSessionEnabledChanged;
            compositeSessionContainer.CompositeSessionLoaded -= HandleCompositeSessionLoaded;
            compositeSessionContainer.CompositeSessionUnloading -= HandleCompositeSessionUnloading;
            compositeSessionContainer.CompositeSessionCompareModeChanged -= HandleCompositeSessionCompareModeChanged;

            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                compareSetManager.RemoveCompareSet(compositeSessionContainer.InstanceIdentifier);
                canvasMain.Height = compareSetManager.GetHeight(false);
            });
        }

        #region Keyboard Shortcuts

        /// <summary>
        /// Each action has a KeyInputInfo overload for shortcuts and a signal overload for the bus,
        /// and both call one private method. Only the fastest-lap signal passes data on, as an
        /// optional controller.
        /// </summary>
        private void HandleTimelineMoveToFastestLap(object sender, KeyInputInfo info)
        {
            MoveToFastestLap();
        }

        private void HandleTimelineMoveToFastestLap(TimelineMoveToFastestLapSignal payload)
        {
            MoveToFastestLap(payload.Data);
        }

        private void HandleMoveToNextLap(object sender, KeyInputInfo info)
        {
            MoveToNextLap();
        }

        private void HandleMoveToNextLap(TimelineMoveToNextLapSignal payload)
        {
            MoveToNextLap();
        }

        private void HandleMoveToCurrentLap(object sender, KeyInputInfo info)
        {
            MoveToCurrentLap();
        }

        private void HandleMoveToCurrentLap(TimelineMoveToCurrentLapSignal timelineMoveCursorLapSignal)
        {
            MoveToCurrentLap();
        }

        private void HandleMoveToPreviousLap(object sender, KeyInputInfo info)
        {
            MoveToPreviousLap();
        }

        private void HandleMoveToPreviousLap(TimelineMoveToPreviousLapSignal payload)
        {
            MoveToPreviousLap();
        }

        private void HandleMoveToSessionStart(object sender, KeyInputInfo info)
        {
            MoveToSessionStart();
        }

        private void HandleMoveToSessionStart(MoveToSessionStartSignal payload)
        {
            MoveToSessionStart();
        }

        private void HandleMoveToSessionEnd(MoveToSessionEndSignal payload)
        {
            MoveToSessionEnd();
        }

        private void HandleMoveToSessionEnd(object sender, KeyInputInfo info)
        {
            MoveToSessionEnd();
        }

        private void HandleShowAllCompareSets(ShowAllCompareSetsSignal payload)
        {
            // Only reachable from the bus; no shortcut is registered for it.
            SetAllCompareSetsToVisibleOnTimeline();
        }

        private void HandleZoomIn(object sender, KeyInputInfo info)
        {
            ZoomIn();
        }

        private void HandleZoomIn(ZoomInSignal payload)
        {
            ZoomIn();
        }

        private void HandleZoomOut(object sender, KeyInputInfo info)
        {
            ZoomOut();
        }

        private void HandleZoomOut(ZoomOutSignal payload)
        {
            ZoomOut();
        }

        /// <summary>
        /// Selecting all laps or only timed laps is reachable only from shortcuts; no bus signal is
        /// subscribed for them.
        /// </summary>
        private void HandleSelectAllLaps(object sender, KeyInputInfo info)
        {
            SelectAllLaps();
        }

        private void HandleSelectTimedLaps(object sender, KeyInputInfo info)
        {
            SelectTimedLaps();
        }

        /// <summary>
        /// Linear scan of the session service's containers; returns null when no container has the
        /// given identifier.
        /// </summary>
        private ICompositeSessionContainerController GetCompositeSessionContainerController(
            CompositeSessionContainerIdentifier compositeSessionContainerControllerId)
        {
            foreach (var compositeSessionContainerController in sessionService.CompositeSessionContainerControllers)
            {
                if (compositeSessionContainerController.InstanceIdentifier == compositeSessionContainerControllerId)
                {
                    return compositeSessionContainerController;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the composite session that matches both identifiers, or null; sessions in other
        /// containers are visited but never match.
        /// </summary>
        private ICompositeSessionController GetCompositeSessionController(
            CompositeSessionContainerIdentifier compositeSessionContainerId, CompositeSessionIdentifier compositeSessionId)
        {
            foreach (var compositeSessionContainerController in sessionService.CompositeSessionContainerControllers)
            {
                foreach (var compositeSessionController in compositeSessionContainerController.CompositeSessions)
                {
                    if (compositeSessionContainerController.InstanceIdentifier == compositeSessionContainerId &&
                        compositeSessionController.InstanceIdentifier == compositeSessionId)
                    {
                        return compositeSessionController;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The primary composite session of the container bound to the active display, or null when
        /// there is no active display or no container for it.
        /// </summary>
        private ICompositeSessionController GetCompositeSessionControllerForActiveDisplay()
        {
            var identity = activeDisplayManager.GetActiveDisplayScopeIdentity();
            if (identity == null)
            {
                return null;
            }

            return sessionService.GetCompositeSessionContainerControllerForDisplay(identity)?.PrimaryCompositeSession;
        }

        /// <summary>
        /// Falls back to Stopped when the active display or its container cannot be resolved, so
        /// zoom still gets a defined state.
        /// </summary>
        private PanningState GetPanningStateForActiveDisplay()
        {
            var identity = activeDisplayManager.GetActiveDisplayScopeIdentity();
            if (identity == null)
            {
                return PanningState.Stopped;
            }

            var compositeSessionContainerController =
                sessionService.GetCompositeSessionContainerControllerForDisplay(identity);
            if (compositeSessionContainerController == null)
            {
                return PanningState.Stopped;
            }

            return compositeSessionContainerController.PannerState();
        }

        #endregion

        /// <summary>
        /// Builds the timeline from the current session state on the dispatcher. For each container
        /// it adds a compare set, subscribes container events and subscribes every composite
        /// session. Only composite sessions with at least one session controller are labelled and
        /// drawn, and they are labelled with the first session's Name. The details width and canvas
        /// height are computed once at the end.
        /// </summary>
        private void PerformFullSynchronisation()
        {
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                if (sessionService.CompositeSessionContainerControllers != null)
                {
                    foreach (var container in sessionService.CompositeSessionContainerControllers)
                    {
                        compareSetManager.AddNewCompareSet(container.InstanceIdentifier, container.SetNumber,
                            container.SetColor, container.IsOnTimeline);

                        SubscribeToContainerEvents(container);

                        if (container.CompositeSessions != null)
                        {
                            foreach (var compositeSession in container.CompositeSessions)
                            {
                                SubscribeToCompositeSessionEvents(compositeSession);

                                if (compositeSession.SessionControllers != null &&
                                    compositeSession.SessionControllers.Any())
                                {
                                    var session = compositeSession.SessionControllers.First();
                                    compareSetManager.UpdateCompositeSessionContainer(container.InstanceIdentifier,
                                        compositeSession.InstanceIdentifier, session.Name, compositeSession.Color, compositeSession.Enabled);

                                    RefreshSessionItems(compositeSession);
                                }
                            }
                        }
                    }
                }

                compareSetManager.CalculateMaximumRequiredSessionDetailsWidthInCollection();

                canvasMain.Height = compareSetManager.GetHeight(false);
            });
        }

        /// <summary>
        /// Only the transition to Available triggers an immediate redraw; other states are ignored,
        /// and a sender that is not a controller becomes null and is skipped by the redraw's guard.
        /// </summary>
        private void HandleCompositeSessionControllerStateChanged(object sender, SessionStateChangedEventArgs e)
        {
            if (e.NewState == SessionState.Available)
            {
                RefreshSessionTimebaseItemsWithLapMarkers(sender as ICompositeSessionController);
            }
        }

        /// <summary>
        /// Re-resolves the controller from the session service, so a session that is no longer
        /// registered there is silently skipped.
        /// </summary>
        private void RefreshSessionItems(ICompositeSessionController compositeSession)
        {
            var compositeSessionController = GetCompositeSessionController (compositeSession.CompositeSessionContainerInstanceIdentifier, compositeSession.InstanceIdentifier);

            if (compositeSessionController == null)
                return;

            RefreshSessionTimebaseItemsWithLapMarkers(compositeSessionController);
        }

        /// <summary>
        /// Null sessions are ignored. The disposed check runs when the dispatcher action executes,
        /// because the session may be disposed between scheduling and running.
        /// </summary>
        private void SetCompositeSessionDetails(ICompositeSessionContainerController compareSet,
            ICompositeSessionController compositeSession)
        {
            if (compositeSession == null)
            {
                return;
            }

            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                if (!compositeSession.IsDisposed)
                {

                    compareSetManager.SetCompositeSessionDetails(compareSet.InstanceIdentifier, compositeSession);
                }
            });
        }

        /// <summary>
        /// Turns the cursor and the two timebase ends into fractions of the session range. A
        /// timebase that starts at or before the session start is pinned to 0. For a primary
        /// session playing forwards, the cursor and timebase end are pinned to 1, the right edge;
        /// backwards playback is not pinned.
        /// </summary>
        private static void CalculateTimebaseItems(ICompositeSessionController compositeSession,
            ICompositeSessionContainerController compositeSessionContainer,
            long sessionRange,
            out double cursorStartPercentage,
            out double timebaseStartPercentage,
            out double timebaseEndPercentage)
        {
            cursorStartPercentage = CompositeSessionHelper.CalculatePercentagePosition(compositeSession.Point,
                compositeSession,
                sessionRange);

            timebaseStartPercentage =
                CompositeSessionHelper.CalculatePercentagePosition(compositeSession.Timebase.Start, compositeSession,
                    sessionRange);

            timebaseEndPercentage =
                CompositeSessionHelper.CalculatePercentagePosition(compositeSession.Timebase.End, compositeSession,
                    sessionRange);

            if (compositeSession.Timebase.Start <= compositeSession.StartTime)
            {
                timebaseStartPercentage = 0;
            }

            if (compositeSession.IsPrimary &&
                compositeSessionContainer.PannerState() == PanningState.Playing_Forwards)
            {
                cursorStartPercentage = 1;
                timebaseEndPercentage = 1;
            }
        }

        /// <summary>
        /// Builds the full set of drawn items for one session: lap-marker fractions with gap and
        /// new-session flags, the fastest lap's marker index, and the timebase and cursor
        /// fractions. All of it is computed on the calling thread, and only the hand-off to the
        /// manager is dispatched.
        /// </summary>
        private void RefreshSessionTimebaseItemsWithLapMarkers(ICompositeSessionController compositeSession)
        {
            // Sessions without a positive start time or without a timebase have nothing to place,
            // so they return before any lookup.
            if (compositeSession == null || compositeSession.StartTime <= 0 || compositeSession.Timebase == null)
            {
                return;
            }

            var compositeSessionContainer =
                GetCompositeSessionContainerController(compositeSession.CompositeSessionContainerInstanceIdentifier);
            if (compositeSessionContainer == null)
            {
                return;
            }

            var sessionRange = CompositeSessionHelper.GetSessionRange(compositeSession);

            // Stays -1 when the fastest lap is not among the drawn laps; the index counts only
            // laps that pass the start-time filter.
            var fastestLapIndex = -1;
            var i = 0;

            // A range of zero or less would make every fraction a division by zero or negative, so
            // nothing is drawn.
            if (sessionRange <= 0)
            {
                return;
            }

            var lapMarkerPercentages = new System.Collections.Generic.List<LapPercentualInfo>();
            var cumulativeGapLength = 0L;
            ILap previousLap = null;
            var fastestLap = compositeSession.GetFastestLap();
            // Laps starting before the session start are skipped and do not advance the index.
            foreach (var lap in compositeSession.Laps)
            {
                if (lap.StartTime >= compositeSession.StartTime)
                {
                    var lapMarker = new LapPercentualInfo();
                    // A previous lap with a null EndTime makes the lifted comparison false, so no
                    // gap is counted after it.
                    if (previousLap != null && lap.StartTime > previousLap.EndTime)
                    {
                        // Where two sessions abut each other, the gap will be calculated as zero.
                        // We need to identify that by looking at the session key.
                        cumulativeGapLength += lap.StartTime - previousLap.EndTime.Value;
                        lapMarker.HasGapBefore = true;
                    }

                    // A change of session key marks the boundary even when the gap test found
                    // nothing.
                    if (previousLap != null && previousLap.SessionKey != lap.SessionKey)
                    {
                        lapMarker.IsNewSession = true;
                    }

                    // Gaps are removed, so markers sit on a compressed axis. With StartTime 1000,
                    // range 10000, laps 1000-4000, 6000-9000 and 9000: lap one gives 0.0, lap two
                    // adds a 2000 gap and gives (6000-2000-1000)/10000 = 0.3, and lap three has no
                    // gap and gives (9000-2000-1000)/10000 = 0.6.
                    var relativeStartTime = (double)(lap.StartTime - cumulativeGapLength - compositeSession.StartTime) /
                                            sessionRange;
                    lapMarker.LapPercentual = relativeStartTime;
                    lapMarkerPercentages.Add(lapMarker);

                    if (lap.Equals(fastestLap))
                    {
                        fastestLapIndex = i;
                    }

                    previousLap = lap;
                    i++;
                }
            }

            CalculateTimebaseItems(compositeSession,
                compositeSessionContainer,
                sessionRange,
                out var cursorStartPercentage,
                out var timebaseStartPercentage,
                out var timebaseEndPercentage);

            // The point is read now, so the cursor time passed on matches the cursor fraction
            // computed above.
            var point = compositeSession.Point;
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                compareSetManager.SetTimebaseDetailsWithLaps(compositeSession.CompositeSessionContainerInstanceIdentifier,
                    compositeSession.InstanceIdentifier, lapMarkerPercentages, fastestLapIndex, timebaseStartPercentage,
                    timebaseEndPercentage, cursorStartPercentage, point, compositeSession.IsPrimary);
            }
            );
        }

        /// <summary>
        /// Pins every container on the timeline, then asks the session service to mark all loaded
        /// sessions as on the timeline.
        /// </summary>
        private void SetAllCompareSetsToVisibleOnTimeline()
        {
            foreach (var container in sessionService.CompositeSessionContainerControllers)
            {
                container.IsPinnedOnTimeline = true;
            }

            sessionService.SetAllLoadedSessionsIsOnTimeLine();
        }

        /// <summary>
        /// The manager receives the new width before the height is recomputed and the canvas
        /// resized.
        /// </summary>
        private void UpdateDisplayAreaWidth()
        {
            var width = WindowHelper.GetMainWindowWidth();
            compareSetManager.SetCanvasWidth(width);
            canvasMain.Height = compareSetManager.GetHeight(false);
            canvasMain.Width = width;
        }

        public IFormatStringConverter FormatStringConverter { get; }

        /// <summary>
        /// Setting the same canvas instance again raises no change notification.
        /// </summary>
        public Canvas MainCanvas
        {
            get => canvasMain;
            set
            {
                if (value == canvasMain)
                {
                    return;
                }

                canvasMain = value;
                NotifyPropertyChanged(nameof(MainCanvas));
            }
        }

        /// <summary>
        /// No early return is needed: the pause and the null-conditional call both ignore a missing
        /// controller.
        /// </summary>
        private void MoveToSessionStart()
        {
            var compositeSessionController = GetCompositeSessionControllerForActiveDisplay();
            PausePannerForSession(compositeSessionController);
            compositeSessionController?.MoveToSessionStart();
        }

        private void MoveToSessionEnd()
        {
            var compositeSessionController = GetCompositeSessionControllerForActiveDisplay();
            PausePannerForSession(compositeSessionController);
            compositeSessionController?.MoveToSessionEnd();
        }

        /// <summary>
        /// Goes through the static TimebaseHelper with a null third argument, whereas the
        /// new-fastest-lap and primary-change handlers go through the adapter.
        /// </summary>
        private void MoveToFastestLap(ICompositeSessionController compositeSessionController = null)
        {
            compositeSessionController ??= GetCompositeSessionControllerForActiveDisplay();
            if (compositeSessionController == null)
            {
                return;
            }

            PausePannerForSession(compositeSessionController);
            TimebaseHelper.MoveToFastestLap(dispatcherSchedulerProvider, compositeSessionController, null);
        }

        private void MoveToNextLap()
        {
            var compositeSessionController = GetCompositeSessionControllerForActiveDisplay();
            if (compositeSessionController == null)
            {
                return;
            }

            PausePannerForSession(compositeSessionController);
            // moveToNext steps forwards a lap; with both flags false, MoveToCurrentLap uses the
            // same helper for the current lap.
            TimebaseHelper.MoveToLapOrTimebase(dispatcherSchedulerProvider, compositeSessionController, moveToPrevious:false, moveToNext:true);
        }

        private void MoveToCurrentLap()
        {
            var compositeSessionController = GetCompositeSessionControllerForActiveDisplay();
            if (compositeSessionController == null)
            {
                return;
            }

            PausePannerForSession(compositeSessionController);
            TimebaseHelper.MoveToLapOrTimebase(dispatcherSchedulerProvider, compositeSessionController, moveToPrevious:false, moveToNext:false);
        }

        private void MoveToPreviousLap()
        {
            var compositeSessionController = GetCompositeSessionControllerForActiveDisplay();
            if (compositeSessionController == null)
            {
                return;
            }

            PausePannerForSession(compositeSessionController);
            TimebaseHelper.MoveToLapOrTimebase(dispatcherSchedulerProvider, compositeSessionController, moveToPrevious:true, moveToNext:false);
        }

        private void SelectAllLaps()
        {
            var compositeSessionController = GetCompositeSessionControllerForActiveDisplay();
            PausePannerForSession(compositeSessionController);
            compositeSessionController?.SetTimebaseToAllLaps();
        }

        private void SelectTimedLaps()
        {
            var compositeSessionController = GetCompositeSessionControllerForActiveDisplay();
            PausePannerForSession(compositeSessionController);
            compositeSessionController?.SetTimebaseToTimedLaps();
        }

        /// <summary>
        /// Empty sessions are not zoomed. The panning state is read again for the active display
        /// and passed to the controller's zoom.
        /// </summary>
        private void ZoomIn()
        {
            var compositeSessionController = GetCompositeSessionControllerForActiveDisplay();
            if (compositeSessionController == null) { return; }

            if (compositeSessionController.State != SessionState.Empty)
            {
                var panningState = GetPanningStateForActiveDisplay();
                compositeSessionController.ZoomIn(panningState);
            }
        }

        /// <summary>
        /// Mirrors ZoomIn, with the same empty-session guard and panning-state lookup.
        /// </summary>
        private void ZoomOut()
        {
            var compositeSessionController = GetCompositeSessionControllerForActiveDisplay();
            if (compositeSessionController == null) { return; }
            
            if (compositeSessionController.State != SessionState.Empty)
            {
                var panningState = GetPanningStateForActiveDisplay();
                compositeSessionController.ZoomOut(panningState);
            }
        }

        #endregion
    }
}
