using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Properties;

namespace ZenteRix.Client.Presentation.ParameterBrowser
{
    /// <summary>
    /// <see cref="IParameterBrowserController"/>: browses the set of the active display (the first loaded set while no
    /// display is active). The parameters of the selected group (all the set's parameters while none is selected) are
    /// shown when the browser may show them, they pass the type switches and their identifier, name or description holds
    /// the filter text (any case). The switches start from the parameter browser's settings (on when not set). The
    /// presenter of the selected parameters is the one registered for the active display's type.
    /// </summary>
    public sealed class ParameterBrowserController : IParameterBrowserController
    {
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly ILifetimeScope lifetimeScope;
        private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;
        private readonly ISessionService sessionService;
        private IReadOnlyList<IParameterSet> filteredParameters = Array.Empty<IParameterSet>();
        private string filterText = string.Empty;
        private IParameterGroup selectedParameterGroup;
        private bool showFunctions;
        private bool showSlowRowParameters;
        private bool showVirtualParameters;

        public ParameterBrowserController(IActiveDisplayManager activeDisplayManager, ISessionService sessionService,
            ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry, IConfigurationService configurationService,
            ILifetimeScope lifetimeScope)
        {
            this.activeDisplayManager = activeDisplayManager;
            this.sessionService = sessionService;
            this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
            this.lifetimeScope = lifetimeScope;

            // The settings are read only here. Changing a switch later doesn't write it back to
            // the configuration.
            showFunctions = GetSettingValue(configurationService, PlatformResources.SettingShowFunctions);
            showSlowRowParameters = GetSettingValue(configurationService, PlatformResources.SettingShowSlowRowParameters);
            showVirtualParameters = GetSettingValue(configurationService, PlatformResources.SettingShowVirtualParameters);

            // These subscriptions are removed in Dispose.
            activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayChanged;
            activeDisplayManager.ActiveDisplayRemoved += HandleActiveDisplayRemoved;
            sessionService.CompositeSessionLoaded += HandleCompositeSessionLoadedOrUnloaded;
            sessionService.CompositeSessionUnloaded += HandleCompositeSessionLoadedOrUnloaded;
            sessionService.CompositeSessionParametersChanged += HandleCompositeSessionParametersChanged;

            // Set up before any display event arrives, so the presenter matches the display active
            // at construction.
            RefreshSelectedParameterPresenterInstance();
        }

        public event EventHandler<ParameterBrowserRefreshEventArgs> Refreshed;

        public event EventHandler ParameterGroupsSynchronised;

        public event EventHandler FilteredParametersChanged;

        public event EventHandler ParametersRefreshed;

        public event EventHandler SelectedCompositeSessionContainerControllerChanged;

        public event EventHandler ParameterTypeFilterChanged;

        public event EventHandler SelectedParameterPresenterInstanceChanged;

        public ICompositeSessionContainerController SelectedCompositeSessionContainerController { get; private set; }

        public IEnumerable<IParameterGroup> ParameterGroups =>
            SelectedCompositeSessionContainerController?.ParameterGroups ?? Enumerable.Empty<IParameterGroup>();

        public IParameterGroup SelectedParameterGroup
        {
            get => selectedParameterGroup;
            set
            {
                // Compared by reference. Setting the same group does no refresh, while any other
                // value, including null, refilters.
                if (ReferenceEquals(selectedParameterGroup, value))
                {
                    return;
                }

                selectedParameterGroup = value;
                RefreshParameters();
            }
        }

        public IReadOnlyList<IParameterSet> FilteredParameters => filteredParameters;

        public string FilterText
        {
            get => filterText;
            set
            {
                // Null is stored as empty, so IsShown can use Length and IndexOf without null
                // checks.
                value ??= string.Empty;
                if (filterText == value)
                {
                    return;
                }

                filterText = value;
                RefreshParameters();
            }
        }

        public bool ShowFunctions
        {
            get => showFunctions;
            set => SetTypeFilter(ref showFunctions, value);
        }

        public bool ShowSlowRowParameters
        {
            get => showSlowRowParameters;
            set => SetTypeFilter(ref showSlowRowParameters, value);
        }

        public bool ShowVirtualParameters
        {
            get => showVirtualParameters;
            set => SetTypeFilter(ref showVirtualParameters, value);
        }

        public SelectedParameterPresenterInstance SelectedParameterPresenterInstance { get; private set; }

