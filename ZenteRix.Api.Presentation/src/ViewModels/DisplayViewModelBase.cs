using System;
using SELNEVO.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.CommandSignalHandlers;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Signals;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// Base of the display view models: the services every display uses, the display's properties kept in
    /// its model (so they are saved with the workbook, which is marked dirty when one changes), and the
    /// display's common context menu entries.
    /// </summary>
    public abstract class DisplayViewModelBase : ScopedActiveViewModelBase, IDisplayViewModel
    {
        private readonly ObservableCollection<IDisplayViewModel> nestedDisplays = new ObservableCollection<IDisplayViewModel>();
        private bool canAddParameters = true;
        private bool? isLive;
        private readonly Dictionary<string, DelegateCommand> commandSignalCommands = new Dictionary<string, DelegateCommand>();


        protected DisplayViewModelBase(ILogger logger, ISignalBus signalBus, IAtlasMetrics metrics,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IDialogProvider dialogProvider,
            IContextMenuManager contextMenuManager, IShutdownProcessRegistry shutdownProcessRegistry,
            IActiveDisplayManager activeDisplayManager, IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            ISessionService sessionService, IWorkbookService workbookService,
            IDisplayPropertiesController displayPropertiesController, IParameterSetProvider parameterSetProvider,
            IParameterSetProviderCacheService parameterSetProviderCacheService,
            IParameterPropertiesController parameterPropertiesController, IWindowLoader windowLoader = null)
            : base(logger, signalBus, sessionService, contextMenuManager)
        {
            Metrics = metrics;
            AtlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            DialogProvider = dialogProvider;
            ShutdownProcessRegistry = shutdownProcessRegistry;
            ActiveDisplayManager = activeDisplayManager;
            DispatcherSchedulerProvider = dispatcherSchedulerProvider;
            WorkbookService = workbookService;
            DisplayPropertiesController = displayPropertiesController;
            ParameterSetProvider = parameterSetProvider;
            ParameterSetProviderCacheService = parameterSetProviderCacheService;
            ParameterPropertiesController = parameterPropertiesController;
            WindowLoader = windowLoader;
            if (parameterSetProvider != null)
            {
                parameterSetProvider.ParameterControllerAdded += HandleParameterControllerAdded;
                parameterSetProvider.ParameterControllerRemoved += HandleParameterControllerRemoved;
                parameterSetProvider.AllParameterSetControllersSyncedToSession += HandleAllParameterSetControllersSyncedToSession;
                parameterSetProvider.ParameterSetControllerSyncedToSession += HandleParameterSetControllerSyncedToSession;
                parameterSetProvider.ParameterControllerCleared += HandleParameterControllerCleared;
                parameterSetProvider.LoadParametersFromModelCompleted += HandleLoadParametersFromModelCompleted;
                parameterSetProvider.LoadCompareSetSessionCompleted += HandleLoadCompareSetSessionCompleted;
                parameterSetProvider.ParameterSetControllerRemoved += HandleParameterSetControllerRemoved;
            }

            if (sessionService != null)
            {
                sessionService.CompositeSessionUnloaded += HandleCompositeSessionUnloaded;
            }

            Subscribe<WorkbookDisplayPropertyChanged>(HandleWorkbookDisplayPropertyChanged);
            Subscribe<RefreshCalculatedParametersOnDisplay>(HandleRefreshCalculatedParametersOnDisplay);
        }

        /// <summary>
        /// The base's services resolved from the container.
        /// </summary>
        protected DisplayViewModelBase(IComponentResolver componentResolver)
            : this(componentResolver.Resolve<ILogger>(), componentResolver.Resolve<ISignalBus>(), componentResolver.Resolve<IAtlasMetrics>(),
                componentResolver.Resolve<IAtlasEnvironmentInfoProvider>(), componentResolver.Resolve<IDialogProvider>(),
                componentResolver.Resolve<IContextMenuManager>(), componentResolver.Resolve<IShutdownProcessRegistry>(),
                componentResolver.Resolve<IActiveDisplayManager>(), componentResolver.Resolve<IDispatcherSchedulerProvider>(),
                componentResolver.Resolve<ISessionService>(), componentResolver.Resolve<IWorkbookService>(),
                componentResolver.Resolve<IDisplayPropertiesController>(), componentResolver.Resolve<IParameterSetProvider>(),
                componentResolver.Resolve<IParameterSetProviderCacheService>(), componentResolver.Resolve<IParameterPropertiesController>(),
                componentResolver.Resolve<IWindowLoader>())
        {
        }

        public event EventHandler CompositeSessionContainerChanged;

        /// <summary>
        /// Raised once the display has been associated with a set (or none), after <see cref="CompositeSessionContainerChanged"/>.
        /// </summary>
        public event EventHandler CompositeSessionContainerControllerSet;

        public event NotifyCollectionChangedEventHandler NestedDisplaysCollectionChanged
        {
            add => nestedDisplays.CollectionChanged += value;
            remove => nestedDisplays.CollectionChanged -= value;
        }

        public IList<IDisplayViewModel> NestedDisplays => nestedDisplays;

        public bool IsFloating { get; set; }

        public bool IsParameterSetSynchedWithSession { get; private set; }

        /// <summary>
        /// What the display does when a property of its model is set from outside it (for every display of its
        /// type), by property name.
        /// </summary>
        protected IDictionary<string, Action> PropertyEvents { get; } = new Dictionary<string, Action>();

        /// <summary>
        /// Recalculates the display's calculated parameters: its data is read again.
        /// </summary>
        public void ForceRefreshCalculatedParameters()
        {
            RefreshData();
        }

        /// <summary>
        /// Tools / Refresh calculated parameters: every display for the entire workbook, else the active display only.
        /// </summary>
        private void HandleRefreshCalculatedParametersOnDisplay(RefreshCalculatedParametersOnDisplay signal)
        {
            if (signal.Data == RefreshCalculatedParametersMode.EntireWorkbook || ActiveDisplayManager?.GetActiveDisplay() == this)
            {
                ForceRefreshCalculatedParameters();
            }
        }

        /// <summary>
        /// A display that becomes active (its window was activated) is the active display.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                ActiveDisplayManager?.SetActiveDisplay(this);
            }
        }

        public override bool SelectedIsDescendant(string identity)
        {
            return nestedDisplays.Any(d => d.ScopeIdentity?.Identity == identity || d.SelectedIsDescendant(identity));
        }

        /// <summary>
        /// The display's model.
        /// </summary>
        public Display Display => Model as Display;

        /// <summary>
        /// The name under which the plug-in registered the display's parameter properties view model: by default the
        /// display's type.
        /// </summary>
        public virtual string ParameterPropertiesViewName => Display?.DisplayType;

        public bool ForceRemove { get; set; }

        public override bool IsLockedToCurrentAssociation
        {
            get => Display?.IsLockedToCurrentAssociation ?? false;
            set
            {
                if (Display == null || Display.IsLockedToCurrentAssociation == value)
                {
                    return;
                }

                Display.IsLockedToCurrentAssociation = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The set the display shows; null when it is associated with none.
        /// </summary>
        public ICompositeSessionContainerController CompositeSessionContainerController { get; private set; }


        /// <summary>
        /// The name under which the plug-in registered the display's properties view model: by default the display's type.
        /// </summary>
        public virtual string DisplayPropertiesViewName => Display?.DisplayType;

        /// <summary>
        /// The display type's key: by default the display's type.
        /// </summary>
        public virtual string Key => Display?.DisplayType;

        public bool CanModifyWindowContextMenu => !IsDisposed;

        public virtual AtlasColor BackgroundColor
        {
            get => GetPropertyValue(AtlasColors.White);
            set => SetPropertyValue(BackgroundColor, value);
        }

        /// <summary>
        /// Whether parameters may be added to the display (by drop or from the parameter browser).
        /// </summary>
        public bool CanAddParameters
        {
            get => canAddParameters;
            set
            {
                if (canAddParameters != value)
                {
                    canAddParameters = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public virtual bool TitleBarVisible
        {
            get => GetPropertyValue(true);
            set => SetPropertyValue(TitleBarVisible, value);
        }

        /// <summary>
        /// Prints the display; null until a handler named "SystemPrintDisplay" is registered.
        /// </summary>
        public System.Windows.Input.ICommand SystemPrintDisplayCommand => GetCommandSignalCommand("SystemPrintDisplay");

        /// <summary>
        /// Shows the display's print preview; null until a handler named "PrintPreviewDisplay" is registered.
        /// </summary>
        public System.Windows.Input.ICommand PrintPreviewDisplayCommand => GetCommandSignalCommand("PrintPreviewDisplay");

        /// <summary>
        /// Prints the display through <see cref="SystemPrintDisplayCommand"/> when its handler is registered.
        /// </summary>
        protected void ExecuteSystemPrintDialogCommand()
        {
            SystemPrintDisplayCommand?.Execute(null);
        }

        /// <summary>
        /// Shows the display's print preview through <see cref="PrintPreviewDisplayCommand"/> when its handler is registered.
        /// </summary>
        protected void ExecutePrintCommand()
        {
            PrintPreviewDisplayCommand?.Execute(null);
        }

        protected IAtlasMetrics Metrics { get; }

        protected IAtlasEnvironmentInfoProvider AtlasEnvironmentInfoProvider { get; }

        protected IDialogProvider DialogProvider { get; }

        protected IShutdownProcessRegistry ShutdownProcessRegistry { get; }

        protected IActiveDisplayManager ActiveDisplayManager { get; }

        protected IDispatcherSchedulerProvider DispatcherSchedulerProvider { get; }

        protected IWorkbookService WorkbookService { get; }

        protected IDisplayPropertiesController DisplayPropertiesController { get; }

        public virtual IParameterSetProvider ParameterSetProvider { get; }

        protected IParameterSetProviderCacheService ParameterSetProviderCacheService { get; }

        protected IParameterPropertiesController ParameterPropertiesController { get; }

        protected IWindowLoader WindowLoader { get; }

        /// <summary>
        /// The primary session of the display's set; null when there is none.
        /// </summary>
        public ICompositeSessionController PrimaryCompositeSession => CompositeSessionContainerController?.PrimaryCompositeSession;

        /// <summary>
        /// The composite sessions of the display's set; empty when the display has no set.
        /// </summary>
        public IReadOnlyList<ICompositeSessionController> CompositeSessions =>
            CompositeSessionContainerController?.CompositeSessions ?? Array.Empty<ICompositeSessionController>();

        /// <summary>
        /// Sets the display's properties to their first values in a new model: the base stores the background colour.
        /// Runs for a loaded model too, which it leaves unchanged: the workbook is not marked changed.
        /// </summary>
        public virtual void InitialiseModel()
        {
            Model?.SetValueWithoutNotify(nameof(BackgroundColor), BackgroundColor);
        }

        /// <summary>
        /// Takes the scope identity from the model; the display's parameter set provider then works for this display (its new
        /// parameter sets belong to it) and is kept in the cache under the display's scope.
        /// </summary>
        protected override void ProcessModel()
        {
            base.ProcessModel();
            if (ParameterSetProvider != null)
            {
                ParameterSetProvider.Initialise(ScopeIdentity, WorkbookService?.CurrentWorkbook, Display);
                ParameterSetProviderCacheService?.AddParameterSetProviderToCache(ParameterSetProvider, ScopeIdentity);
            }
        }

        /// <summary>
        /// Associates the display with the loaded set of the identifier (Empty or unknown: with none) and tells
        /// listeners; with save the model keeps the set's number.
        /// </summary>
        public void SetCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, bool save = true)
        {
            OnPreviewCompositeSessionContainerChanging();
            OnCompositeSessionContainerChanging();
            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionPointChanged -= HandlePrimaryCompositeSessionPointChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionTimebaseChanged -= HandlePrimaryCompositeSessionTimebaseChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionChanged -= HandlePrimaryCompositeSessionChanged;
                CompositeSessionContainerController.CompositeSessionEnabledChanged -= HandleCompositeSessionEnabledChanged;
                CompositeSessionContainerController.PannerStateChanged -= HandlePannerStateChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionReferencePointChanged -= HandleReferencePointChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionReferenceCursorStateChanged -= HandleReferenceCursorStateChanged;
                CompositeSessionContainerController.CompositeSessionCompareModeChanged -= HandleCompositeSessionCompareModeChanged;
                CompositeSessionContainerController.CompositeSessionAdded -= HandleCompositeSessionAdded;
                foreach (var compositeSession in CompositeSessionContainerController.CompositeSessions)
                {
                    compositeSession.TimebaseChanged -= HandleCompositeSessionTimebaseChanged;
                }
            }

            CompositeSessionContainerController = compositeSessionContainerIdentifier == CompositeSessionContainerIdentifier.Empty
                ? null
                : SessionService.CompositeSessionContainerControllers.FirstOrDefault(c => c.InstanceIdentifier == compositeSessionContainerIdentifier);
            if (save && Display != null)
            {
                Display.CompositeSessionContainerSetNumber = CompositeSessionContainerController?.SetNumber ?? 0;
            }

            // The display's parameters read the sessions of the display's set.
            if (ParameterSetProvider != null)
            {
                ParameterSetProvider.CompositeSessionControllerContainerInstanceIdentifier = compositeSessionContainerIdentifier;
                ParameterSetProvider.CompositeSessionContainerController = CompositeSessionContainerController;
            }

            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionPointChanged += HandlePrimaryCompositeSessionPointChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionTimebaseChanged += HandlePrimaryCompositeSessionTimebaseChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionChanged += HandlePrimaryCompositeSessionChanged;
                CompositeSessionContainerController.CompositeSessionEnabledChanged += HandleCompositeSessionEnabledChanged;
                CompositeSessionContainerController.PannerStateChanged += HandlePannerStateChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionReferencePointChanged += HandleReferencePointChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionReferenceCursorStateChanged += HandleReferenceCursorStateChanged;
                CompositeSessionContainerController.CompositeSessionCompareModeChanged += HandleCompositeSessionCompareModeChanged;
                CompositeSessionContainerController.CompositeSessionAdded += HandleCompositeSessionAdded;
                foreach (var compositeSession in CompositeSessionContainerController.CompositeSessions)
                {
                    compositeSession.TimebaseChanged += HandleCompositeSessionTimebaseChanged;
                }
            }

            NotifyPropertyChanged(nameof(CompositeSessionContainerController));
            OnCompositeSessionContainerChanged();
            CompositeSessionContainerChanged?.Invoke(this, EventArgs.Empty);
            CompositeSessionContainerControllerSet?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Whether the display's set shows a live session (as the display last set it, else from the primary session's state).
        /// </summary>
        public bool IsLive
        {
            get => isLive ?? CompositeSessionContainerController?.PrimaryCompositeSession?.State == SessionState.RecordingLive;
            protected set
            {
                isLive = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The most parameters the display takes.
        /// </summary>
        protected int MaximumNumberOfParameters { get; private set; } = int.MaxValue;

        protected void SetMaximumNumberOfParameters(int maximumNumberOfParameters)
        {
            MaximumNumberOfParameters = maximumNumberOfParameters;
        }

        /// <summary>
        /// Offers the handlers' commands for this display, each under its handler's name.
        /// </summary>
        protected void RegisterCommandSignalHandlers(params IDisplayViewModelCommandSignalHandler[] handlers)
        {
            foreach (var handler in handlers)
            {
                commandSignalCommands[handler.CommandName] = new DelegateCommand(() => handler.Execute(this), () => !IsDisposed);
            }
        }

        private DelegateCommand GetCommandSignalCommand(string commandName)
        {
            return commandSignalCommands.TryGetValue(commandName, out var command) ? command : null;
        }

        /// <summary>
        /// Runs first when the display's set is about to change (before <see cref="OnCompositeSessionContainerChanging"/>).
        /// </summary>
        protected virtual void OnPreviewCompositeSessionContainerChanging()
        {
            NotifyPropertyChanged(nameof(CompositeSessionContainerController));
        }

        /// <summary>
        /// Runs before the display's set changes, while the old set is still <see cref="CompositeSessionContainerController"/>.
        /// </summary>
        protected virtual void OnCompositeSessionContainerChanging()
        {
            Logger.Debug($"{Title}: leaving set {CompositeSessionContainerController?.DisplayName}");
        }

        /// <summary>
        /// Runs when the primary session of the display's set changed.
        /// </summary>
        protected virtual void OnPrimarySessionChanged()
        {
            NotifyPropertyChanged(nameof(PrimaryCompositeSession));
            NotifyPropertyChanged(nameof(IsLive));
        }

        /// <summary>
        /// Runs when a property was set for every display of a type: a display of that type shows the new value.
        /// </summary>
        protected virtual void HandleWorkbookDisplayPropertyChanged(WorkbookDisplayPropertyChanged workbookDisplayPropertyChanged)
        {
            if (workbookDisplayPropertyChanged.Data.DisplayType == Key)
            {
                NotifyPropertyChanged(workbookDisplayPropertyChanged.Data.PropertyName);
                if (PropertyEvents.TryGetValue(workbookDisplayPropertyChanged.Data.PropertyName, out var propertyEvent))
                {
                    propertyEvent();
                }
            }
        }

        /// <summary>
        /// Runs when the display was associated with another set (or none): the display's data is refreshed.
        /// </summary>
        protected virtual void OnCompositeSessionContainerChanged()
        {
            NotifyPropertyChanged(nameof(IsLive));
            RefreshData();
        }

        /// <summary>
        /// The name of the x-axis mapping the display uses; null when it plots against time.
        /// </summary>
        public virtual string XAxisMappingName => XAxisMappingAdapter?.Name;

        /// <summary>
        /// The x-axis mapping the display uses; null when it plots against time.
        /// </summary>
        public virtual IXAxisMappingAdapter XAxisMappingAdapter => null;

        /// <summary>
        /// Reads the display's data again; the base tells bindings that the session may have changed.
        /// </summary>
        protected virtual void RefreshData()
        {
            NotifyPropertyChanged(nameof(PrimaryCompositeSession));
        }

        /// <summary>
        /// Runs when a composite session of the display's set is being removed.
        /// </summary>
        protected virtual void OnCompositeSessionRemoving(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            Logger.Debug($"{Title}: session {compositeSessionInstanceIdentifier} leaves the set");
        }

        /// <summary>
        /// Runs once a composite session left the display's set: the primary session may have changed.
        /// </summary>
        protected virtual void OnCompositeSessionRemoved(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            NotifyPropertyChanged(nameof(PrimaryCompositeSession));
            NotifyPropertyChanged(nameof(IsLive));
        }

        /// <summary>
        /// Runs when every parameter set of the display was synchronised with the set's sessions.
        /// </summary>
        protected virtual void OnAllParameterSetControllersSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            IsParameterSetSynchedWithSession = true;
        }

        /// <summary>
        /// Runs when the parameter sets kept in the display's model have been loaded.
        /// </summary>
        protected virtual void OnLoadParametersFromModelCompleted(object sender, ParameterSetControllersEventArgs e)
        {
            NotifyPropertyChanged(nameof(ParameterSetProvider));
        }

        /// <summary>
        /// Runs when the parameter sets of a compare-set session have been loaded.
        /// </summary>
        protected virtual void OnLoadCompareSetSessionCompleted(object sender, ParameterSetControllersEventArgs e)
        {
            NotifyPropertyChanged(nameof(ParameterSetProvider));
        }

        /// <summary>
        /// Runs when parameter sets of the display were synchronised with the set's sessions.
        /// </summary>
        protected virtual void OnParameterSetControllerSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            Logger.Debug($"{Title}: {e.ParameterSetControllers.Count} parameter set(s) synchronised with the session");
        }

        /// <summary>
        /// Runs when a parameter of the display is being cleared of its data.
        /// </summary>
        protected virtual void OnParameterClearing(IParameterController parameterController)
        {
            Logger.Debug($"{Title}: clearing parameter {parameterController.Identifier}");
        }

        /// <summary>
        /// Runs once a parameter of the display was cleared of its data: the display's data is refreshed.
        /// </summary>
        protected virtual void OnParameterCleared(IParameterController parameterController)
        {
            RefreshData();
        }

        /// <summary>
        /// Runs when a parameter was added to the display (the base follows its data source changes).
        /// </summary>
        protected virtual void OnParameterAdded(IParameterController parameterController, IParameterSetController parameterSetController)
        {
            parameterController.UnderlyingDataSourceChanged += (s, args) => OnParameterSetControllerUnderlyingDataSourceChanged(parameterSetController);
        }

        /// <summary>
        /// Runs before a parameter leaves the display.
        /// </summary>
        protected virtual void OnParameterRemoving(IParameterController parameterController)
        {
            Logger.Debug($"{Title}: removing parameter {parameterController.Identifier}");
        }

        /// <summary>
        /// Runs once a parameter left the display.
        /// </summary>
        protected virtual void OnParameterRemoved(Guid instanceIdentifier)
        {
            NotifyPropertyChanged(nameof(ParameterSetProvider));
        }

        /// <summary>
        /// Runs once a parameter set left the display.
        /// </summary>
        protected virtual void OnParameterSetControllerRemoved(Guid instanceIdentifier)
        {
            NotifyPropertyChanged(nameof(ParameterSetProvider));
        }

        /// <summary>
        /// Runs when a composite session of the display's set was enabled or disabled: the display's data is refreshed.
        /// </summary>
        protected virtual void OnCompositeSessionEnabledChanged(ICompositeSessionController compositeSessionController)
        {
            RefreshData();
        }

        /// <summary>
        /// Runs when the cursor point of the set's primary session moved.
        /// </summary>
        protected virtual void OnDataPointChanged(ICompositeSessionController compositeSessionController)
        {
            NotifyPropertyChanged(nameof(IsLive));
        }

        /// <summary>
        /// Runs when the reference cursor of the set's primary session moved.
        /// </summary>
        protected virtual void OnReferenceCursorPointChanged()
        {
            NotifyPropertyChanged(nameof(PrimaryCompositeSession));
        }

        /// <summary>
        /// Runs when the reference cursor of the set's primary session was shown or hidden.
        /// </summary>
        protected virtual void OnReferenceCursorStateChanged()
        {
            NotifyPropertyChanged(nameof(PrimaryCompositeSession));
        }

        /// <summary>
        /// Runs when the time range of the set's primary session changed.
        /// </summary>
        protected virtual void OnDataRangeChanged(ICompositeSessionController compositeSessionController)
        {
            NotifyPropertyChanged(nameof(IsLive));
        }

        /// <summary>
        /// Runs when the time range of a session of the set other than the primary one changed.
        /// </summary>
        protected virtual void OnSecondarySessionDataRangeChanged(ICompositeSessionController compositeSessionController)
        {
            Logger.Debug($"{Title}: range of {compositeSessionController.Key} changed");
        }

        /// <summary>
        /// Runs when a session of the set was given another compare mode.
        /// </summary>
        protected virtual void OnSessionCompareModeChanged(CompositeSessionKey compositeSessionKey)
        {
            NotifyPropertyChanged(nameof(CompositeSessionContainerController));
        }

        /// <summary>
        /// Runs when a parameter of the set's data source changed where its data comes from.
        /// </summary>
        protected virtual void OnParameterSetControllerUnderlyingDataSourceChanged(IParameterSetController parameterSetController)
        {
            Logger.Debug($"{Title}: data source of {parameterSetController.Identifier} changed");
        }

        /// <summary>
        /// The display's own context menu options: the display properties entry named after the display.
        /// </summary>
        protected IEnumerable<IContextMenuItemViewModel> GetContextMenuOptionsForDisplay(string displayName, bool addSeparator = false)
        {
            var items = new List<IContextMenuItemViewModel>();
            if (addSeparator)
            {
                items.Add(ContextMenuManager.CreateMenuSeparator());
            }

            items.Add(ContextMenuManager.CreateMenuItem($"{displayName} Properties", new DelegateCommand(ShowDisplayProperties)));
            return items;
        }

        public IEnumerable<IContextMenuItemViewModel> GetPrimaryContextMenuItemsForWindow()
        {
            return GetContextMenuItemsForDisplay();
        }

        public IEnumerable<IContextMenuItemViewModel> GetSecondaryContextMenuItemsForWindow()
        {
            return GetContextMenuKeyboardShortcutsItemsForDisplay(false);
        }

        /// <summary>
        /// The display's common context menu entries: duplicating the display on its page.
        /// </summary>
        protected virtual List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            return new List<IContextMenuItemViewModel>
            {
                ContextMenuManager.CreateMenuItem("Duplicate Display", new DelegateCommand(() => SignalBus.Send(new DuplicateDisplay(Model as Display))))
            };
        }

        /// <summary>
        /// The entries of the display's keyboard commands (display properties), after a separator when asked.
        /// </summary>
        protected List<IContextMenuItemViewModel> GetContextMenuKeyboardShortcutsItemsForDisplay(bool addSeparator = false)
        {
            var items = new List<IContextMenuItemViewModel>();
            if (addSeparator)
            {
                items.Add(ContextMenuManager.CreateMenuSeparator());
            }

            items.Add(ContextMenuManager.CreateMenuItem("Display Properties", "F4", false, new DelegateCommand(ShowDisplayProperties)));
            return items;
        }

        /// <summary>
        /// The property stored in the display's model under the name, else the type's default.
        /// </summary>
        protected T GetPropertyValue<T>([CallerMemberName] string name = null)
        {
            return GetPropertyValue(default(T), name);
        }

        /// <summary>
        /// The property stored in the display's model under the name, else the default.
        /// </summary>
        protected T GetPropertyValue<T>(T defaultValue, [CallerMemberName] string name = null)
        {
            return Model == null ? defaultValue : Model.GetValue(name, defaultValue);
        }

        /// <summary>
        /// Stores the property in the display's model, notifies it and marks the workbook dirty.
        /// </summary>
        protected bool SetPropertyValue<T>(T value, [CallerMemberName] string name = null)
        {
            var changed = !EqualityComparer<T>.Default.Equals(GetPropertyValue<T>(name), value);
            Model?.SetValue(name, value);
            NotifyPropertyChanged(name);
            WorkbookService?.SetWorkbookDirty();
            return changed;
        }

        /// <summary>
        /// Stores the property as <see cref="SetPropertyValue{T}(T,string)"/> when it differs from the current value.
        /// </summary>
        protected bool SetPropertyValue<T>(T currentValue, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, value))
            {
                return false;
            }

            SetPropertyValue(value, name);
            return true;
        }

        /// <summary>
        /// Two texts are (value, name) when the second names a property of the display, else (current value, value) of
        /// the calling property: the generic (value, name) overload would take both forms.
        /// </summary>
        [OverloadResolutionPriority(1)]
        protected bool SetPropertyValue(string first, string second, [CallerMemberName] string name = null)
        {
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            return GetType().GetProperties(flags).Any(p => p.Name == second)
                ? SetPropertyValue<string>(first, second)
                : SetPropertyValue<string>(first, second, name);
        }

        /// <summary>
        /// A colour property kept in the model as text, else the default.
        /// </summary>
        protected Color GetPropertyColorValue(Color defaultValue, [CallerMemberName] string name = null)
        {
            var text = GetPropertyValue<string>(null, name);
            return text == null ? defaultValue : (Color)ColorConverter.ConvertFromString(text);
        }

        /// <summary>
        /// Keeps the colour in the model as text when it differs from the current value.
        /// </summary>
        protected bool SetPropertyColorValue(Color currentValue, Color value, [CallerMemberName] string name = null)
        {
            if (currentValue == value)
            {
                return false;
            }

            SetPropertyValue(value.ConvertToString(), name);
            return true;
        }

        /// <summary>
        /// Removes the property from the display's model (it reads its default again) and notifies it.
        /// </summary>
        protected void RemovePropertyValue(string name)
        {
            Model?.RemoveValue(name);
            NotifyPropertyChanged(name);
        }

        /// <summary>
        /// Runs when the panner of the display's set changed state.
        /// </summary>
        protected virtual void OnPanningStateChanged(PanningState state)
        {
            NotifyPropertyChanged(nameof(IsLive));
        }

        /// <summary>
        /// Notifies a change of a property that is worked out from the model.
        /// </summary>
        protected void NotifyModelPropertyChanged(string name)
        {
            NotifyPropertyChanged(name);
        }

        protected override void OnDisposeManagedResources()
        {
            if (ParameterSetProvider != null)
            {
                ParameterSetProvider.ParameterControllerAdded -= HandleParameterControllerAdded;
                ParameterSetProvider.ParameterControllerRemoved -= HandleParameterControllerRemoved;
                ParameterSetProvider.AllParameterSetControllersSyncedToSession -= HandleAllParameterSetControllersSyncedToSession;
                ParameterSetProvider.ParameterSetControllerSyncedToSession -= HandleParameterSetControllerSyncedToSession;
                ParameterSetProvider.ParameterControllerCleared -= HandleParameterControllerCleared;
                ParameterSetProvider.LoadParametersFromModelCompleted -= HandleLoadParametersFromModelCompleted;
                ParameterSetProvider.LoadCompareSetSessionCompleted -= HandleLoadCompareSetSessionCompleted;
                ParameterSetProvider.ParameterSetControllerRemoved -= HandleParameterSetControllerRemoved;
            }

            if (SessionService != null)
            {
                SessionService.CompositeSessionUnloaded -= HandleCompositeSessionUnloaded;
            }

            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionPointChanged -= HandlePrimaryCompositeSessionPointChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionTimebaseChanged -= HandlePrimaryCompositeSessionTimebaseChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionChanged -= HandlePrimaryCompositeSessionChanged;
                CompositeSessionContainerController.CompositeSessionEnabledChanged -= HandleCompositeSessionEnabledChanged;
                CompositeSessionContainerController.PannerStateChanged -= HandlePannerStateChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionReferencePointChanged -= HandleReferencePointChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionReferenceCursorStateChanged -= HandleReferenceCursorStateChanged;
                CompositeSessionContainerController.CompositeSessionCompareModeChanged -= HandleCompositeSessionCompareModeChanged;
                CompositeSessionContainerController.CompositeSessionAdded -= HandleCompositeSessionAdded;
                foreach (var compositeSession in CompositeSessionContainerController.CompositeSessions)
                {
                    compositeSession.TimebaseChanged -= HandleCompositeSessionTimebaseChanged;
                }
            }

            base.OnDisposeManagedResources();
        }

        private void HandlePrimaryCompositeSessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs e)
        {
            OnPrimarySessionChanged();
        }

        private void HandlePrimaryCompositeSessionPointChanged(object sender, PointChangedEventArgs e)
        {
            OnDataPointChanged(CompositeSessionContainerController?.PrimaryCompositeSession);
        }

        private void HandleCompositeSessionTimebaseChanged(object sender, TimebaseChangedEventArgs e)
        {
            if (sender is ICompositeSessionController compositeSession && compositeSession != CompositeSessionContainerController?.PrimaryCompositeSession)
            {
                OnSecondarySessionDataRangeChanged(compositeSession);
            }
        }

        private void HandleCompositeSessionAdded(object sender, CompositeSessionAddedEventArgs e)
        {
            var compositeSession = CompositeSessionContainerController?.CompositeSessions.FirstOrDefault(s => s.InstanceIdentifier == e.CompositeSessionInstanceIdentifier);
            if (compositeSession != null)
            {
                compositeSession.TimebaseChanged += HandleCompositeSessionTimebaseChanged;
            }
        }

        private void HandleCompositeSessionCompareModeChanged(object sender, SessionCompareModeArgs e)
        {
            var compositeSession = CompositeSessionContainerController?.CompositeSessions.FirstOrDefault(s => s.InstanceIdentifier == e.CompositeSessionInstanceIdentifier);
            if (compositeSession != null)
            {
                OnSessionCompareModeChanged(compositeSession.Key);
            }
        }

        private void HandlePrimaryCompositeSessionTimebaseChanged(object sender, TimebaseChangedEventArgs e)
        {
            OnDataRangeChanged(CompositeSessionContainerController?.PrimaryCompositeSession);
        }

        private void HandleParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            OnParameterAdded(e.Parameter, e.ParameterSetController);
        }

        private void HandleAllParameterSetControllersSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            OnAllParameterSetControllersSyncedToSession(sender, e);
        }

        private void HandleParameterSetControllerRemoved(object sender, ParameterSetControllerEventArgs e)
        {
            OnParameterSetControllerRemoved(e.ParameterSetController.InstanceIdentifier);
        }

        private void HandleLoadParametersFromModelCompleted(object sender, ParameterSetControllersEventArgs e)
        {
            OnLoadParametersFromModelCompleted(sender, e);
        }

        private void HandleLoadCompareSetSessionCompleted(object sender, ParameterSetControllersEventArgs e)
        {
            OnLoadCompareSetSessionCompleted(sender, e);
        }

        private void HandleParameterSetControllerSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            OnParameterSetControllerSyncedToSession(sender, e);
        }

        private void HandleParameterControllerCleared(object sender, ParameterControllerEventArgs e)
        {
            OnParameterClearing(e.Parameter);
            OnParameterCleared(e.Parameter);
        }

        private void HandleParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            OnParameterRemoving(e.Parameter);
            OnParameterRemoved(e.Parameter.InstanceIdentifier);
        }

        private void HandleCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            if (CompositeSessionContainerController != null && e.CompositeSessionContainerInstanceIdentifier == CompositeSessionContainerController.InstanceIdentifier)
            {
                OnCompositeSessionRemoving(e.CompositeSessionInstanceIdentifier);
                OnCompositeSessionRemoved(e.CompositeSessionInstanceIdentifier);
            }
        }

        private void HandleReferencePointChanged(object sender, EventArgs e)
        {
            OnReferenceCursorPointChanged();
        }

        private void HandleReferenceCursorStateChanged(object sender, EventArgs e)
        {
            OnReferenceCursorStateChanged();
        }

        private void HandlePannerStateChanged(object sender, EventArgs e)
        {
            OnPanningStateChanged(((ICompositeSessionContainerController)sender).PannerState());
        }

        private void HandleCompositeSessionEnabledChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            OnCompositeSessionEnabledChanged(e.CompositeSessionController);
        }

        private void ShowDisplayProperties()
        {
            ShowDisplayProperties(PropertyLevel.Display);
        }

        /// <summary>
        /// Opens the display's properties at the level.
        /// </summary>
        protected void ShowDisplayProperties(PropertyLevel propertyLevel)
        {
            DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName, propertyLevel);
        }
    }
}
