/*
 * Keeps the session browser's filter state and turns it into the configuration the filter UI
 * shows. FullConfiguration merges the groups from the source collection with empty groups for
 * explicit names. CustomizedConfiguration is a view-model rebuilt from it, holding only non-empty
 * or explicitly named groups plus keywords and sort settings. Favourites store a filter expression
 * under a label, with at most one selected. Most changes end in SaveState, which hands favourites,
 * explicit groups and the current expression to the configuration service, and in
 * ConfigurationChanged or FavouritesChanged. The constructor restores that state through
 * LoadState.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using ZenteRix.Api;
using ZenteRix.Api.Filter;
using ZenteRix.Api.Search;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.Model.Filter;
using ZenteRix.Plugins.SessionBrowser.Properties;
using ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator;
using SELNEVO.Core;


namespace ZenteRix.Plugins.SessionBrowser.Controllers.Filter
{
    public partial class FilterConfiguratorController : IFilterConfiguratorController {
        /// <summary>
        /// Groups or values that RebuildFilters keeps out of the filter list, keyed by group name.
        /// A null set excludes the whole group, while a non-null set would exclude only the listed
        /// item names. All three entries here are null, so these groups never reach the source
        /// collection.
        /// </summary>
        static readonly Dictionary<string, HashSet<object>> ForbiddenFilterValues = new Dictionary<string, HashSet<object>>() {
            {"FastestLap", null},
            {"Fastest Lap", null},
            {"LapCount", null}
        };

        private readonly ISessionBrowserConfigurationService configurationService;
        private readonly List<FilterFavouriteItem> favourites = new List<FilterFavouriteItem>();
        /// <summary>
        /// Orders the items inside each customized group in SetCustomizedConfiguration.
        /// </summary>
        private readonly TypeAwareComparer typeAwareComparer = new TypeAwareComparer();
        /// <summary>
        /// Last collection built by RebuildFilters; AvailableGroups lists its groups, and
        /// SetSourceCollection replaces it.
        /// </summary>
        FilterCollection sourceCollection;

        #region Events
        public event EventHandler ConfigurationChanged;
        public event EventHandler FavouritesChanged;
        public event EventHandler SourceCollectionChanged;
        #endregion

        #region Properties

        /// <summary>
        /// A new instance is assigned on every SetCustomizedConfiguration call, so a reference held
        /// across a change points at the old view-model.
        /// </summary>
        public FilterConfigurationViewModel CustomizedConfiguration { get; private set; }

        public List<string> ExplicitGroupsNames { get; private set; }

        public IEnumerable<FilterFavouriteItem> Favourites {
            get { return favourites; }
        }

        public List<FolderFavouriteItem> FolderFavourites { get; private set; }
        public FilterConfiguration FullConfiguration { get; private set; }

        /// <summary>
        /// Gets the keywords.
        /// </summary>
        public string Keywords {
            // Keywords and the sort settings are read from CustomizedConfiguration. Methods that
            // rebuild it read these values first and pass them in, so they survive the rebuild.
            get { return CustomizedConfiguration.Keywords; }
        }

        /// <summary>
        /// Gets the direction of the sorting.
        /// </summary>
        public ListSortDirection SortDirection {
            get { return CustomizedConfiguration.SortDirection; }
        }

        /// <summary>
        /// Gets the name of the field to sort by.
        /// </summary>
        public string SortField {
            get { return CustomizedConfiguration.SortField; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Both configurations and both lists are created before LoadState, because LoadState and
        /// the methods it calls (SelectFavourite, AddExplicitGroupName, SetCustomizedConfiguration)
        /// read and replace them.
        /// </summary>
        public FilterConfiguratorController(ISessionBrowserConfigurationService configurationService) {
            this.configurationService = configurationService;
            sourceCollection = new FilterCollection();
            FullConfiguration = new FilterConfiguration(null, null, null, ListSortDirection.Ascending);
            CustomizedConfiguration = new FilterConfigurationViewModel(null, null, null, ListSortDirection.Ascending);
            ExplicitGroupsNames = new List<string>();
            FolderFavourites = new List<FolderFavouriteItem>();
            LoadState();
            if (FavouritesChanged != null) {
                FavouritesChanged(this, null);
            }
            // Subscribes to the service's limit changes so the static FilterGroup limit is
            // refreshed from then on.
            this.configurationService.FilterLimitChanged += HandleConfigurationServiceFilterLimitChanged;
        }
        #endregion

        #region Methods
        public void AddExplicitGroupName(params string[] groupName) {
            AddExplicitGroupName(groupName, true);
        }

        /// <summary>
        /// Where is evaluated lazily while the loop adds, so a name repeated in the input is added
        /// once: for ["A","A"], the second "A" is tested after the first is already in the list.
        /// LoadState passes saveState false, so restoring does not write back the state it is
        /// reading.
        /// </summary>
        private void AddExplicitGroupName(IEnumerable<string> groupName, bool saveState = false) {
            var newGroups = groupName.Where(s => !ExplicitGroupsNames.Contains(s));
            foreach (var newGroupName in newGroups) {
                ExplicitGroupsNames.Add(newGroupName);
            }
            EnsureExplicitGroups();

            if (saveState)
                SaveState();
            OnConfiguratorChanged();
        }

        /// <summary>
        /// Combines source groups (Inferred, visible only when explicitly named) with explicit
        /// names the source lacks (not Inferred, always visible), sorted by name. Example: source
        /// groups Car and Track with explicit Driver and Track give Car hidden, Driver visible and
        /// not inferred, and Track visible and inferred.
        /// </summary>
        public List<GroupStatus> AvailableGroups() {
            var result = sourceCollection.Groups()
                                             .Select(g => new {g, selected = ExplicitGroupsNames.Contains(g.Name)})
                                             .Select(a => new GroupStatus {
                                                 Name = a.g.Name,
                                                 MenuName = WellKnownSessionPropertyDisplayNames.GetDisplayName(a.g.Name),
                                                 Visible = a.selected,
                                                 Inferred = true
                                             }).ToList();

            foreach (var n in ExplicitGroupsNames) {
                if (!result.Exists(g => g.Name == n))
                    result.Add(new GroupStatus {Name = n, MenuName = WellKnownSessionPropertyDisplayNames.GetDisplayName(n), Inferred = false, Visible = true});
            }
            return result.OrderBy(g => g.Name).ToList();
        }

        /// <summary>
        /// Empties every group in both configurations but keeps the groups themselves, then saves
        /// and notifies through OnConfigurationChanged.
        /// </summary>
        public void ClearAllGroups() {
            foreach (var group in FullConfiguration) {
                group.Empty();
            }
            foreach (var group in CustomizedConfiguration) {
                group.Empty();
            }
            OnConfigurationChanged();
        }

        /// <summary>
        /// RemoveFavourite runs first, so a favourite with the same label is replaced. It also
        /// saves and raises FavouritesChanged, so listeners see that event twice. The new favourite
        /// captures the current customized expression and becomes the only selected one.
        /// </summary>
        public void CreateFavourite(string label) {
            RemoveFavourite(label);
            favourites.ForEach(f => { f.IsSelected = false; }); //Only one favorite may be selected at the same time
            FilterFavouriteItem favourite = new FilterFavouriteItem(label, CustomizedConfiguration.Expression());
            favourites.Add(favourite);
            favourite.IsSelected = true;
            SaveState();
            if (FavouritesChanged != null) {
                FavouritesChanged(this, null);
            }
        }

        /// <summary>
        /// Runs after the filter is edited. Besides saving and raising ConfigurationChanged, it
        /// deselects every favourite, so none stays marked once the filter has changed.
        /// </summary>
        public void OnConfigurationChanged() {
            SaveState();
            if (ConfigurationChanged != null) {
                ConfigurationChanged(this, null);
            }
            favourites.ForEach(f => { f.IsSelected = false; }); //Only one favorite may be selected at the same time
            if (FavouritesChanged != null) {
                FavouritesChanged(this, null);
            }
        }

        /// <summary>
        /// Builds the source collection from the given groups. Groups with a null forbidden set are
        /// skipped, the other groups keep only items not in their set, and a group left with no
        /// items is skipped as well.
        /// </summary>
        public void RebuildFilters(IReadOnlyCollection <FilterGroup> filterGroups) {
            var itemInfos = new List<ItemInfo>();
            foreach (var filterGroup in filterGroups) {
                if (ForbiddenFilterValues.TryGetValue(filterGroup.Name, out var forbiddenValues) && forbiddenValues == null) {
                    //If accociated hashset is null, it means that group is complitly forbidden and there is no need to process it.
                    continue;
                }
                var infoItem = new ItemInfo(filterGroup.Name);
                // For a group not in ForbiddenFilterValues, TryGetValue leaves forbiddenValues
                // null, so this Where keeps every item.
                var atributes = filterGroup.Items
                    .Where(s => forbiddenValues == null || !forbiddenValues.Contains(s.Name))
                    .Select(s => new ItemInfoAttribute(filterGroup.Name, s.Name));
                // Materialised once so the Any check and AddRange use the same list instead of
                // running the query twice.
                var atributeEnumerated = atributes.ToList();
                if (!atributeEnumerated.Any()) {
                    continue;
                }
                infoItem.Attributes.AddRange(atributeEnumerated);
                itemInfos.Add(infoItem);
            }
            SetSourceCollection(new FilterCollection(itemInfos));
        }

        public void Refresh() {
            OnSourceCollectionChanged();
        }

        public void RemoveExplicitGroupName(params string[] groupNames) {
            RemoveExplicitGroupName(groupNames, true);
        }

        /// <summary>
        /// Removes every favourite with this label. An unknown label removes nothing, but the state
        /// is still saved and the event still raised.
        /// </summary>
        public void RemoveFavourite(string label) {
            favourites.RemoveAll(f => f.Name == label);
            SaveState();
            if (FavouritesChanged != null) {
                FavouritesChanged(this, null);
            }
        }

        public void RenameFavourite(string oldName, string newName) {
            // First throws InvalidOperationException when no favourite has oldName.
            Favourites.First(f => f.Name == oldName).Name = newName;
            SaveState();
            if (FavouritesChanged != null) {
                FavouritesChanged(this, null);
            }
        }

        /// <summary>
        /// Called after nearly every change. It passes favourites, explicit group names and the
        /// current customized expression to the configuration service, which LoadState reads back.
        /// </summary>
        public void SaveState() {
            var state = new FilterControllerRationalState {
                Favourites = favourites,
                ExplicitGroups = ExplicitGroupsNames,
                FilterExpression = CustomizedConfiguration.Expression()
            };
            configurationService.SetFilterConfiguration(state);
        }

        /// <summary>
        /// First throws when the label is unknown. A favourite with a null query is only marked
        /// selected, and the current filter stays as it is.
        /// </summary>
        public void SelectFavourite(string label) {
            favourites.ForEach(f => { f.IsSelected = false; }); //Only one favorite may be selected at the same time
            FilterFavouriteItem favourite = Favourites.First(f => f.Name == label);
            Expression query = favourite.Query;
            favourite.IsSelected = true;
            // Keywords and sort settings are captured before Clean so they can be reapplied to the
            // rebuilt customized configuration.
            string keywords = Keywords;
            string sortField = SortField;
            ListSortDirection direction = SortDirection;
            if (query != null) {
                // Both configurations are cleaned before SetExpression, so the favourite's query
                // is applied to empty configurations.
                FullConfiguration.Clean();
                CustomizedConfiguration.Clean();
                FullConfiguration.SetExpression(query);
                SetCustomizedConfiguration(keywords, sortField, direction);
                if (ConfigurationChanged != null) {
                    ConfigurationChanged(this, null);
                }
            }
            if (FavouritesChanged != null) {
                FavouritesChanged(this, null);
            }
            SaveState();
        }

        /// <summary>
        /// Only the view-model changes and the state is saved; no event is raised.
        /// SetSortFieldAndDirection works the same way.
        /// </summary>
        public void SetKeywords(string keywords) {
            CustomizedConfiguration.Keywords = keywords;
            SaveState();
        }

        public void SetSortFieldAndDirection(string sortField, ListSortDirection direction) {
            CustomizedConfiguration.SortField = sortField;
            CustomizedConfiguration.SortDirection = direction;
            SaveState();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Refreshes the static item limit and merges an empty group for each explicit name into
        /// FullConfiguration, so those groups exist without source values. It then rebuilds the
        /// customized configuration with the current keywords and sort settings.
        /// </summary>
        private void EnsureExplicitGroups() {
            UpdateFilterLimit();
            var groups = new List<FilterGroup>(ExplicitGroupsNames.Select(name => new FilterGroup(name, null)));
            var customizationConfigdelta = new FilterConfiguration(groups, Keywords, SortField, SortDirection);
            FullConfiguration.Merge(customizationConfigdelta);
            SetCustomizedConfiguration(Keywords, SortField, SortDirection);
        }

        /// <summary>
        /// Without saved state, the explicit groups come from the comma-separated default resource,
        /// trimmed. For example, "A, B" gives A and B.
        /// </summary>
        private void LoadState() {
            var state = configurationService.GetFilterConfiguration();
            if (state != null) {
                favourites.AddRange(state.Favourites);
                // The selected favourite is applied before the list is sorted; SelectFavourite
                // looks it up by name, so the order does not matter.
                FilterFavouriteItem selected = Favourites.FirstOrDefault(f => f.IsSelected);
                if (selected != null) {
                    SelectFavourite(selected.Name);
                }
                List < FilterFavouriteItem > orderedList = favourites.OrderBy(f => f.Name).ToList();
                favourites.Clear();
                favourites.AddRange(orderedList);

                AddExplicitGroupName(state.ExplicitGroups.ToArray(), false);
                // Applied after SelectFavourite, so the saved expression is set last, and keywords
                // and sort settings are then read back from FullConfiguration.
                FullConfiguration.SetExpression(state.FilterExpression);
                SetCustomizedConfiguration(FullConfiguration.Keywords, FullConfiguration.SortField, FullConfiguration.SortDirection);
            }
            else {
                string s = Resources.FilterDefaultGroupsName;
                ExplicitGroupsNames = s.Split(',').Select(n => n.Trim()).ToList() ;
            }
        }

        /// <summary>
        /// Builds a new view-model from the FullConfiguration groups that are non-empty or
        /// explicitly named. It carries over which groups were expanded and sorts each group's
        /// items with the type-aware comparer.
        /// </summary>
        private void SetCustomizedConfiguration(string keywords, string sortField, ListSortDirection sortDirection) {
            var existingGroupsNames = FullConfiguration.Groups.Where(gr => !gr.IsEmpty || ExplicitGroupsNames.Contains(gr.Name))
                .Select(g => new FilterGroupViewModel(g));
            // This lazy query already holds the old instance's TypedGroups. It still reads the old
            // groups when the loop below evaluates it, even though CustomizedConfiguration has
            // been reassigned by then.
            var expandedGroups = CustomizedConfiguration.TypedGroups.Where(g => g.IsExpanded);
            CustomizedConfiguration = new FilterConfigurationViewModel(existingGroupsNames, keywords, sortField, sortDirection);
            foreach (var group in CustomizedConfiguration.TypedGroups) {
                if (expandedGroups.Select(g => g.Name).Contains(group.Name)) {
                    group.IsExpanded = true;
                }
            }

            foreach (var group in CustomizedConfiguration.TypedGroups) {
                group.Items = group.Items.OrderBy(i => i, typeAwareComparer).ToList();
            }
        }

        /// <summary>
        /// Drops customized groups that the new source lacks and that are unchecked, and strips
        /// unselected items from the groups kept. FullConfiguration is rebuilt from what remains
        /// and merged with the new source, then the customized configuration is rebuilt and both
        /// events are raised.
        /// </summary>
        private void SetSourceCollection(FilterCollection collection) {
            sourceCollection = collection;
            var toRemove = new List<FilterItem>();
            var idleGroups = new List<FilterGroupViewModel>();
            foreach (var isNotExpandedgroup in CustomizedConfiguration.TypedGroups) {
                if (!collection.Any(collectionGroup => collectionGroup.Name == isNotExpandedgroup.Name) 
                    && isNotExpandedgroup.IsChecked == false) {
                    idleGroups.Add(isNotExpandedgroup);
                    continue;
                }
                toRemove.AddRange(isNotExpandedgroup.Items.Where(filterValue => !filterValue.Selected));
                foreach (var removeFilterValue in toRemove) {
                    isNotExpandedgroup.Items.Remove(removeFilterValue);
                }
            }
            // Removal waits until the enumeration of TypedGroups above has finished.
            foreach (var group in idleGroups) {
                CustomizedConfiguration.Groups.Remove(group);
            }

            // Starting from what the user kept preserves their selections; the new source's groups
            // are merged in afterwards.
            FullConfiguration = new FilterConfiguration(CustomizedConfiguration, Keywords, SortField, SortDirection);
            FullConfiguration.Merge(collection.Configuration());

            SetCustomizedConfiguration(Keywords, SortField, SortDirection);
            OnSourceCollectionChanged();
        }

        private void HandleConfigurationServiceFilterLimitChanged(object sender, ValueChangedEventArgs<int> e) {
            UpdateFilterLimit();
        }

        /// <summary>
        /// MaxFilterItems is static, so the limit applies to every FilterGroup, not only to this
        /// controller's groups.
        /// </summary>
        private void UpdateFilterLimit() {
            FilterGroup.MaxFilterItems = configurationService.GetFilterLimit();
        }
        #endregion

        /// <summary>
        /// Raises only ConfigurationChanged, without saving.
        /// </summary>
        public void OnConfiguratorChanged() {
            ConfigurationChanged?.Invoke(this, null);
        }

        /// <summary>
        /// SourceCollectionChanged is raised before ConfigurationChanged; Refresh and
        /// SetSourceCollection both go through here.
        /// </summary>
        public void OnSourceCollectionChanged() {
            SourceCollectionChanged?.Invoke(this, null);
            ConfigurationChanged?.Invoke(this, null);
        }
    }
}
