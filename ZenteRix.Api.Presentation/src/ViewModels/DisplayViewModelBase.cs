using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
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

        protected DisplayViewModelBase(ILogger logger, ISignalBus signalBus, IAtlasMetrics metrics,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IDialogProvider dialogProvider,
            IContextMenuManager contextMenuManager, IShutdownProcessRegistry shutdownProcessRegistry,
            IActiveDisplayManager activeDisplayManager, IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            ISessionService sessionService, IWorkbookService workbookService,
            IDisplayPropertiesController displayPropertiesController, IParameterSetProvider parameterSetProvider,
            IParameterSetProviderCacheService parameterSetProviderCacheService,
            IParameterPropertiesController parameterPropertiesController, IWindowLoader windowLoader)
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
            }

            Subscribe<WorkbookDisplayPropertyChanged>(HandleWorkbookDisplayPropertyChanged);
        }

        public event EventHandler CompositeSessionContainerChanged;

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

        IParameterSetProvider IDisplayViewModel.ParameterSetProvider => ParameterSetProvider;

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

        protected IParameterSetProvider ParameterSetProvider { get; }

        protected IParameterSetProviderCacheService ParameterSetProviderCacheService { get; }

        protected IParameterPropertiesController ParameterPropertiesController { get; }

        protected IWindowLoader WindowLoader { get; }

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
        public void SetCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, bool save)
        {
            OnCompositeSessionContainerChanging();
            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionPointChanged -= HandlePrimaryCompositeSessionPointChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionTimebaseChanged -= HandlePrimaryCompositeSessionTimebaseChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionChanged -= HandlePrimaryCompositeSessionChanged;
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
        /// Runs when the display was associated with another set (or none).
        /// </summary>
        protected virtual void OnCompositeSessionContainerChanged()
        {
            NotifyPropertyChanged(nameof(IsLive));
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
        protected List<IContextMenuItemViewModel> GetContextMenuKeyboardShortcutsItemsForDisplay(bool addSeparator)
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
            }

            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionPointChanged -= HandlePrimaryCompositeSessionPointChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionTimebaseChanged -= HandlePrimaryCompositeSessionTimebaseChanged;
                CompositeSessionContainerController.PrimaryCompositeSessionChanged -= HandlePrimaryCompositeSessionChanged;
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

        private void HandlePrimaryCompositeSessionTimebaseChanged(object sender, TimebaseChangedEventArgs e)
        {
            OnDataRangeChanged(CompositeSessionContainerController?.PrimaryCompositeSession);
        }

        private void HandleParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            var parameterSetController = e.ParameterSetController;
            e.Parameter.UnderlyingDataSourceChanged += (s, args) => OnParameterSetControllerUnderlyingDataSourceChanged(parameterSetController);
        }

        private void ShowDisplayProperties()
        {
            DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName, PropertyLevel.Display);
        }
    }
}