        public void Refresh()
        {
            // The active display's set wins. Without one, the first loaded set is used; with none
            // loaded, null.
            var compositeSessionContainerController = activeDisplayManager.GetActiveDisplay()?.CompositeSessionContainerController ??
                                                      sessionService.CompositeSessionContainerControllers.FirstOrDefault();
            var changed = !ReferenceEquals(SelectedCompositeSessionContainerController, compositeSessionContainerController);
            SelectedCompositeSessionContainerController = compositeSessionContainerController;
            if (changed)
            {
                // A group of the set browsed before is not a group of this one.
                selectedParameterGroup = null;
            }

            // Refreshed is raised on every call, even when the set is unchanged. The change event
            // follows only when it changed.
            Refreshed?.Invoke(this, new ParameterBrowserRefreshEventArgs(compositeSessionContainerController));
            if (changed)
            {
                SelectedCompositeSessionContainerControllerChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void RefreshParameters()
        {
            var compositeSessionContainerController = SelectedCompositeSessionContainerController;
            // No set gives an empty list. No selected group gives all of the set's parameters.
            IEnumerable<IParameterSet> parameters = compositeSessionContainerController == null
                ? Enumerable.Empty<IParameterSet>()
                : selectedParameterGroup == null
                    ? compositeSessionContainerController.Parameters
                    : compositeSessionContainerController.GetParametersForGroup(selectedParameterGroup.Identifier);

            // Made into a list once, so later reads of FilteredParameters don't rerun the filter.
            filteredParameters = parameters.Where(IsShown).ToList();
            // Both events are raised on every refilter, even when the result is the same.
            FilteredParametersChanged?.Invoke(this, EventArgs.Empty);
            ParametersRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public bool CanAddParameters()
        {
            return activeDisplayManager.GetActiveDisplay()?.ParameterSetProvider?.CanAddParameters == true;
        }

        public void AddParameters(IEnumerable<IParameterSet> parameterSets)
        {
            var parameterSetProvider = activeDisplayManager.GetActiveDisplay()?.ParameterSetProvider;
            // The check is repeated here. While the display can't add parameters, nothing is added
            // and no error is given.
            if (parameterSetProvider == null || !parameterSetProvider.CanAddParameters)
            {
                return;
            }

            foreach (var parameterSet in parameterSets)
            {
                parameterSetProvider.AddParameterSet(parameterSet);
            }
        }

        public void Dispose()
        {
            activeDisplayManager.ActiveDisplayChanged -= HandleActiveDisplayChanged;
            activeDisplayManager.ActiveDisplayRemoved -= HandleActiveDisplayRemoved;
            sessionService.CompositeSessionLoaded -= HandleCompositeSessionLoadedOrUnloaded;
            sessionService.CompositeSessionUnloaded -= HandleCompositeSessionLoadedOrUnloaded;
            sessionService.CompositeSessionParametersChanged -= HandleCompositeSessionParametersChanged;
        }

        private static bool GetSettingValue(IConfigurationService configurationService, string settingName)
        {
            // A missing setting shows the parameters of that type.
            return !configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryParameterBrowser,
                       PlatformResources.SettingsSubCategoryGeneral, settingName, out var value) || value;
        }

        private bool IsShown(IParameterSet parameterSet)
        {
            return parameterSet.ShowInBrowser
                   && (showFunctions || !parameterSet.IsFunction)
                   && (showSlowRowParameters || !parameterSet.IsSlowRow)
                   && (showVirtualParameters || !parameterSet.IsVirtual)
                   && (filterText.Length == 0 || Holds(parameterSet.Identifier) || Holds(parameterSet.Name) || Holds(parameterSet.Description));
        }

        private bool Holds(string text)
        {
            // A null field never matches. The match is a substring anywhere, in any case: "spd"
            // matches "WheelSpd".
            return text != null && text.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void SetTypeFilter(ref bool field, bool value)
        {
            if (field == value)
            {
                return;
            }

            field = value;
            // Raised before the refilter, so its handlers still see the old FilteredParameters.
            ParameterTypeFilterChanged?.Invoke(this, EventArgs.Empty);
            RefreshParameters();
        }

        private void HandleActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
        {
            // The presenter is replaced before Refresh, so handlers of Refreshed see the new one.
            RefreshSelectedParameterPresenterInstance();
            Refresh();
        }

        private void HandleActiveDisplayRemoved(object sender, EventArgs e)
        {
            RefreshSelectedParameterPresenterInstance();
            Refresh();
        }

        private void HandleCompositeSessionLoadedOrUnloaded(object sender, EventArgs e)
        {
            Refresh();
        }

        private void HandleCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            var compositeSessionContainerController = SelectedCompositeSessionContainerController;
            if (compositeSessionContainerController == null ||
                compositeSessionContainerController.CompositeSessions.All(c => !ReferenceEquals(c, e.CompositeSessionController)))
            {
                return;
            }

            ParameterGroupsSynchronised?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The presenter registered under the active display's type, made and given the display's selected parameters.
        /// </summary>
        private void RefreshSelectedParameterPresenterInstance()
        {
            IDisplayViewModel display = activeDisplayManager.GetActiveDisplay();
            // No active display, or no registration for its key, leaves the instance null.
            var registration = display == null ? null : selectedParameterPresenterRegistry.GetRegistration(display.Key);
            SelectedParameterPresenterInstance instance = null;
            // Both the view and the view model must resolve to the expected interfaces. Otherwise
            // there is no presenter.
            if (registration != null &&
                lifetimeScope.ResolveOptional(registration.ViewType) is ISelectedParameterPresenterView view &&
                lifetimeScope.ResolveOptional(registration.ViewModelType) is ISelectedParameterPresenterViewModel viewModel)
            {
                viewModel.SetParameters(display.ScopeIdentity);
                instance = new SelectedParameterPresenterInstance(view, viewModel);
            }

            SelectedParameterPresenterInstance = instance;
            // Raised on every call, even when the instance stays null.
            SelectedParameterPresenterInstanceChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
