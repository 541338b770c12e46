/*
 * Merges several grouped-browser controllers into one view. The items and groups of all registered
 * controllers are combined into caches that are rebuilt only when read after being marked dirty,
 * each under its own lock, and the merged items are then narrowed by the aggregator's own filter
 * text. Each controller's FilteredRefreshed or GroupsRefreshed event marks the matching cache
 * dirty and is raised again, so listeners re-read Filtered or Groups and only then pay for the
 * rebuild. A selected group is pushed down to every controller, and a controller that changes its
 * own selection pushes it back up, so all of them stay in step. Item actions go out to every
 * controller, and action requests coming back are forwarded with their original sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;

namespace ZenteRix.Plugins.GroupedBrowser.Controllers
{
    internal sealed class GroupedBrowserAggregatorController : IGroupedBrowserAggregatorController
    {
        #region Fields

        /// <summary>
        /// Separate locks let the two caches rebuild independently; each one guards its own cache
        /// and dirty flag while a getter rebuilds it.
        /// </summary>
        private readonly object filteredItemsLock = new object();
        private readonly object groupsLock = new object();

        private readonly IBrowserGrouptemFilterService browserGrouptemFilterService;
        private readonly IList<IGroupedBrowserController> controllers;

        /// <summary>
        /// Cached merged and text-filtered items; valid only while areFilteredItemsInvalidated is
        /// false.
        /// </summary>
        private IReadOnlyList<IBrowserGroupItem> filtered;

        private string filterText;

        private IReadOnlyList<IBrowserGroup> groups;

        private IBrowserGroup selectedGroup;

        /// <summary>
        /// Both flags start true so that the first read of Filtered or Groups builds its cache.
        /// </summary>
        private bool areFilteredItemsInvalidated = true;
        private bool areGroupsInvalidated = true;

        #endregion

        public GroupedBrowserAggregatorController(IBrowserGrouptemFilterService browserGrouptemFilterService)
        {
            this.browserGrouptemFilterService = browserGrouptemFilterService;
            this.controllers = new List<IGroupedBrowserController>();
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
            get
            {
                lock (this.filteredItemsLock)
                {
                    if (this.areFilteredItemsInvalidated)
                    {
                        // Get a list of all the filtered items from all the controllers
                        var unfilteredItems = new IBrowserGroupItem[] { };
                        // Union drops items already seen, by their equality, and keeps first-seen
                        // order; e.g. controllers yielding [a, b] and [b, c] merge to [a, b, c].
                        // Null or empty lists are skipped.
                        foreach (var controller in this.controllers)
                        {
                            var controllerItems = controller.Filtered;
                            if (controllerItems != null && controllerItems.Count > 0)
                            {
                                unfilteredItems = unfilteredItems.Union(controllerItems).ToArray();
                            }
                        }

                        // Apply the text filter and store it
                        this.filtered = this.ApplyTextFilter(unfilteredItems.ToList());
                        // Clearing the flag inside the lock means later reads reuse the cached
                        // list until a controller's FilteredRefreshed or a FilterText change marks
                        // it dirty again.
                        this.areFilteredItemsInvalidated = false;
                    }

                    // Pass the local copy, which will be set to dirty again if the right controls update
                    return this.filtered;
                }
            }
        }

        public string FilterText
        {
            get => this.filterText;
            set
            {
                // Only marks the cache dirty and notifies; the filter is applied on the next read
                // of Filtered, not here.
                this.filterText = value;
                this.areFilteredItemsInvalidated = true;
                this.FilteredRefreshed?.Invoke(this, EventArgs.Empty);
            }
        }

        public IReadOnlyList<IBrowserGroup> Groups
        {
            get
            {
                lock (this.groupsLock)
                {
                    if (this.areGroupsInvalidated)
                    {
                        var localGroups = new IBrowserGroup[] { };
                        foreach (var controller in this.controllers)
                        {
                            var controllerGroups = controller.Groups;
                            if (controllerGroups != null && controllerGroups.Count > 0)
                            {
                                // Groups are merged the same way as items: duplicates are removed,
                                // but no sorting is applied.
                                localGroups = localGroups.Union(controllerGroups).ToArray();
                            }
                        }

                        this.groups = localGroups.ToList().AsReadOnly();
                        this.areGroupsInvalidated = false;
                    }

                    return this.groups;
                }
            }
        }

        public IBrowserGroup SelectedGroup
        {
            [DebuggerStepThrough]
            get => this.selectedGroup;
            set
            {
                // The equality guard also stops a loop: setting each controller below makes it
                // raise PropertyChanged, which comes back here with the same value and returns at
                // once.
                if (Equals(this.selectedGroup, value))
                {
                    return;
                }

                // The field is assigned before the controllers are updated, so changes echoed back
                // by them already compare equal.
                this.selectedGroup = value;
                foreach (var controller in this.controllers)
                {
                    controller.SelectedGroup = this.selectedGroup;
                }

                this.OnPropertyChanged();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only detaches this aggregator's handlers; the controllers stay in the list and are not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            foreach (var controller in this.controllers)
            {
                this.UnsubscribeFromControllerEvents(controller);
            }
        }

        public void RegisterBrowserController(IGroupedBrowserController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException(nameof(controller));
            }

            // Registering the same controller twice adds and subscribes it twice, so its events
            // are forwarded twice and ActionItem reaches it twice.
            this.controllers.Add(controller);
            this.SubscribeToControllerEvents(controller);
        }

        public void ActionItem(IBrowserGroupItem browserGroupItem)
        {
            if (browserGroupItem == null)
            {
                return;
            }

            // The item is offered to every registered controller, not only to the one that
            // produced it.
            foreach (var controller in this.controllers)
            {
                controller.ActionItem(browserGroupItem);
            }
        }

        #endregion

        #region Private Methods

        private IReadOnlyList<IBrowserGroupItem> ApplyTextFilter(IReadOnlyList<IBrowserGroupItem> items)
        {
            // Don't filter if there's no filter text.
            if (string.IsNullOrEmpty(this.filterText))
            {
                // With no filter text, the merged items are simply sorted by name in ascending
                // order.
                return items.OrderBy(item => item.Name).ToList();
            }

            // A trailing "-" gives ascending order and a trailing "+" gives descending order by
            // name; both suffixes are trimmed off before searching. E.g. "speed+" searches for
            // "speed" and sorts the results descending, while "speed" keeps the order the search
            // service returns.
            var sortAscending = this.filterText.EndsWith("-", StringComparison.InvariantCulture);
            var sortDescending = this.filterText.EndsWith("+", StringComparison.InvariantCulture);
            var filterText = this.filterText.TrimEnd('-').TrimEnd('+');

            var filteredResults = this.browserGrouptemFilterService.Search(items, filterText, -1);

            if (sortDescending || sortAscending)
            {
                return sortDescending ? filteredResults.OrderByDescending(parameterSet => parameterSet.Name).ToList() : filteredResults.OrderBy(parameterSet => parameterSet.Name).ToList();
            }
            return filteredResults.ToList();
        }

        private void HandleBrowserGroupItemActionRequested(object sender, BrowserGroupItemActionRequestedEventArgs e)
        {
            this.BrowserGroupItemActionRequested?.Invoke(sender, e);
        }

        /// <summary>
        /// A controller notification only marks the cache dirty; the rebuild waits for the next
        /// read of Filtered, and the event is raised again with this aggregator as sender.
        /// </summary>
        private void HandleControllerFilteredRefreshed(object sender, EventArgs e)
        {
            this.areFilteredItemsInvalidated = true;
            this.FilteredRefreshed?.Invoke(this, EventArgs.Empty);
        }

        private void HandleControllerGroupsRefreshed(object sender, EventArgs e)
        {
            this.areGroupsInvalidated = true;
            this.GroupsRefreshed?.Invoke(this, EventArgs.Empty);
        }

        // Capture only changed to the selected group property, just in case
        // we'll add this anyway for the future, so either control could change it and it'll flow through.
        private void HandleControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to SelectedGroup are acted on, and nameof gives the same name that
            // ParameterBrowserController raises from its SelectedGroup setter. Events from senders
            // that are not grouped-browser controllers are ignored.
            if (!(sender is IGroupedBrowserController browserController))
            {
                return;
            }

            switch (e.PropertyName)
            {
                case nameof(SelectedGroup):
                    this.SelectedGroup = browserController.SelectedGroup;
                    break;
            }
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each handler attached here has a matching removal in UnsubscribeFromControllerEvents;
        /// keep the two lists in step.
        /// </summary>
        private void SubscribeToControllerEvents(IGroupedBrowserController controller)
        {
            controller.FilteredRefreshed += this.HandleControllerFilteredRefreshed;
            controller.GroupsRefreshed += this.HandleControllerGroupsRefreshed;
            controller.BrowserGroupItemActionRequested += this.HandleBrowserGroupItemActionRequested;
            controller.PropertyChanged += this.HandleControllerPropertyChanged;
        }

        private void UnsubscribeFromControllerEvents(IGroupedBrowserController controller)
        {
            controller.FilteredRefreshed -= this.HandleControllerFilteredRefreshed;
            controller.GroupsRefreshed -= this.HandleControllerGroupsRefreshed;
            controller.BrowserGroupItemActionRequested -= this.HandleBrowserGroupItemActionRequested;
            controller.PropertyChanged -= this.HandleControllerPropertyChanged;
        }

        #endregion
    }
}
