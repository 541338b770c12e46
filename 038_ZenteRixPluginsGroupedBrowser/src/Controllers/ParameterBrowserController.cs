/*
 * Supplies the parameter side of the grouped browser: it asks a parameter source for groups and
 * parameters, prunes groups that lead to no parameters, and exposes the selected group's
 * parameters filtered by the show-functions, slow-row and virtual flags. Data flows from
 * RefreshGroups to RefreshGroupParameters to RefreshFiltered, each step feeding the next, and the
 * Groups and Filtered setters raise the refresh events that the aggregator listens to. Session
 * events and bus signals trigger refreshes through a throttle, while choosing a session swaps the
 * source and refreshes on the dispatcher. Settings read from configuration seed the three flags
 * and decide whether an unassigned group is offered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;
using ZenteRix.Platform.Properties;

namespace ZenteRix.Plugins.GroupedBrowser.Controllers
{
    internal sealed class ParameterBrowserController : IParameterBrowserController
    {
        #region Constants

        /// <summary>
        /// Interval, in milliseconds, given to the throttle that runs refreshes caused by session
        /// changes.
        /// </summary>
        private const double MinimumConfigurationUpdateInterval = 4000d;

        #endregion

        #region Fields

        /// <summary>
        /// Holds the signal bus subscriptions so that Dispose can release them together.
        /// </summary>
        private readonly CompositeDisposable compositeDisposable;
        private readonly IConfigurationService configurationService;

        private readonly IInvalidateThrottle<Action> configurationUpdateThrottle;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Created once, so the same unassigned group instance is offered on every refresh and
        /// still equals a selection held from before.
        /// </summary>
        private readonly ParameterBrowserGroup unassignedGroup;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private IReadOnlyList<IBrowserGroupItem> filtered;

        private IReadOnlyList<IBrowserGroup> groups;

        private IBrowserGroup selectedGroup;
        /// <summary>
        /// Unfiltered parameters of the selected group, kept so that flag changes can refilter
        /// without asking the source again.
        /// </summary>
        private IReadOnlyList<ParameterBrowserGroupItem> selectedGroupParameters;

        private bool showFunctions;
        private bool showSlowRowParameters;

        private bool showVirtualParameters;

        /// <summary>
        /// Where groups and parameters come from: all loaded sessions at first, replaced later by
        /// SetSelectedSession.
        /// </summary>
        private IParameterSource parameterSource;
        #endregion

        public ParameterBrowserController(
            ISignalBus signalBus,
            ISessionService sessionService,
            IInvalidateThrottleFactory invalidateThrottleFactory,
            IConfigurationService configurationService,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            this.compositeDisposable = new CompositeDisposable();

            this.signalBus = signalBus;
            this.sessionService = sessionService;
            this.configurationService = configurationService;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;

            this.configurationUpdateThrottle = invalidateThrottleFactory.Create<Action>(ParameterBrowserController.ThrottledRefresh, TimeSpan.FromMilliseconds(ParameterBrowserController.MinimumConfigurationUpdateInterval));

            this.unassignedGroup= new ParameterBrowserGroup(PlatformResources.ParameterGroupIdentifierUnassigned, PlatformResources.ParameterGroupIdentifierUnassigned);

            this.parameterSource = new AllLoadedSessionsParameterSource(this.sessionService);

            // Subscriptions are set up first and the initial group build follows; RefreshGroups
            // also assigns selectedGroupParameters before InitialiseSettings triggers
            // RefreshFiltered through the flag setters.
            this.SubscribeToEvents();
            this.SubscribeToSignals();

            this.RefreshGroups();

            this.InitialiseSettings();
        }

        #region Events

        public event EventHandler<BrowserGroupItemActionRequestedEventArgs> BrowserGroupItemActionRequested;
        public event EventHandler FilteredRefreshed;
        public event EventHandler GroupsRefreshed;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public IReadOnlyList<IBrowserGroupItem> Filtered
        {
            [DebuggerStepThrough]
            get => this.filtered;
            private set
            {
                // If the value is null, something went horribly wrong despite doing our due diligence.
                // If the value is an empty list and nothing was held before, simply do nothing.
                // Otherwise store the value and pass it along to the composite controller.
                if (value == null || (value.Count == 0 && (this.filtered == null || this.filtered.Count == 0)))
                {
                    return;
                }

                // An empty list is still stored and announced when items were held before, so
                // listeners see the list cleared; e.g. going from 5 items to 0 raises
                // FilteredRefreshed, but going from 0 to 0 does not.
                this.filtered = value;
                this.FilteredRefreshed?.Invoke(this, EventArgs.Empty);
            }
        }

        public IReadOnlyList<IBrowserGroup> Groups
        {
            [DebuggerStepThrough]
            get => this.groups;
            private set
            {
                // Handle the same way as the `Filtered` property above.
                if (value == null || (value.Count == 0 && (this.groups == null || this.groups.Count == 0)))
                {
                    return;
                }

                this.groups = value;
                this.GroupsRefreshed?.Invoke(this, EventArgs.Empty);
            }
        }

        public IBrowserGroup SelectedGroup
        {
            [DebuggerStepThrough]
            get => this.selectedGroup;
            set
            {
                // Don't do anything if we didn't update the selected group.
                if (Equals(this.SelectedGroup, value))
                {
                    return;
                }

                this.selectedGroup = value;
                // Raised before refreshing so the aggregator can pass the new selection on to the
                // other controllers; the filtered list follows in RefreshGroupParameters.
                this.OnPropertyChanged();

                this.RefreshGroupParameters();
            }
        }

        public bool ShowFunctions
        {
            [DebuggerStepThrough]
            get => this.showFunctions;
            set
            {
                if (this.showFunctions == value)
                {
                    return;
                }

                // The flag setters only refilter the held parameters; they raise no
                // PropertyChanged.
                this.showFunctions = value;

                this.RefreshFiltered();
            }
        }

        public bool ShowSlowRowParameters
        {
            [DebuggerStepThrough]
            get => this.showSlowRowParameters;
            set
            {
                if (this.showSlowRowParameters == value)
                {
                    return;
                }

                this.showSlowRowParameters = value;

                this.RefreshFiltered();
            }
        }

        public bool ShowVirtualParameters
        {
            [DebuggerStepThrough]
            get => this.showVirtualParameters;
            set
            {
                if (this.showVirtualParameters == value)
                {
                    return;
                }

                this.showVirtualParameters = value;

                this.RefreshFiltered();
            }
        }

        #endregion

        #region Public Methods

        public void SetSelectedSession(ICompositeSessionController selectedSession)
        {
            // A null session gives an empty source rather than falling back to all loaded
            // sessions.
            this.parameterSource = selectedSession != null ? new SessionParameterSource(selectedSession) : new EmptyParameterSource();
            // Runs RefreshGroups on the dispatcher scheduler directly, without the throttle used
            // for session events.
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, RefreshGroups);
        }

        public void Dispose()
        {
            // Releases the session event handler, the throttle and the signal subscriptions.
            this.UnsubscribeFromEvents();
            this.configurationUpdateThrottle.Dispose();
            this.compositeDisposable.Dispose();
        }

        /// <see cref="IGroupedBrowserController.ActionItem" />
        public void ActionItem(IBrowserGroupItem browserGroupItem)
        {
            // Only parameter items that are in the current filtered list are announced; anything
            // else is ignored silently.
            if (browserGroupItem is ParameterBrowserGroupItem == false)
            {
                return;
            }

            // Don't do anything for the parameter if it's not filtered.
            if (Filtered.Contains(browserGroupItem) == false)
            {
                return;
            }

            // Inform the outside world of our desire to do something with the selected parameter.
            this.BrowserGroupItemActionRequested?.Invoke(this, new BrowserGroupItemActionRequestedEventArgs(browserGroupItem));
        }

        #endregion

        #region Private Methods

        private bool GetSettingValue(string settingName)
        {
            // A setting that is missing or unreadable counts as true, so the flag defaults to on;
            // only a stored false gives false.
            var failedToGetSetting = !this.configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryParameterBrowser, PlatformResources.SettingsSubCategoryGeneral, settingName, out var result);
            return failedToGetSetting || result;
        }

        private void HandleCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            // Only sessions the current source cares about cause a refresh, and that refresh goes
            // through the throttle.
            if (!this.parameterSource.ShouldRefresh(e.CompositeSessionController.Key))
            {
                return;
            }

            this.StartRefresh();
        }

        private void HandleSessionLoaded(SessionLoaded obj)
        {
            // A load triggers a refresh if any composite session in the loaded container is
            // relevant to the source.
            if (!obj.Data.CompositeSessionContainerController.CompositeSessions.Any(s => this.parameterSource.ShouldRefresh(s.Key)))
            {
                return;
            }
            this.StartRefresh();
        }

        private void HandleSessionUnloaded(SessionUnloaded obj)
        {
            if (!this.parameterSource.ShouldRefresh(obj.Data.CompositeSessionKey))
            {
                return;
            }

            this.StartRefresh();
        }

        private bool HasParameters(IBrowserGroup group)
        {
            return parameterSource.HasParameters(group.Identifier);
        }

        private void InitialiseSettings()
        {
            var showSlowRowParameters = this.GetSettingValue(PlatformResources.SettingShowSlowRowParameters);
            // The fields start false, so only settings read as true change a flag and cause a
            // refilter.
            this.ShowSlowRowParameters = showSlowRowParameters;

            var showVirtualParameters = this.GetSettingValue(PlatformResources.SettingShowVirtualParameters);
            this.ShowVirtualParameters = showVirtualParameters;

            this.ShowFunctions = this.GetSettingValue(PlatformResources.SettingShowFunctions);
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void RefreshFiltered()
        {
            // Groups that are neither parameter groups nor BrowserGroup.All, including no
            // selection at all, yield an empty list; that list is announced only if items were
            // shown before.
            if (this.SelectedGroup is ParameterBrowserGroup == false && !Equals(this.SelectedGroup, BrowserGroup.All))
            {
                this.Filtered = new List<IBrowserGroupItem>();
                return;
            }

            // An item passes when it is shown in the browser and no flag that is off excludes its
            // kind; e.g. with ShowFunctions false a function item is dropped whatever the other
            // flags say. An item with the identifier in the last test is always dropped.
            this.Filtered = this.selectedGroupParameters.Where(item =>
            {
                return item.ShowInBrowser
                       && (this.ShowSlowRowParameters || !item.IsSlowRow)
                       && (this.ShowFunctions || !item.IsFunction)
                       && (this.ShowVirtualParameters || !item.IsVirtual)
                       && item.Identifier != "TDiff:Internal";
            }).ToList();
        }

        private void RefreshGroupParameters()
        {
            IEnumerable<ParameterBrowserGroupItem> parameters;
            var parameterGroup = this.SelectedGroup as ParameterBrowserGroup;

            // There are three cases. No usable selection gives nothing. BrowserGroup.All, or a
            // group whose identifier is the all-groups identifier, gives every parameter. Any
            // other parameter group, including the unassigned group, is looked up by its
            // identifier. Comparing by identifier lets a selection kept from an earlier refresh
            // still match the newly built all-groups node.
            if (parameterGroup == null && !Equals(SelectedGroup, BrowserGroup.All))
            {
                parameters = Array.Empty<ParameterBrowserGroupItem>();
            }
            else if (Equals(SelectedGroup, BrowserGroup.All) || (parameterGroup != null && parameterGroup.Identifier == PlatformResources.ParameterGroupIdentifierAllGroups))
            {
                parameters = parameterSource.GetAllParameters();
            }
            else
            {
                parameters = parameterSource.GetParametersForGroup(SelectedGroup.Identifier);
            }

            // Materialised once here so that later RefreshFiltered calls reuse the list.
            selectedGroupParameters = parameters.ToList();
            this.RefreshFiltered();
        }

        private void RefreshGroups()
        {
            // At most two top-level groups: the all-groups node and, optionally, the unassigned
            // group.
            var groups = new List<ParameterBrowserGroup>(2);
            var allGroups = new ParameterBrowserGroup(PlatformResources.ParameterGroupIdentifierAllGroups, PlatformResources.ParameterGroupIdentifierAllGroups);
            var publicGroups = parameterSource.GetParameterGroups().ToList<IBrowserGroup>();
            // Pruning runs before the groups are attached under the all-groups node.
            this.RemoveEmptyGroups(publicGroups);

            allGroups.Add(publicGroups);
            groups.Add(allGroups);

            // Unlike GetSettingValue, this treats a missing or unreadable setting as false, so the
            // unassigned group is hidden.
            var showUnassignedGroup = this.configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryParameterBrowser, PlatformResources.SettingsSubCategoryGeneral, PlatformResources.SettingShowUnassignedGroup, out var result2) && result2;
            if (showUnassignedGroup)
            {
                groups.Add(unassignedGroup);
            }

            this.Groups = groups.AsReadOnly();

            // The selected group's parameters are fetched again after every rebuild, since they
            // may have changed.
            this.RefreshGroupParameters();
        }

        private void RemoveEmptyGroups(IList<IBrowserGroup> groups)
        {
            // Prunes in place, depth first. A group with no subgroups is kept only if the source
            // reports parameters for it. A group with subgroups is kept only if some subgroup
            // survives, whatever its own parameters. E.g. if A holds only leaf B and B has no
            // parameters, B is removed, then A is left with no subgroups and is removed too.
            for (var i = 0; i < groups.Count; i++)
            {
                var currentGroup = groups[i];

                if ((currentGroup.Groups == null || currentGroup.Groups.Count == 0) &&
                    HasParameters(currentGroup))
                {
                    continue;
                }

                this.RemoveEmptyGroups(currentGroup.Groups ?? new List<IBrowserGroup>());

                if (currentGroup.Groups?.Any() != true)
                {
                    groups.RemoveAt(i);
                    // Step back so that the element shifted into slot i is not skipped.
                    i--;
                }
            }
        }

        private void StartRefresh()
        {
            // Refreshes caused by session changes are handed to the throttle, which calls
            // ThrottledRefresh with the posted action.
            this.configurationUpdateThrottle.Post(this.RefreshGroups);
        }

        private void Subscribe<T>(Action<T> action) where T : ISignal
        {
            // Each subscription is kept so that Dispose can release it.
            this.compositeDisposable.Add(this.signalBus.Subscribe(action));
        }

        private void SubscribeToEvents()
        {
            this.sessionService.CompositeSessionParametersChanged += this.HandleCompositeSessionParametersChanged;
        }

        private void SubscribeToSignals()
        {
            // Loads and unloads arrive as bus signals, while parameter changes arrive as a session
            // service event; only the event needs explicit removal in UnsubscribeFromEvents.
            this.Subscribe<SessionUnloaded>(this.HandleSessionUnloaded);
            this.Subscribe<SessionLoaded>(this.HandleSessionLoaded);
        }

        private static void ThrottledRefresh(Action action)
        {
            action();
        }

        private void UnsubscribeFromEvents()
        {
            this.sessionService.CompositeSessionParametersChanged -= this.HandleCompositeSessionParametersChanged;
        }

        #endregion
    }
}
