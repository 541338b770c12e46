/*
 * Keeps two error filter view models in step with the host: one bound to whichever display is
 * active and one fixed to the global filter id. ConfigureCurrentDisplayTab does all of the syncing
 * and reruns whenever the active display changes, a filter is registered or a workbook loads,
 * copying the active display's title, id and filter availability into both models. The same object
 * also carries the window's size, position and state. It registers these with the layout
 * serializer, gives them a default height and width, and loads them on construction.
 */
using System;
using System.Reactive.Disposables;

using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Filter;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.ErrorFilterDisplay.Interfaces;
using ZenteRix.Plugins.ErrorFilterDisplay.Properties;

using Unit = System.Reactive.Unit;

namespace ZenteRix.Plugins.ErrorFilterDisplay.ViewModel
{
    internal class ErrorFilterDisplayViewModel : ViewModelBase, IErrorFilterDisplayViewModel
    {
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IConfigurationService configurationService;
        private readonly IErrorFilterProvider errorFilterProvider;
        private readonly IWindowLayoutSerializer windowLayoutSerializer;

        /// <summary>
        /// True only when the provider holds a grouped filter configuration for the active
        /// display's identity.
        /// </summary>
        private bool activeDisplayHasErrorFilter;
        private string? activeDisplayTitle;
        private double height;
        private double left;
        private double top;
        private double width;
        /// <summary>
        /// Normal until a saved layout supplies another state.
        /// </summary>
        private System.Windows.WindowState windowState = System.Windows.WindowState.Normal;

        /// <summary>
        /// Order matters here: the handlers are attached before the first sync, the global id is
        /// set before ConfigureCurrentDisplayTab copies values across, and SetDefaultValues runs
        /// before InitialiseLayout, so the size defaults are registered when the layout is loaded.
        /// </summary>
        public ErrorFilterDisplayViewModel(ISignalBus signalBus,
                                           IActiveDisplayManager activeDisplayManager,
                                           IErrorFilterProvider errorFilterProvider,
                                           Func<IErrorFilterViewModel> errorFilterViewModelFactory,
                                           IWindowLayoutSerializer windowLayoutSerializer,
                                           IConfigurationService configurationService)
        {
            this.activeDisplayManager = activeDisplayManager;
            this.errorFilterProvider = errorFilterProvider;
            this.windowLayoutSerializer = windowLayoutSerializer;
            this.configurationService = configurationService;

            this.errorFilterProvider.FilterRegistered += HandleErrorFilterProviderFilterRegistered;
            this.activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayManagerActiveDisplayChanged;
            // The WorkbookLoaded subscription is held in Disposables.
            Disposables.AddSubscription(signalBus, new Action<WorkbookLoaded>(HandleWorkbookLoaded));

            // The two factory calls give two separate models, because that registration is not a
            // single instance.
            ActiveDisplayErrorFilterViewModel = errorFilterViewModelFactory();
            GlobalErrorFilterViewModel = errorFilterViewModelFactory();
            GlobalErrorFilterViewModel.FilterId = GroupedFiltersConstants.GlobalFiltersId;

            ConfigureCurrentDisplayTab();
            SetDefaultValues();
            InitialiseLayout();
        }

        private void HandleWorkbookLoaded(WorkbookLoaded payload)
        {
            // After a workbook loads, the global filter id is set back to the global id.
            GlobalErrorFilterViewModel.FilterId = GroupedFiltersConstants.GlobalFiltersId;
            // Then the active display tab is synced again against the state after the load.
            ConfigureCurrentDisplayTab();
        }

        public IErrorFilterViewModel ActiveDisplayErrorFilterViewModel { get; }

        public bool ActiveDisplayHasErrorFilter
        {
            get => activeDisplayHasErrorFilter;
            set
            {
                // Assigning the current value returns early, so no PropertyChanged is raised.
                if(ActiveDisplayHasErrorFilter == value)
                {
                    return;
                }

                activeDisplayHasErrorFilter = value;
                NotifyPropertyChanged(nameof(ActiveDisplayHasErrorFilter));
            }
        }

        public string? ActiveDisplayTitle
        {
            get => activeDisplayTitle;
            set
            {
                if(ActiveDisplayTitle == value)
                {
                    return;
                }

                activeDisplayTitle = value;
                NotifyPropertyChanged(nameof(ActiveDisplayTitle));
            }
        }

        public IErrorFilterViewModel GlobalErrorFilterViewModel { get; }

        /// <summary>
        /// The geometry properties below are what the layout serializer works with, because
        /// InitialiseLayout registers this object with it.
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

        public System.Windows.WindowState WindowState
        {
            get => windowState;
            set => SetProperty(ref windowState, value);
        }

        private void ConfigureCurrentDisplayTab()
        {
            var scopedDisplayViewModel = activeDisplayManager.GetActiveDisplay();

            // With no active display the flag and title are cleared, but both models keep their
            // previous filter ids and other-display values.
            if(scopedDisplayViewModel == null)
            {
                ActiveDisplayHasErrorFilter = false;
                ActiveDisplayTitle = null;
                return;
            }

            ActiveDisplayTitle = scopedDisplayViewModel.Title;
            // Only whether a configuration exists matters here; the returned filter is not used.
            ActiveDisplayHasErrorFilter = errorFilterProvider.TryGetGroupedFiltersConfigurationFor(scopedDisplayViewModel.ScopeIdentity.Identity, out var filter);

            // The id is set even when no configuration exists. For example, an active display with
            // identity X and no registered filters gives FilterId X with
            // ActiveDisplayHasErrorFilter false, so the global model gets ActiveDisplayIsAvailable
            // false.
            ActiveDisplayErrorFilterViewModel.FilterId = scopedDisplayViewModel.ScopeIdentity.Identity;

            // The global model is given the active display's name, filter id and availability;
            // these lines depend on the values set just above.
            GlobalErrorFilterViewModel.OtherDisplayName = ActiveDisplayTitle;
            GlobalErrorFilterViewModel.OtherDisplayFilterId = ActiveDisplayErrorFilterViewModel.FilterId;
            GlobalErrorFilterViewModel.ActiveDisplayIsAvailable = ActiveDisplayHasErrorFilter;
        }

        private void HandleActiveDisplayManagerActiveDisplayChanged(object? sender, ScopeIdentityEventArgs args)
        {
            ConfigureCurrentDisplayTab();
        }

        private void HandleErrorFilterProviderFilterRegistered(object? sender, EventArgs e)
        {
            ConfigureCurrentDisplayTab();
        }

        private void InitialiseLayout()
        {
            // Registration under the error filter settings category comes before LoadLayout for
            // this object.
            windowLayoutSerializer.RegisterWindow(this, Resources.SettingsCategoryErrorFilter);
            windowLayoutSerializer.LoadLayout(this);
        }

        /// <summary>
        /// Stores an integer default for the given setting name under the error filter category and
        /// layout subcategory.
        /// </summary>
        private void RegisterDefaultLayoutSetting(string setting, int value)
        {
            configurationService.RegisterDefaultValue(
                                                      Resources.SettingsCategoryErrorFilter,
                                                      Resources.SettingsSubCategoryLayout,
                                                      setting,
                                                      value,
                                                      false);
        }

        private void SetDefaultValues()
        {
            // The defaults are 600 high and 800 wide.
            RegisterDefaultLayoutSetting(Resources.SettingHeight, 600);
            RegisterDefaultLayoutSetting(Resources.SettingWidth, 800);
        }
    }
}
