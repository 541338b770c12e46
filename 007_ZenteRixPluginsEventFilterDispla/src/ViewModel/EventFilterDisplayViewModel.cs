/*
 * Serves as the view model of the event filter window. It keeps two filter view models, one for
 * the active display and one for global filters, pointed at whichever display is currently active.
 * The constructor subscribes to filter registration, active-display changes and the WorkbookLoaded
 * signal, and each of these re-runs ConfigureCurrentDisplayTab. It also exposes window position,
 * size and state as an IWindowLayout. It registers default height and width before asking the
 * layout serializer to load a saved layout.
 */
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Filter;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.EventFilterDisplay.Interfaces;
using System;
using System.Reactive.Disposables;
using System.Windows;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api;
using ZenteRix.Plugins.EventFilterDisplay.Properties;

namespace ZenteRix.Plugins.EventFilterDisplay.ViewModel
{
    internal class EventFilterDisplayViewModel : ViewModelBase, IEventFilterDisplayViewModel, IWindowLayout
    {
        private readonly IActiveDisplayManager activeDisplayManager;
        private bool activeDisplayHasEventFilter;
        private string activeDisplayTitle;
        private readonly IConfigurationService configurationService;
        /// <summary>
        /// Holds the WorkbookLoaded signal subscription added in the constructor.
        /// </summary>
        private readonly CompositeDisposable disposables = new();
        private readonly IEventFilterProvider eventFilterProvider;
        private double height;
        private double left;
        private readonly IWindowLayoutSerializer windowLayoutSerializer;
        private double top;
        private double width;
        private WindowState windowState;

        public EventFilterDisplayViewModel(ISignalBus signalBus, IActiveDisplayManager activeDisplayManager,
            IEventFilterProvider eventFilterProvider, Func<IEventFilterViewModel> eventFilterViewModelFactory, IWindowLayoutSerializer windowLayoutSerializer, IConfigurationService configurationService)
        {
            this.activeDisplayManager = activeDisplayManager;
            this.eventFilterProvider = eventFilterProvider;
            this.windowLayoutSerializer = windowLayoutSerializer;
            this.configurationService = configurationService;
            this.eventFilterProvider.FilterRegistered += this.HandleEventFilterProviderFilterRegistered;
            this.activeDisplayManager.ActiveDisplayChanged += this.HandleActiveDisplayManagerActiveDisplayChanged;
            disposables.AddSubscription<WorkbookLoaded>(signalBus, this.HandleWorkbookLoaded);
            // The factory is called twice to get two separate instances, because the filter view
            // model type is not registered as a single instance. Only the second one is given the
            // global filters id.
            ActiveDisplayEventFilterViewModel = eventFilterViewModelFactory();
            GlobalEventFilterViewModel = eventFilterViewModelFactory();
            GlobalEventFilterViewModel.FilterId = GroupedFiltersConstants.GlobalFiltersId;
            // Default layout values are registered before InitialiseLayout, so they are already in
            // place when LoadLayout runs.
            this.ConfigureCurrentDisplayTab();
            this.SetDefaultValues();
            this.InitialiseLayout();
        }

        private void HandleWorkbookLoaded(WorkbookLoaded payload)
        {
            // Clears the global view model's FilterId to an empty string and then re-reads the
            // active display.
            GlobalEventFilterViewModel.FilterId = string.Empty;
            this.ConfigureCurrentDisplayTab();
        }

        public IEventFilterViewModel ActiveDisplayEventFilterViewModel { get; }

        /// <summary>
        /// The setter returns early on an unchanged value, so bindings are only notified of real
        /// changes. ActiveDisplayTitle behaves the same way.
        /// </summary>
        public bool ActiveDisplayHasEventFilter
        {
            get => activeDisplayHasEventFilter;
            set
            {
                if (this.ActiveDisplayHasEventFilter == value)
                {
                    return;
                }

                activeDisplayHasEventFilter = value;
                this.NotifyPropertyChanged(nameof(ActiveDisplayHasEventFilter));
            }
        }

