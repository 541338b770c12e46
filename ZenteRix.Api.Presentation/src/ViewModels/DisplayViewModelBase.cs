using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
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
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Workbooks;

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
            }

            if (sessionService != null)
            {
                sessionService.CompositeSessionUnloaded += HandleCompositeSessionUnloaded;
            }

            Subscribe<WorkbookDisplayPropertyChanged>(HandleWorkbookDisplayPropertyChanged);
        }

        public event EventHandler CompositeSessionContainerChanged;

        public event NotifyCollectionChangedEventHandler NestedDisplaysCollectionChanged
        {
            add => nestedDisplays.CollectionChanged += value;
            remove => nestedDisplays.CollectionChanged -= value;
        }

        public IList<IDisplayViewModel> NestedDisplays => nestedDisplays;

        public bool IsFloating { get; set; }

        public bool IsParameterSetSynchedWithSession { get; private set; }

        /// <summary>
        /// Recalculates the display's calculated parameters: its data is read again.
        /// </summary>
        public void ForceRefreshCalculatedParameters()
        {
            RefreshData();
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

        protected IAtlasMetrics Metrics { get; }

        protected IAtlasEnvironmentInfoProvider AtlasEnvironmentInfoProvider { get; }

        protected IDialogProvider DialogProvider { get; }

        protected IShutdownProcessRegistry ShutdownProcessRegistry { get; }

        protected IActiveDisplayManager ActiveDisplayManager { get; }

        protected IDispatcherSchedulerProvider DispatcherSchedulerProvider { get; }

        protected IWorkbookService WorkbookService { get; }

        protected IDisplayPropertiesController DisplayPropertiesController { get; }

        public IParameterSetProvider ParameterSetProvider { get; }

        protected IParameterSetProviderCacheService ParameterSetProviderCacheService { get; }

        protected IParameterPropertiesController ParameterPropertiesController { get; }

        protected IWindowLoader WindowLoader { get; }

        /// <summary>
        /// Subscriptions and other objects disposed with the display.
        /// </summary>
        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        /// <summary>
        /// The primary session of the display's set; null when there is none.
        /// </summary>
        public ICompositeSessionController PrimaryCompositeSession => CompositeSessionContainerController?.PrimaryCompositeSession;

        /// <summary>
        /// Sets the display's properties to their first values in a new model: the base stores the background colour.
        /// </summary>
        public virtual void InitialiseModel()
        {
            SetPropertyValue(BackgroundColor, nameof(BackgroundColor));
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
            }

            CompositeSessionContainerController = compositeSessionContainerIdentifier == CompositeSessionContainerIdentifier.Empty
                ? null
                : SessionService.CompositeSessionContainerControllers.FirstOrDefault(c => c.InstanceIdentifier == compositeSessionContainerIdentifier);
            if (save && Display != null)
            {
                Display.CompositeSessionContainerSetNumber = CompositeSessionContainerController?.SetNumber ?? 0;
            }

            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionPointChanged += HandlePrimaryCompositeSessionPointChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionTimebaseChanged += HandlePrimaryCompositeSessionTimebaseChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionChanged += HandlePrimaryCompositeSessionChanged;
                CompositeSessionContainerController.CompositeSessionEnabledChanged += HandleCompositeSessionEnabledChanged;
                CompositeSessionContainerController.PannerStateChanged += HandlePannerStateChanged;
            }

            NotifyPropertyChanged(nameof(CompositeSessionContainerController));
            OnCompositeSessionContainerChanged();
            CompositeSessionContainerChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Whether the display's set shows a live session.
        /// </summary>
        public bool IsLive => CompositeSessionContainerController?.PrimaryCompositeSession?.State == SessionState.RecordingLive;

        /// <summary>
        /// The most parameters the display takes.
        /// </summary>
        protected int MaximumNumberOfParameters { get; private set; } = int.MaxValue;

        protected void SetMaximumNumberOfParameters(int maximumNumberOfParameters)
        {
            MaximumNumberOfParameters = maximumNumberOfParameters;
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
        /// Runs when the time range of the set's primary session changed.
        /// </summary>
        protected virtual void OnDataRangeChanged(ICompositeSessionController compositeSessionController)
        {
            NotifyPropertyChanged(nameof(IsLive));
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
        protected IEnumerable<IContextMenuItemViewModel> GetContextMenuOptionsForDisplay(string displayName, bool addSeparator)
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
        protected void SetPropertyValue<T>(T value, [CallerMemberName] string name = null)
        {
            Model?.SetValue(name, value);
            NotifyPropertyChanged(name);
            WorkbookService?.SetWorkbookDirty();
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
            }

            Disposables.Dispose();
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
            IsParameterSetSynchedWithSession = true;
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
            }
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
