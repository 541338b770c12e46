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
        private bool isActive;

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
        }

        public event EventHandler CompositeSessionContainerChanged;

        /// <summary>
        /// The display's model.
        /// </summary>
        public Display Display => Model as Display;

        /// <summary>
        /// The name under which the plug-in registered the display's parameter properties view model; null for a
        /// display without parameter properties.
        /// </summary>
        public virtual string ParameterPropertiesViewName => null;

        public bool ForceRemove { get; set; }

        public bool IsLockedToCurrentAssociation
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
        /// The name under which the plug-in registered the display's properties view model.
        /// </summary>
        public abstract string DisplayPropertiesViewName { get; }

        /// <summary>
        /// The display type's key.
        /// </summary>
        public abstract string Key { get; }

        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value);
        }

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
        /// Sets the display's properties to their first values in a new model.
        /// </summary>
        public abstract void InitialiseModel();

        /// <summary>
        /// Associates the display with the loaded set of the identifier (Empty or unknown: with none) and tells
        /// listeners; with save the model keeps the set's number.
        /// </summary>
        public void SetCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, bool save)
        {
            CompositeSessionContainerController = compositeSessionContainerIdentifier == CompositeSessionContainerIdentifier.Empty
                ? null
                : SessionService.CompositeSessionContainerControllers.FirstOrDefault(c => c.InstanceIdentifier == compositeSessionContainerIdentifier);
            if (save && Display != null)
            {
                Display.CompositeSessionContainerSetNumber = CompositeSessionContainerController?.SetNumber ?? 0;
            }

            NotifyPropertyChanged(nameof(CompositeSessionContainerController));
            CompositeSessionContainerChanged?.Invoke(this, EventArgs.Empty);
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

        private void ShowDisplayProperties()
        {
            DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName, PropertyLevel.Display);
        }
    }
}
