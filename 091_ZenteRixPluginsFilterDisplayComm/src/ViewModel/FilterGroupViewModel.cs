/*
 * Keeps one named group of filter items with a tri-state check box state and a visibility flag for
 * binding. Items arrive through AddToFilterDefinition, are keyed by definition hash id and hold
 * references per session; RemoveReference drops the items no session still references. Each item's
 * IsNotFilteredChanged event adjusts a running count of checked items, from which
 * UpdateIsSelectedStatus derives all, some or none. Setting IsSelected pushes one state to every
 * item while recomputation from the children is blocked, and the items are shown through a view
 * sorted by name.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Sessions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.FilterDisplay.Common.Interfaces;

namespace ZenteRix.Plugins.FilterDisplay.Common.ViewModel
{
    public class FilterGroupViewModel : ViewModelBase
    {
        /// <summary>
        /// Tri-state mapping for the group check box: true means every item is not filtered, null a
        /// mix, false none.
        /// </summary>
        private static readonly bool? AllChildrenSelected = true;
        private static readonly bool? SomeChildrenSelected = null;
        private static readonly bool? NoChildrenSelected = false;

        private readonly IFilterItemViewModelFactory filterItemViewModelFactory;
        /// <summary>
        /// Keyed by DefinitionHashId, so one definition seen from several sessions shares a single
        /// item.
        /// </summary>
        private readonly Dictionary<string, IFilterItemViewModel> filterItemIdsToFilterItemViewModels = new Dictionary<string, IFilterItemViewModel>();
        /// <summary>
        /// Sessions that reference this group; the constructor adds the first one.
        /// </summary>
        private readonly HashSet<CompositeSessionIdentifier> sessionsReferencing = new HashSet<CompositeSessionIdentifier>();
        private bool? isSelected;
        private bool isVisible;
        /// <summary>
        /// Running count of items whose IsNotFiltered is true, kept in step with item events,
        /// additions and removals, and compared with the item count to pick the tri-state value.
        /// </summary>
        private int selectedItemsCount;

        /// <summary>
        /// While entered, UpdateIsSelectedStatus returns early, so pushing a state to every child
        /// does not recompute the group state once per child.
        /// </summary>
        private readonly EntryBlocker suspendUpdatingOfSelectionStateFromChildFilterItems = new EntryBlocker();

        public ObservableCollection<IFilterItemViewModel> FilterItemViewModels { get; } = new ObservableCollection<IFilterItemViewModel>();

        public FilterGroupViewModel(IFilterItemViewModelFactory filterItemViewModelFactory, string groupName, CompositeSessionIdentifier compositeSessionId)
        {
            this.filterItemViewModelFactory = filterItemViewModelFactory;
            FilterGroupName = groupName;
            sessionsReferencing.Add(compositeSessionId);
            FilterItemsView = CreateFilterItemsView();
        }

        public string FilterGroupName { get; }

        public ICollectionView FilterItemsView { get; }

        public bool? IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Only true checks every item; setting null or false unchecks them all. Example:
                // with 1 of 3 checked, setting true makes the group true at once, then the two
                // unchecked items raise the count to 3 while recomputation is blocked, so no
                // intermediate state is computed.
                var filter = value == AllChildrenSelected;
                SetIsSelected(filter);

                using (suspendUpdatingOfSelectionStateFromChildFilterItems.Enter())
                {
                    foreach (var filterItemViewModel in FilterItemViewModels)
                    {
                        filterItemViewModel.IsNotFiltered = filter;
                    }
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                // Raises change notification only when the value actually changes.
                if (IsVisible == value)
                {
                    return;
                }

                isVisible = value;
                NotifyPropertyChanged();
            }
        }

        public IReadOnlyCollection<CompositeSessionIdentifier> References => sessionsReferencing;

        public void AddReference(CompositeSessionIdentifier compositeSessionId)
        {
            sessionsReferencing.Add(compositeSessionId);
        }

        /// <summary>
        /// Throws when the definition belongs to another group. If an item with the same hash id
        /// exists, only the session is added and isCurrentlySelected is ignored; otherwise a new
        /// item is made, counted, subscribed, stored and shown, then state and visibility are
        /// recomputed.
        /// </summary>
        public void AddToFilterDefinition(FilterDefinition filterDefinition, CompositeSessionIdentifier compositeSessionId, bool isCurrentlySelected)
        {
            if (filterDefinition.GroupName != FilterGroupName)
            {
                throw new InvalidOperationException("Group names do not match");
            }

            if (filterItemIdsToFilterItemViewModels.TryGetValue(filterDefinition.DefinitionHashId, out var filterItemViewModel))
            {
                filterItemViewModel.AddReference(compositeSessionId);
                return;
            }

            // The item receives DefinitionIdentifier, not the hash id; SyncToFilter later matches
            // the filter sets against that identifier.
            filterItemViewModel =
                filterItemViewModelFactory.Create(filterDefinition.Description, filterDefinition.DefinitionIdentifier,
                filterDefinition.Priority, isCurrentlySelected, compositeSessionId);

            if (isCurrentlySelected)
            {
                // Counted here because the item's initial state is set in its constructor, before
                // this group subscribes, so no event reports it.
                selectedItemsCount++;
            }
            filterItemViewModel.IsNotFilteredChanged += HandleFilterItemIsNotFilteredChanged;
            filterItemIdsToFilterItemViewModels[filterDefinition.DefinitionHashId] = filterItemViewModel;
            FilterItemViewModels.Add(filterItemViewModel);

            UpdateIsSelectedStatus();
            UpdateIsVisibleStatus();
        }

        /// <summary>
        /// Drops the session from the group and from every item; items left with no references are
        /// removed from the map, unsubscribed, uncounted if checked and taken off the view.
        /// </summary>
        public void RemoveReference(CompositeSessionIdentifier compositeSessionId)
        {
            sessionsReferencing.Remove(compositeSessionId);

            // Removals are collected first because the dictionary cannot be changed while it is
            // enumerated; the list is only allocated when some item needs removing.
            List<KeyValuePair<string, IFilterItemViewModel>> temporaryList = null;
            foreach (var kvp in filterItemIdsToFilterItemViewModels)
            {
                var filterItemViewModel = kvp.Value;
                filterItemViewModel.RemoveReference(compositeSessionId);

                if (filterItemViewModel.References.Count == 0)
                {
                    if (temporaryList == null)
                    {
                        temporaryList = new List<KeyValuePair<string, IFilterItemViewModel>>();
                    }

                    temporaryList.Add(kvp);
                }
            }

            if (temporaryList == null)
            {
                // Nothing was removed, so the count, group state and visibility are unchanged and
                // need no recomputation.
                return;
            }

            foreach (var itemToRemove in temporaryList)
            {
                var hashId = itemToRemove.Key;
                filterItemIdsToFilterItemViewModels.Remove(hashId);

                var filterItemViewModel = itemToRemove.Value;
                // Unsubscribed so a removed item can no longer change this group's count.
                filterItemViewModel.IsNotFilteredChanged -= HandleFilterItemIsNotFilteredChanged;
                // The count only included checked items, so only those are subtracted to keep it
                // equal to the checked items still present.
                if (filterItemViewModel.IsNotFiltered)
                {
                    selectedItemsCount--;
                }

                FilterItemViewModels.Remove(filterItemViewModel);
            }

            UpdateIsSelectedStatus();
            UpdateIsVisibleStatus();
        }

        public void SyncToFilters(IReadOnlyDictionary<string, ISet<string>> groupedFilters)
        {
            // When the group has no entry the set stays null and every item becomes not filtered;
            // items raise their events as they change, so the count and group state follow.
            groupedFilters.TryGetValue(FilterGroupName, out var eventFilter);
            foreach (var filterItemViewModel in FilterItemViewModels)
            {
                filterItemViewModel.SyncToFilter(eventFilter);
            }
        }

        private ICollectionView CreateFilterItemsView()
        {
            // Sorted view over the live collection, ordered ascending by FilterItemName, named
            // through nameof so it tracks the interface property.
            var itemsView = new ListCollectionView(FilterItemViewModels);
            itemsView.SortDescriptions.Add(new SortDescription(nameof(IFilterItemViewModel.FilterItemName), ListSortDirection.Ascending));
            return itemsView;
        }

        private void HandleFilterItemIsNotFilteredChanged(object sender, IsNotFilteredChangedEventArgs args)
        {
            // An item turning true adds one and turning false subtracts one; the count still
            // changes while the IsSelected setter holds the blocker, only the recomputation is
            // skipped.
            selectedItemsCount += args.IsNotFiltered ? 1 : -1;
            UpdateIsSelectedStatus();
        }

        private void SetIsSelected(bool? value)
        {
            // Notifies IsSelected only on a real change, so repeated recomputation with the same
            // result stays silent.
            if (IsSelected == value)
            {
                return;
            }

            isSelected = value;
            NotifyPropertyChanged(nameof(IsSelected));
        }

        private void UpdateIsSelectedStatus()
        {
            if (suspendUpdatingOfSelectionStateFromChildFilterItems.Blocked)
            {
                return;
            }

            // Zero checked gives false, even with no items; a count equal to the item count gives
            // true; otherwise null. Example: 2 of 5 checked gives null.
            if (selectedItemsCount == 0)
            {
                SetIsSelected(NoChildrenSelected);
            }
            else if (selectedItemsCount == FilterItemViewModels.Count)
            {
                SetIsSelected(AllChildrenSelected);
            }
            else
            {
                SetIsSelected(SomeChildrenSelected);
            }
        }

        private void UpdateIsVisibleStatus()
        {
            // The group is visible only while it has at least one item.
            IsVisible = FilterItemViewModels.Count > 0;
        }
    }
}
