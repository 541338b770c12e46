/*
 * Connects an error list to the primary composite session of the display's session container. It
 * feeds the list that session's errors, marks them loading or loaded as synchronisation proceeds,
 * and keeps a current-lap time window that follows the timeline point. Handlers for each session's
 * ErrorsSynchronized event are tracked by key in sessionSubscriptions, under a lock on that set.
 * This lets container changes, primary-session changes and session load and unload events add or
 * remove them without doubling up. Point changes only raise a volatile flag, and a recurring timer
 * polls that flag to push the new lap window into Errors. A double-clicked row sends a
 * SetSessionPointSignal, which this view model handles by moving the session's point. Fonts, grid
 * and row colours are stored through the base class GetPropertyValue and SetPropertyValue helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Errors;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Timers;
using ZenteRix.Plugins.ErrorDisplay.Input;
using ZenteRix.Plugins.ErrorDisplay.Interfaces;
using ZenteRix.Plugins.ErrorDisplay.Models;
using ZenteRix.Plugins.ErrorDisplay.Properties;
using ZenteRix.Plugins.ErrorDisplay.Signals;
using SELNEVO.Core;

namespace ZenteRix.Plugins.ErrorDisplay.ViewModels
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal sealed class ErrorDisplayViewModel : DisplayViewModelBase, IErrorDisplayViewModel
    {
        /// <summary>
        /// Passed to GetPropertyValue as the default argument by ErrorTextFontSize.
        /// </summary>
        private const int DefaultErrorFontSize = 12;

        private readonly IContextMenuManager contextMenuManager;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly ILogger logger;
        private readonly DelegateCommand<ErrorItemViewModel> rowDoubleClickedCommand;
        private readonly ISessionService sessionService;
        private readonly ITimer setPointTimer;
        /// <summary>
        /// Keys of the composite sessions whose ErrorsSynchronized event currently has this
        /// instance's handler attached. The set is also the lock for every subscribe and
        /// unsubscribe. Checking it before attaching stops a session from getting a second handler,
        /// which would make ErrorsSynchronised run twice per event.
        /// </summary>
        private readonly HashSet<CompositeSessionKey> sessionSubscriptions = new();
        private readonly ISignalBus signalBus;
        private readonly IWindowLoader windowLoader;
        /// <summary>
        /// Written by OnDataPointChanged and read and cleared by SetPointTimerElapsed; volatile
        /// makes each read see the latest write across threads.
        /// </summary>
        private volatile bool dataPointChanged;

        public ErrorDisplayViewModel(
            ILogger logger,
            ISignalBus signalBus,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IContextMenuManager contextMenuManager,
            IActiveDisplayManager activeDisplayManager,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            IParameterSetProviderCacheService parameterSetProviderCacheService,
            IParameterSetProvider parameterSetProvider,
            IDisplayPropertiesController displayPropertiesController,
            IParameterPropertiesController parameterPropertiesController,
            IShutdownProcessRegistry shutdownProcessRegistry,
            IDialogProvider dialogProvider,
            IWorkbookService workbookService,
            ISessionService sessionService,
            IAtlasMetrics metrics,
            ITimerFactory timerFactory,
            IKeyHandlingServiceFactory keyHandlingServiceFactory,
            IWindowLoader windowLoader,
            IErrorFilterProvider errorFilterProvider
        ) : base(logger,
            signalBus,
            metrics,
            atlasEnvironmentInfoProvider,
            dialogProvider,
            contextMenuManager,
            shutdownProcessRegistry,
            activeDisplayManager,
            dispatcherSchedulerProvider,
            sessionService,
            workbookService,
            displayPropertiesController,
            parameterSetProvider,
            parameterSetProviderCacheService,
            parameterPropertiesController)
        {
            this.logger = logger;
            this.windowLoader = windowLoader;
            this.sessionService = sessionService;
            this.contextMenuManager = contextMenuManager;
            this.signalBus = signalBus;

            // The handler is scoped to this instance's identifier, and LaunchDisplayProperties
            // compares incoming input against the same InstanceIdentifier.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);

            // Errors and keyHandlingService must both exist before RegisterApplicationHotKeys and
            // SubscribeToEvents run, because those calls attach to them.
            Errors = new ErrorListViewModel(dispatcherSchedulerProvider, timerFactory, errorFilterProvider, new ErrorItemViewModelFactory());

            RegisterApplicationHotKeys();

            // The timer is enabled at once, but SetPointTimerElapsed is only attached in
            // SubscribeToEvents, so until then its ticks do nothing here. The 500 ms period is
            // converted with ToNanoseconds before it is passed in.
            setPointTimer = timerFactory.Create(TimeSpan.FromMilliseconds(500).ToNanoseconds(), true);
            setPointTimer.Enabled = true;

            ShowDisplayPropertiesCommand = new DelegateCommand(() => { ShowDisplayProperties(PropertyLevel.Configuration); });
            ContextMenuShowErrorFiltersCommand = new DelegateCommand(ExecuteShowErrorFiltersCommand);
            // Typed on the row view model; OnRowDoubleClickedExecuted returns early for a null
            // row.
            rowDoubleClickedCommand = new DelegateCommand<ErrorItemViewModel>(OnRowDoubleClickedExecuted);

            // The signal subscription goes into the base Disposables collection, so
            // UnsubscribeFromEvents never has to remove it.
            SubscribeToEvents();
            SubscribeToSignals();
        }

        /// <summary>
        /// Rebuilt on every read, so the menu matches whatever SelectedTabIndex is at the moment it
        /// is requested.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> ContextMenuItems => GetContextMenuItemsForDisplay();
        public ICommand ContextMenuShowErrorFiltersCommand { get; }

        public string DisplayProperties => Resources.DisplayProperties;

        public override string DisplayPropertiesViewName => Resources.DisplayPropertiesViewName;

        public ErrorListViewModel Errors { get; }

        /// <summary>
        /// These mirror Errors. HandleErrorListViewModelPropertyChanged re-raises their change
        /// notifications under the same names so bindings on this view model refresh.
        /// </summary>
        public bool FilterIsApplied => Errors.FilterIsApplied;

        public bool FilterIsSyncedToGlobal => Errors.FilterIsSyncedToGlobal;

        public override string Key => "ErrorDisplay";

        public double MinWidthToHideSearchTextBox => 150;

        /// <summary>
        /// Null when there is no container controller or it has no primary session; every caller
        /// tests it with an `is { }` pattern.
        /// </summary>
        private ICompositeSessionController PrimaryCompositeSession => CompositeSessionContainerController?.PrimaryCompositeSession;

        public ECUResetType ResetPerLap
        {
            get { return GetPropertyValue(ECUResetType.None); }
            set
            {
                // Acts only on a real change. For example, setting OnLapCrossing stores the value
                // and sets UsingResetPerLapConfiguration to true, and from then on
                // SetPointTimerElapsed refreshes the scope whenever the lap start moves.
                if (ResetPerLap != value)
                {
                    SetPropertyValue(value);
                    Errors.UsingResetPerLapConfiguration = value == ECUResetType.OnLapCrossing;
                }
            }
        }

        public ICommand RowDoubleClickedCommand => rowDoubleClickedCommand;

        /// <summary>
        /// Plain auto-property that raises no notification. TabIndex is the setter that also
        /// forwards the value to Errors and notifies.
        /// </summary>
        public int SelectedTabIndex { get; set; }

        public bool ShowColumnHeader
        {
            get { return GetPropertyValue(true); }
            set
            {
                if (ShowColumnHeader == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        public ICommand ShowDisplayPropertiesCommand { get; }

        public int TabIndex
        {
            get => SelectedTabIndex;
            set
            {
                // Stores the value locally first, then forwards it to Errors, then raises the
                // change; GetContextMenuItemsForDisplay reads SelectedTabIndex.
                SelectedTabIndex = value;
                Errors.SelectedTabIndex = value;
                NotifyPropertyChanged(nameof(TabIndex));
            }
        }

        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            var items = new List<IContextMenuItemViewModel>();

            // Tab 0 offers masking and every other tab offers unmasking, so this one menu slot
            // switches between the two Errors commands.
            if (SelectedTabIndex == 0)
            {
                items.Add(contextMenuManager.CreateMenuItem(Resources.MaskSelectedErrors, false, Errors.MaskSelectedCommand));
            }
            else
            {
                items.Add(contextMenuManager.CreateMenuItem(Resources.UnmaskSelectedErrors, false, Errors.UnmaskSelectedCommand));
            }

            items.Add(contextMenuManager.CreateMenuSeparator());
            // Uses the routed ApplicationCommands.Copy, so the focused element does the copying;
            // "Ctrl+C" is only the gesture text shown in the menu.
            items.Add(contextMenuManager.CreateMenuItem("Copy", "Ctrl+C", false, ApplicationCommands.Copy));
            items.Add(contextMenuManager.CreateMenuSeparator());
            items.Add(contextMenuManager.CreateMenuItem(Resources.ContextMenuErrorFilters, false, ContextMenuShowErrorFiltersCommand));

            // Items are ordered as display-specific entries, then keyboard-shortcut entries, then
            // the base class entries last.
            items.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay());

            items.AddRange(base.GetContextMenuItemsForDisplay());

            return items;
        }

        protected override void OnCompositeSessionContainerChanged()
        {
            base.OnCompositeSessionContainerChanged();

            // Paired with the removal in OnCompositeSessionContainerChanging, so only the current
            // container holds this handler.
            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionChanged +=
                    HandleCompositeSessionContainerControllerPrimarySessionChanged;
            }

            // When a primary session exists, Errors is pointed at its key. A session that is not
            // yet in sessionSubscriptions gets its current errors loaded and its handler attached
            // here. A session already in the set skips both steps.
            if (PrimaryCompositeSession is { } primaryCompositeSession)
            {
                Errors.SessionKey = primaryCompositeSession.Key;

                // SubscribeToSessionEvents takes the same lock; C# locks are re-entrant on the
                // owning thread, so nesting it here does not block.
                lock (sessionSubscriptions)
                {
                    if (!sessionSubscriptions.Contains(primaryCompositeSession.Key))
                    {
                        Errors.Update(primaryCompositeSession.Key, primaryCompositeSession.Errors);
                        SubscribeToSessionEvents(primaryCompositeSession);
                        // Errors already in the list are flagged as loading while the session is
                        // still synchronising. ErrorsSynchronised later replaces them and calls
                        // SetErrorsLoaded.
                        if (primaryCompositeSession.ErrorsSynchronizing)
                        {
                            Errors.SetErrorsLoading(primaryCompositeSession.Key);
                        }
                    }
                }

                Errors.CurrentTime = GetCurrentLapTime();
            }
            else
            {
                // With no primary session, the list is hidden instead of being left showing a
                // previous session's errors.
                Errors.HideAll();
            }

            // Runs in both branches so the shown scope always matches the new container.
            Errors.RefreshScope();
        }

        protected override void OnCompositeSessionContainerChanging()
        {
            base.OnCompositeSessionContainerChanging();

            if (CompositeSessionContainerController != null)
            {
                // Detaches from the outgoing container before it is replaced;
                // OnCompositeSessionContainerChanged attaches to the new one.
                CompositeSessionContainerController.PrimaryCompositeSessionChanged -=
                    HandleCompositeSessionContainerControllerPrimarySessionChanged;
            }
        }

        protected override void OnDataPointChanged(ICompositeSessionController session)
        {
            base.OnDataPointChanged(session);
            // Only raises the flag. The work is deferred to the timer, so many point changes
            // within one period collapse into a single update.
            dataPointChanged = true;
        }

        protected override void OnDisposeManagedResources()
        {
            // Event handlers are detached before the timer, key service and Errors are disposed,
            // and base disposal runs last.
            UnsubscribeFromEvents();

            // Only the current primary session's ErrorsSynchronized handler is removed at this
            // point.
            if (PrimaryCompositeSession is { } primaryCompositeSession)
            {
                UnsubscribeFromSessionEvents(primaryCompositeSession);
            }

            setPointTimer.Dispose();
            keyHandlingService.Dispose();
            Errors.Dispose();

            base.OnDisposeManagedResources();
        }

        protected override void OnInitialised()
        {
            base.OnInitialised();
            // Runs after base initialisation and registers this display's ScopeIdentity.Identity
            // with Errors for error filtering.
            Errors.RegisterDisplayForErrorFilters(ScopeIdentity.Identity);
        }

        protected override void OnPrimarySessionChanged()
        {
            base.OnPrimarySessionChanged();

            // Unlike the container-change path, this neither reloads errors nor subscribes. It
            // only marks the key as loading and waits for ErrorsSynchronised to fill the list and
            // call SetErrorsLoaded.
            if (PrimaryCompositeSession is {} primaryCompositeSession)
            {
                Errors.SessionKey = primaryCompositeSession.Key;
                Errors.SetErrorsLoading(primaryCompositeSession.Key);
            }
            else
            {
                 Errors.HideAll();
            }            

            Errors.RefreshScope();
        }

        /// <summary>
        /// Shared by the ErrorsSynchronized event handler and the primary-change handler. It
        /// replaces the errors for the key, clears the loading state and recomputes the lap window.
        /// </summary>
        private void ErrorsSynchronised(ICompositeSessionController compositeSessionController)
        {
            Errors.Update(compositeSessionController.Key, compositeSessionController.Errors);
            Errors.SetErrorsLoaded(compositeSessionController.Key);
            Errors.CurrentTime = GetCurrentLapTime();
        }

        private void ExecuteShowErrorFiltersCommand()
        {
            windowLoader.ShowErrorFilterWindow();
        }

        /// <summary>
        /// With a primary session whose point falls in a lap, the result is the point plus that
        /// lap's start and end. With no lap under the point, start and end are both 0. With no
        /// primary session, the result is CurrentLapTime.Empty.
        /// </summary>
        private CurrentLapTime GetCurrentLapTime()
        {
            if (PrimaryCompositeSession is { } primaryCompositeSession)
            {
                var lap = primaryCompositeSession.GetLapUnderPoint(primaryCompositeSession.Point);

                return lap is { } ?
                    new CurrentLapTime(primaryCompositeSession.Point, lap.StartTime, lap.EndTime) :
                    new CurrentLapTime(primaryCompositeSession.Point, 0, 0);
            }

            return CurrentLapTime.Empty;
        }

        private void HandleCompositeSessionContainerControllerPrimarySessionChanged(object _, PrimaryCompositeSessionChangedEventArgs e)
        {
            // Swapping the handler from the old primary to the new one happens under a single
            // lock. The new primary's errors are loaded straight away through ErrorsSynchronised,
            // without waiting for its next synchronisation event.
            lock (sessionSubscriptions)
            {
                if (e.OldPrimaryCompositeSessionController != null)
                {
                    UnsubscribeFromSessionEvents(e.OldPrimaryCompositeSessionController);
                }

                if (e.NewPrimaryCompositeSessionController != null)
                {
                    SubscribeToSessionEvents(e.NewPrimaryCompositeSessionController);
                    ErrorsSynchronised(e.NewPrimaryCompositeSessionController);
                }
            }
        }

        private void HandleCompositeSessionControllerErrorsSynchronized(object sender, EventArgs _)
        {
            // Senders that are not composite session controllers are ignored.
            if (sender is ICompositeSessionController compositeSessionController)
            {
                logger.Information("Synchronising {0} Errors for '{1}'", compositeSessionController.Errors.Count, compositeSessionController.Identifier);
                ErrorsSynchronised(compositeSessionController);
            }
        }

        private void HandleErrorListViewModelPropertyChanged(object _, PropertyChangedEventArgs e)
        {
            // Only these two names are forwarded; every other Errors property change stays local
            // to the list.
            if (e.PropertyName == nameof(FilterIsApplied) || e.PropertyName == nameof(FilterIsSyncedToGlobal))
            {
                NotifyPropertyChanged(e.PropertyName);
            }
        }

        private void HandlePreviewKeyHandler(object sender, KeyInputInfo e)
        {
            // P is suppressed whatever the sender. Other keys are suppressed only when they come
            // from a TextBox or ContentPresenter.
            if (e.Key == System.Windows.Input.Key.P)
            {
                e.IsSuppressed = true;
                return;
            }

            if (sender is TextBox || sender is ContentPresenter)
            {
                e.IsSuppressed = true;
            }
        }

        private void HandleSessionServiceCompositeSessionLoaded(object __, CompositeSessionControllerEventArgs e)
        {
            // Only a primary session gets the ErrorsSynchronized handler when it loads; other
            // sessions are ignored here.
            if (e.CompositeSessionController.IsPrimary)
            {
                SubscribeToSessionEvents(e.CompositeSessionController);
            }
        }

        private void HandleSessionServiceCompositeSessionUnloaded(object _, CompositeSessionRemovedEventArgs e)
        {
            OnSessionUnloaded(e.CompositeSessionKey);
        }

        private void HandleSessionServiceCompositeSessionUnloading(object _, CompositeSessionControllerEventArgs e)
        {
            // The handler is detached while the session is unloading.
            // HandleSessionServiceCompositeSessionUnloaded then removes its errors once unloading
            // finishes.
            UnsubscribeFromSessionEvents(e.CompositeSessionController);
        }

        private void HandleSetSessionPointSignal(SetSessionPointSignal signal)
        {
            // Does nothing when there is no container or the container holds no session with the
            // signal's key.
            CompositeSessionContainerController?.GetCompositeSession(signal.CompositeSessionKey)
                ?.SetPoint(signal.Timestamp);
        }

        private void LaunchDisplayProperties(object _, KeyInputInfo keyInputInfo)
        {
            // Acts only when the input is tagged with this instance's identifier, so another
            // display's shortcut does not open this one's properties.
            if (keyInputInfo.ViewModelId == InstanceIdentifier)
            {
                DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName, PropertyLevel.Configuration);
            }
        }

        private void OnRowDoubleClickedExecuted(ErrorItemViewModel errorItemViewModel)
        {
            if (errorItemViewModel == null)
            {
                return;
            }

            // Sends the signal instead of moving the point directly; HandleSetSessionPointSignal
            // receives it through the subscription made in SubscribeToSignals.
            signalBus.Send(new SetSessionPointSignal(errorItemViewModel.SessionKey, errorItemViewModel.FirstTimestamp));
        }

        private void OnSessionUnloaded(CompositeSessionKey compositeSessionKey)
        {
            // The session's errors are removed before the scope is refreshed, so the refresh no
            // longer includes them.
            Errors.RemoveSession(compositeSessionKey);
            Errors.RefreshScope();
        }

        private void RegisterApplicationHotKeys()
        {
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties, LaunchDisplayProperties);
        }

        private void SetPointTimerElapsed(object sender, TimerEventArgs e)
        {
            // Ticks that arrive with no pending point change do no work.
            if (dataPointChanged)
            {
                try
                {
                    var oldTime = Errors.CurrentTime;
                    var newTime = GetCurrentLapTime();
                    Errors.CurrentTime = newTime;

                    // For example, if the old lap start is 100 and the new one is 160, the point
                    // has crossed into a new lap. The scope is then refreshed only when
                    // ResetPerLap is OnLapCrossing. If the point stays within the same lap, only
                    // CurrentTime changes.
                    if (newTime.Start != oldTime.Start && ResetPerLap == ECUResetType.OnLapCrossing)
                    {
                        Errors.RefreshScope();
                    }

                    // Cleared only after a successful update. If anything above throws, the flag
                    // stays set and the next tick tries again.
                    dataPointChanged = false;
                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown, so a failure leaves the timer
                    // running.
                    logger.Error("Error updating ErrorDisplay with the current position of the timeline", ex);
                }
            }
        }

        private void SubscribeToEvents()
        {
            logger.Information("Subscribing to events");

            sessionService.CompositeSessionLoaded += HandleSessionServiceCompositeSessionLoaded;
            sessionService.CompositeSessionUnloaded += HandleSessionServiceCompositeSessionUnloaded;
            sessionService.CompositeSessionUnloading += HandleSessionServiceCompositeSessionUnloading;

            keyHandlingService.PreviewKeyHandler += HandlePreviewKeyHandler;

            setPointTimer.Elapsed += SetPointTimerElapsed;

            Errors.PropertyChanged += HandleErrorListViewModelPropertyChanged;
        }

        private void SubscribeToSessionEvents(ICompositeSessionController compositeSessionController)
        {
            lock (sessionSubscriptions)
            {
                // Does nothing if the key is already present, so calling it repeatedly for the
                // same session attaches one handler.
                if (!sessionSubscriptions.Contains(compositeSessionController.Key))
                {
                    compositeSessionController.ErrorsSynchronized += HandleCompositeSessionControllerErrorsSynchronized;
                    sessionSubscriptions.Add(compositeSessionController.Key);
                }
            }
        }

        /// <summary>
        /// Subscribe to the signals
        /// </summary>
        private void SubscribeToSignals()
        {
            // Subscribes through the base SignalBus property, and the returned subscription is
            // stored in Disposables.
            Disposables.Add(SignalBus.Subscribe<SetSessionPointSignal>(HandleSetSessionPointSignal));
        }

        /// <summary>
        /// Unsubscribe from events for cleanup
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            logger.Information("Unsubscribing from events");

            sessionService.CompositeSessionLoaded -= HandleSessionServiceCompositeSessionLoaded;
            sessionService.CompositeSessionUnloaded -= HandleSessionServiceCompositeSessionUnloaded;
            sessionService.CompositeSessionUnloading -= HandleSessionServiceCompositeSessionUnloading;

            keyHandlingService.PreviewKeyHandler -= HandlePreviewKeyHandler;

            setPointTimer.Elapsed -= SetPointTimerElapsed;

            Errors.PropertyChanged -= HandleErrorListViewModelPropertyChanged;

            // Also removes the container's primary-change handler, which was attached in
            // OnCompositeSessionContainerChanged.
            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionChanged -=
                    HandleCompositeSessionContainerControllerPrimarySessionChanged;
            }
        }

        private void UnsubscribeFromSessionEvents(ICompositeSessionController compositeSessionController)
        {
            lock (sessionSubscriptions)
            {
                // Does nothing for keys that are not subscribed, so the unloading handler, the
                // primary-change handler and disposal may all call it for the same session.
                if (sessionSubscriptions.Contains(compositeSessionController.Key))
                {
                    compositeSessionController.ErrorsSynchronized -= HandleCompositeSessionControllerErrorsSynchronized;
                    sessionSubscriptions.Remove(compositeSessionController.Key);
                }
            }
        }

        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once MemberCanBePrivate.Global
        public string ErrorTextFontFamily
        {
            // Each settings property below compares against its current value first and calls
            // SetPropertyValue only on a change. The literal passed to GetPropertyValue is its
            // default argument.
            get { return GetPropertyValue("Segoe UI"); }
            set
            {
                if (ErrorTextFontFamily == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        public int ErrorTextFontSize
        {
            get { return GetPropertyValue(DefaultErrorFontSize); }
            set
            {
                if (ErrorTextFontSize == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        public bool ShowGrid
        {
            get { return GetPropertyValue(false); }
            set
            {
                if (ShowGrid == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        // ReSharper disable once IdentifierTypo
        public string GridColour
        {
            // Colour defaults are hex strings in #AARRGGBB form.
            get { return GetPropertyValue("#FF3F3F46"); }
            set
            {
                if (GridColour == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        public string DefaultRowBackColourPrimary
        {
            get { return GetPropertyValue("#FF1C1C1C"); }
            set
            {
                if (DefaultRowBackColourPrimary == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        // ReSharper disable once IdentifierTypo
        public string DefaultRowBackColourSecondary
        {
            get { return GetPropertyValue("#FF0F0F0F"); }
            set
            {
                if (DefaultRowBackColourSecondary == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }
    }
}