        public string ActiveDisplayTitle
        {
            get => activeDisplayTitle;
            set
            {
                if (this.ActiveDisplayTitle == value)
                {
                    return;
                }

                activeDisplayTitle = value;
                this.NotifyPropertyChanged(nameof(ActiveDisplayTitle));
            }
        }

        public IEventFilterViewModel GlobalEventFilterViewModel { get; }

        /// <summary>
        /// Height, Left, Top, Width and WindowState are the IWindowLayout values the serializer
        /// reads and writes for this window once it is registered.
        /// </summary>
        public double Height
        {
            get => height;
            set => SetProperty(ref height, value);
        }

        public double Left
        {
            get => left;
            set => SetProperty(ref left, value);
        }

        public string Title => Resources.Title;

        public double Top
        {
            get => top;
            set => SetProperty(ref top, value);
        }

        public double Width
        {
            get => width;
            set => SetProperty(ref width, value);
        }

        public WindowState WindowState
        {
            get => windowState;
            set => SetProperty(ref windowState, value);
        }

        /// <summary>
        /// Recomputes all display-dependent state from the manager's current active display. For a
        /// display with a registered grouped filter configuration, ActiveDisplayHasEventFilter
        /// becomes true and both filter view models receive that display's scope identity and
        /// title. When no display is active, only the flag and title are reset, to false and null.
        /// The filter view models keep whatever ids and names they last had.
        /// </summary>
        private void ConfigureCurrentDisplayTab()
        {
            var currentTab = activeDisplayManager.GetActiveDisplay();
            if (currentTab is not null)
            {
                this.ActiveDisplayTitle = currentTab.Title;
                this.ActiveDisplayHasEventFilter =
                    eventFilterProvider.TryGetGroupedFiltersConfigurationFor(currentTab.ScopeIdentity.Identity, out _);
                this.ActiveDisplayEventFilterViewModel.FilterId = currentTab.ScopeIdentity.Identity;
                this.GlobalEventFilterViewModel.OtherDisplayName = ActiveDisplayTitle;
                // The global view model receives the active display's id and name, so it can refer
                // to that display alongside the global filters.
                this.GlobalEventFilterViewModel.OtherDisplayFilterId = this.ActiveDisplayEventFilterViewModel.FilterId;
                this.GlobalEventFilterViewModel.ActiveDisplayIsAvailable = ActiveDisplayHasEventFilter;
            }
            else
            {
                this.ActiveDisplayHasEventFilter = false;
                this.ActiveDisplayTitle = null;
            }
        }

        /// <summary>
        /// Ignores the event arguments and re-queries the manager, so the result matches
        /// ConfigureCurrentDisplayTab's view of the active display.
        /// </summary>
        private void HandleActiveDisplayManagerActiveDisplayChanged(object sender, ScopeIdentityEventArgs args)
        {
            this.ConfigureCurrentDisplayTab();
        }

        /// <summary>
        /// A newly registered filter can make ActiveDisplayHasEventFilter change for the current
        /// display, so the display state is recomputed.
        /// </summary>
        private void HandleEventFilterProviderFilterRegistered(object sender, EventArgs e)
        {
            this.ConfigureCurrentDisplayTab();
        }

        private void InitialiseLayout()
        {
            windowLayoutSerializer.RegisterWindow(this, Resources.SettingsCategoryEventFilter);
            windowLayoutSerializer.LoadLayout(this);
        }

        /// <summary>
        /// Stores each default under the event filter category and its layout subcategory, the
        /// category the window is registered with for layout saving.
        /// </summary>
        private void RegisterDefaultLayoutSetting(string setting, int value)
        {
            this.configurationService.RegisterDefaultValue(Resources.SettingsCategoryEventFilter,
                Resources.SettingsSubCategoryLayout, setting, value);
        }

        private void SetDefaultValues()
        {
            // A new layout defaults to 600 by 800.
            RegisterDefaultLayoutSetting(Resources.SettingHeight, 600);
            RegisterDefaultLayoutSetting(Resources.SettingWidth, 800);
        }
    }
}
