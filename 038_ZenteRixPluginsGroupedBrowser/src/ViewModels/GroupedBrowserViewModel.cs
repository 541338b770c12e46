/*
 * Drives a two-pane browser: a tree of groups on one side and a grid of items for the selected
 * group on the other, fed by an aggregator controller. Filter text and the selected group are
 * pushed to the controller. The controller's FilteredRefreshed, GroupsRefreshed and
 * PropertyChanged events trigger item refreshes, tree rebuilds and selection sync, and that work
 * is queued on the dispatcher scheduler. Groups at every depth are also kept in a flat dictionary
 * by identifier, so selections can be matched across rebuilds. Columns are split between the
 * visible Columns collection and a hidden list, and a context menu built from both lets the user
 * toggle them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Views.Behaviors;


namespace ZenteRix.Plugins.GroupedBrowser.ViewModels
{
    public class GroupedBrowserViewModel : ViewModelBase, IGroupedBrowserViewModel
    {
        #region Constants

        private const double NameColumnDefaultWidth = 220;
        private const double DescriptionColumnDefaultWidth = 350;

        #endregion

        #region Private Properties

        private bool areItemsRefreshing;
        private string filterText;
        private bool hasKeyboardFocus;
        private bool itemGridHasFocus;
        private bool searchDisabled;
        private BrowserGroupViewModel selectedBrowserGroup;
        private IBrowserGroupItem selectedBrowserGroupItem;
        private readonly IContextMenuManager contextMenuManager;
        private readonly IGroupedBrowserAggregatorController groupedBrowserAggregatorController;
        /// <summary>
        /// Every group view model in the tree, at any depth, keyed by identifier; it is cleared and
        /// refilled together with BrowserGroupViewModels on each rebuild.
        /// </summary>
        private readonly IDictionary<string, BrowserGroupViewModel> existingFlattentedGroup = new Dictionary<string, BrowserGroupViewModel>();
        private readonly object existingGroupViewModelsLock = new object();
        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        /// <summary>
        /// Columns not currently shown; together with Columns this holds every column from
        /// GetAvailableColumns, each one in exactly one of the two.
        /// </summary>
        private readonly List<BrowserGroupItemColumnDefinition> hiddenColumns = new List<BrowserGroupItemColumnDefinition>();
        /// <summary>
        /// Guards areItemsRefreshing, so only one item refresh is waiting on the dispatcher at a
        /// time.
        /// </summary>
        private readonly object itemRefreshLock = new object();

        #endregion

        #region Public Properties

        public DeferrableObservableCollection<BrowserGroupViewModel> BrowserGroupViewModels { get; } = new DeferrableObservableCollection<BrowserGroupViewModel>();

        public DeferredNotificationObservableCollection<IContextMenuItemViewModel> ColumnContextMenuItemViewModels { get; } = new DeferredNotificationObservableCollection<IContextMenuItemViewModel>();

        public DeferredNotificationObservableCollection<BrowserGroupItemColumnDefinition> Columns { get; } = new DeferredNotificationObservableCollection<BrowserGroupItemColumnDefinition>();

        public DeferredNotificationObservableCollection<IBrowserGroupItem> Items { get; } = new DeferredNotificationObservableCollection<IBrowserGroupItem>();

        #endregion

        #region Constructors

        public GroupedBrowserViewModel(ILogger logger, IGroupedBrowserAggregatorController groupedBrowserAggregatorController, IDispatcherSchedulerProvider schedulerProvider, IContextMenuManager contextMenuManager)
        {
            this.logger = logger;
            this.groupedBrowserAggregatorController = groupedBrowserAggregatorController;
            this.schedulerProvider = schedulerProvider;
            this.contextMenuManager = contextMenuManager;

            // SetupCommands must run before InitialiseColumns, because building the column menu
            // passes ToggleColumnVisibility to each menu item. Events are subscribed before the
            // first refresh so that no controller update raised after it is missed.
            SetInitialValues();

            SubscribeToEvents();
            SetupCommands();
            InitialiseColumns();
            RefreshBrowserGroups();
        }

        #endregion

        #region Public Properties

        public string FilterText
        {
            get { return filterText; }
            set
            {
                // The controller only sees the text when SetProperty reports a change, so
                // assigning the same value again sends nothing.
                if (SetProperty(ref filterText, value))
                {
                    groupedBrowserAggregatorController.FilterText = FilterText;
                }
            }
        }

        public bool HasKeyboardFocus
        {
            get { return hasKeyboardFocus; }
            set
            {
                if (SetProperty(ref hasKeyboardFocus, value))
                {
                    // SearchDisabled follows the inverse of focus; SetInitialValues sets it to
                    // true to match the initial false focus.
                    SearchDisabled = !HasKeyboardFocus;
                }
            }
        }

        public ICommand ItemGridActionSelectedCommand { get; private set; }

        public bool ItemGridHasFocus
        {
            get { return itemGridHasFocus; }
            set { SetProperty(ref itemGridHasFocus, value); }
        }

        public ICommand ItemGridNextCommand { get; private set; }

        public ICommand ItemGridPreviousCommand { get; private set; }

        public bool SearchDisabled
        {
            get { return searchDisabled; }
            set { SetProperty(ref searchDisabled, value); }
        }

        public IBrowserGroupItem SelectedBrowserGroupItem
        {
            get { return selectedBrowserGroupItem; }
            set { SetProperty(ref selectedBrowserGroupItem, value); }
        }

        public BrowserGroupViewModel SelectedGroup
        {
            get { return selectedBrowserGroup; }
            set
            {
                if (SetProperty(ref selectedBrowserGroup, value))
                {
                    // The controller receives the wrapped IBrowserGroup, or null when the
                    // selection is cleared, and the grid then reloads from the controller's
                    // Filtered items.
                    groupedBrowserAggregatorController.SelectedGroup = SelectedGroup?.Group;
                    RefreshItems();
                }
            }
        }

        public ICommand ToggleColumnVisibility { get; private set; }

        #endregion

        #region Public Methods

        public void ActionSelectedItem()
        {
            groupedBrowserAggregatorController.ActionItem(SelectedBrowserGroupItem);
        }

        #endregion

        #region Overrides of ViewModelBase

        protected override void OnDisposeManagedResources()
        {
            // The handlers are detached so that the controller's events no longer call into this
            // view model after it is disposed.
            UnsubscribeFromEvents();
            base.OnDisposeManagedResources();
        }

        #endregion

        #region Private Classes

        private class BrowserGroupItemColumnDefinitionComparer : IComparer<BrowserGroupItemColumnDefinition>
        {
            private BrowserGroupItemColumnDefinitionComparer() { }

            public static BrowserGroupItemColumnDefinitionComparer Instance { get; } = new BrowserGroupItemColumnDefinitionComparer();

            public int Compare(BrowserGroupItemColumnDefinition x, BrowserGroupItemColumnDefinition y)
            {
                // A null on either side counts as equal rather than throwing; otherwise columns
                // are ordered by ascending Index.
                if (x == null || y == null)
                {
                    return 0;
                }

                return x.Index.CompareTo(y.Index);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Subclasses can override this to supply other columns; Index sets the order of the grid
        /// and the menu, and IsVisible decides whether a column starts in Columns or in
        /// hiddenColumns.
        /// </summary>
        protected virtual IEnumerable<BrowserGroupItemColumnDefinition> GetAvailableColumns()
        {
            return new List<BrowserGroupItemColumnDefinition>
            {
                new BrowserGroupItemColumnDefinition
                {
                    Header = "Name",
                    Index = 1,
                    Width = NameColumnDefaultWidth,
                    IsVisible = true
                },
                new BrowserGroupItemColumnDefinition
                {
                    Header = "Description",
                    Index = 2,
                    Width = DescriptionColumnDefaultWidth,
                    IsVisible = true
                }
            };
        }

        #endregion

        #region Private Methods

        private void BuildColumnContextMenuFromColumns()
        {
            var contextMenuItems = new List<IContextMenuItemViewModel>();

            // Visible and hidden columns together, so the menu lists every column whatever its
            // state.
            var columns = Columns.Union(hiddenColumns);
            foreach (var column in columns)
            {
                // The header serves as both the label and the command parameter;
                // ToggleColumnVisibilityExecuted matches it against each menu item's Name.
                var item = contextMenuManager.CreateMenuItem(column.Header, true, ToggleColumnVisibility, column.Header);
                item.IsChecked = Columns.Contains(column);
                item.Index = column.Index;
                contextMenuItems.Add(item);
            }

            ColumnContextMenuItemViewModels.ClearAndAddRange(contextMenuItems.OrderBy(s => s.Index));
        }

        private BrowserGroupViewModel FindGroup(string identifier)
        {
            // This is a linear scan of the dictionary; when nothing matches, the default pair's
            // Value gives null, which TryGetExistingBrowserGroupViewModel treats as not found.
            return existingFlattentedGroup.FirstOrDefault(group => group.Key == identifier).Value;
        }

        private void HandleAggregatorFilteredRefreshed(object sender, EventArgs eventArgs)
        {
            RefreshItems();
        }

        private void HandleAggregatorGroupsRefreshed(object sender, EventArgs e)
        {
            RefreshBrowserGroups();
        }

        private void HandleAggregatorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var controller = sender as IGroupedBrowserAggregatorController;
            if (controller == null)
            {
                return;
            }

            if (string.Equals(e.PropertyName, nameof(IGroupedBrowserAggregatorController.SelectedGroup)))
            {
                // Clearing happens at once on the raising thread, while a non-null selection is
                // deferred to the dispatcher below.
                if (controller.SelectedGroup == null)
                {
                    SelectedGroup = null;
                    return;
                }

                // The controller's SelectedGroup is read again when the job runs, so it uses the
                // latest value; if no group in the current tree has that identifier, the selection
                // is left unchanged.
                schedulerProvider.Dispatcher.Schedule(() =>
                {
                    var controllerGroup = controller.SelectedGroup;
                    if (controllerGroup != null && existingFlattentedGroup.TryGetValue(controllerGroup.Identifier, out var group))
                    {
                        SelectedGroup = group;
                    }
                });
            }
        }

        private void InitialiseColumns()
        {
            var columns = GetAvailableColumns().ToList();

            Columns.ClearAndAddRange(columns.Where(s => s.IsVisible).OrderBy(s => s.Index));
            hiddenColumns.AddRange(columns.Where(s => !s.IsVisible).OrderBy(s => s.Index));

            BuildColumnContextMenuFromColumns();
        }

        private void RefreshBrowserGroups()
        {
            schedulerProvider.Dispatcher.Schedule(() =>
            {
                // The old view model is kept so its identifier and IsExpanded can be carried over
                // to the rebuilt instance.
                var currentExpandedGroup = SelectedGroup;

                BrowserGroupViewModels.Clear();
                existingFlattentedGroup.Clear();
                SynchroniseGroups(groupedBrowserAggregatorController.Groups);

                if (currentExpandedGroup != null)
                {
                    // Setting IsSelected on the restored group also expands its direct parent
                    // through that parent's child listener.
                    if (existingFlattentedGroup.TryGetValue(currentExpandedGroup.Identifier, out var group) && group != null)
                    {
                        SelectedGroup = group;
                        SelectedGroup.IsSelected = true;
                        SelectedGroup.IsExpanded = currentExpandedGroup.IsExpanded;
                    }
                    else
                    {
                        // Fallback when the previous group is gone: the first top-level group is
                        // selected. If nothing was selected before the rebuild, nothing is
                        // selected after it.
                        SelectedGroup = BrowserGroupViewModels.FirstOrDefault();
                        if (SelectedGroup != null)
                        {
                            SelectedGroup.IsSelected = true;
                        }
                    }
                }
            });
        }

        private void RefreshItems()
        {
            lock (itemRefreshLock)
            {
                // Requests that arrive while a refresh is queued are coalesced into it; the queued
                // job reads Filtered when it runs, so it already picks up their data.
                if (areItemsRefreshing)
                {
                    // don't care about the previous calls, they are no longer relevant
                    return;
                }

                areItemsRefreshing = true;
            }

            schedulerProvider.Dispatcher.Schedule(() =>
            {
                // This flag is cleared on the dispatcher before Filtered is read, so a request
                // that arrives while the copy runs schedules another refresh.
                lock (itemRefreshLock)
                {
                    areItemsRefreshing = false;
                }

                Items.ClearAndAddRange(groupedBrowserAggregatorController.Filtered);
                // The first item is selected after each reload, or null when Filtered is empty.
                SelectedBrowserGroupItem = Items.FirstOrDefault();
            });
        }

        private void SelectNextItem()
        {
            // The position comes from counting items until the selected one, using reference
            // comparison; if the selection is not in Items, the count equals Items.Count.
            var selectedItemIndex = SelectedBrowserGroupItem == null ? 0 : Items.TakeWhile(x => x != SelectedBrowserGroupItem).Count();
            selectedItemIndex += 1;
            // Example: with 5 items and the selection at position 4, the next index is 5, which
            // fails this test, so the selection stays on the last item.
            if (selectedItemIndex < Items.Count)
            {
                SelectedBrowserGroupItem = Items.ElementAtOrDefault(selectedItemIndex);
            }
        }

        private void SelectPreviousItem()
        {
            // With no selection the start is 0, and the step below gives -1, so nothing is
            // selected; a selection missing from Items starts at Items.Count and steps back to the
            // last item.
            var selectedItemIndex = SelectedBrowserGroupItem == null ? 0 : Items.TakeWhile(x => x != SelectedBrowserGroupItem).Count();

            selectedItemIndex -= 1;

            // At position 0 the index becomes -1, so the first item stays selected.
            if (selectedItemIndex >= 0)
            {
                SelectedBrowserGroupItem = Items.ElementAtOrDefault(selectedItemIndex);
            }
        }

        private void SetInitialValues()
        {
            if (FilterText == null)
            {
                FilterText = string.Empty;
            }

            // The search starts disabled, because the view has no keyboard focus yet.
            SearchDisabled = true;
        }

        private void SetupCommands()
        {
            ItemGridActionSelectedCommand = new DelegateCommand(ActionSelectedItem);
            ItemGridNextCommand = new DelegateCommand(SelectNextItem);
            ItemGridPreviousCommand = new DelegateCommand(SelectPreviousItem);
            ToggleColumnVisibility = new DelegateCommand<string>(ToggleColumnVisibilityExecuted, null);
        }

        private void SubscribeToEvents()
        {
            groupedBrowserAggregatorController.FilteredRefreshed += HandleAggregatorFilteredRefreshed;
            groupedBrowserAggregatorController.GroupsRefreshed += HandleAggregatorGroupsRefreshed;
            groupedBrowserAggregatorController.PropertyChanged += HandleAggregatorPropertyChanged;
        }

        private void SynchroniseGroups(IEnumerable<IBrowserGroup> lastGroup, IBrowserGroup parentBrowserGroup = null)
        {
            if (lastGroup == null)
            {
                return;
            }

            BrowserGroupViewModel parentGroupViewModel = null;
            // A child list is only placed when its parent group is already registered by
            // identifier; otherwise the whole subtree is skipped.
            if (parentBrowserGroup != null && !TryGetExistingBrowserGroupViewModel(parentBrowserGroup.Identifier, out parentGroupViewModel))
            {
                return;
            }

            // These need to be added in order
            var groupViewModels = parentBrowserGroup == null ? BrowserGroupViewModels : parentGroupViewModel.BrowserGroupViewModels;
            foreach (var latestGroup in lastGroup)
            {
                lock (existingGroupViewModelsLock)
                {
                    // A group already present in the target collection is not added again, but the
                    // recursion below still walks its children.
                    if (groupViewModels.All(x => x.Identifier != latestGroup.Identifier))
                    {
                        var groupItemModel = new BrowserGroupViewModel(latestGroup);
                        groupViewModels.Add(groupItemModel);
                        try
                        {
                            // Identifiers must be unique across the whole tree. On a duplicate in
                            // another branch, the view model stays in the tree but is not
                            // registered, so its children attach under the first group registered
                            // with that identifier.
                            existingFlattentedGroup.Add(latestGroup.Identifier, groupItemModel);
                        }
                        catch (ArgumentException e)
                        {
                            var message = $"BrowserGroupItem group {groupItemModel.Identifier} already added ";
                            logger.Error(message, e);
                        }
                    }
                }

                // Recursion passes the group as the parent, so its children go into that parent's
                // view model collection.
                if (latestGroup.Groups.Any())
                {
                    SynchroniseGroups(latestGroup.Groups, latestGroup);
                }
            }
        }

        private void ToggleColumnVisibilityExecuted(string header)
        {
            var menuItem = ColumnContextMenuItemViewModels.FirstOrDefault(s => s.Name == header);
            if (menuItem == null)
            {
                return;
            }

            // Refuses to hide the only visible column, so the grid always keeps at least one; the
            // menu is not rebuilt in this case.
            if (Columns.Count == 1 && Columns.First().Header == header)
            {
                return;
            }

            // IsChecked is treated as the requested state here: checked shows the column,
            // unchecked hides it.
            if (menuItem.IsChecked)
            {
                var itemToShow = hiddenColumns.FirstOrDefault(s => s.Header == header);
                if (itemToShow != null)
                {
                    itemToShow.IsVisible = true;
                    hiddenColumns.Remove(itemToShow);
                    // Sorted insertion by Index puts the column back in its defined position, not
                    // at the end.
                    Columns.AddSorted(itemToShow, BrowserGroupItemColumnDefinitionComparer.Instance);
                }
            }
            else
            {
                var itemToHide = Columns.FirstOrDefault(s => s.Header == header);
                if (itemToHide != null)
                {
                    itemToHide.IsVisible = false;
                    Columns.Remove(itemToHide);
                    // hiddenColumns is not kept sorted; the menu orders its items by Index itself.
                    hiddenColumns.Add(itemToHide);
                }
            }

            // Rebuilding the menu brings each item's check mark back in line with the actual
            // Columns contents.
            BuildColumnContextMenuFromColumns();
        }

        private bool TryGetExistingBrowserGroupViewModel(string identifier, out BrowserGroupViewModel existingGroup)
        {
            existingGroup = FindGroup(identifier);
            return existingGroup != null;
        }

        private void UnsubscribeFromEvents()
        {
            groupedBrowserAggregatorController.FilteredRefreshed -= HandleAggregatorFilteredRefreshed;
            groupedBrowserAggregatorController.GroupsRefreshed -= HandleAggregatorGroupsRefreshed;
            groupedBrowserAggregatorController.PropertyChanged -= HandleAggregatorPropertyChanged;
        }

        #endregion
    }
}
