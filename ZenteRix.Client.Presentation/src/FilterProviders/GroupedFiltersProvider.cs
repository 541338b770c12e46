using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Filter;
using ZenteRix.Api.Data.Filter.Types;
using ZenteRix.Api.Presentation.FilterProviders;

namespace ZenteRix.Client.Presentation.FilterProviders
{
    /// <summary>
    /// <see cref="IGroupedFiltersProvider"/>: the filters of each filter id (a display's scope identity, the empty id for
    /// the global filters) are the ids each group leaves out of the display; a group with no ids leaves out all of its
    /// ids. A display registers its id, with filters of its own (none at first) that do not follow the global ones until
    /// it is synced to them; the global filters are there from the start and cannot be synced. Every change is announced
    /// with <see cref="NewFiltersAvailable"/> for the id whose filters changed (the empty id reaches every display).
    /// Masking and unmasking from a display change the filters it uses.
    /// </summary>
    public abstract class GroupedFiltersProvider : IGroupedFiltersProvider
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, FilterConfiguration> configurations = new Dictionary<string, FilterConfiguration>
        {
            [GroupedFiltersConstants.GlobalFiltersId] = new FilterConfiguration()
        };

        public event EventHandler<FilteredArgs> NewFiltersAvailable;

        public event EventHandler FilterRegistered;

        public void RegisterGroupedFiltersId(string filterId)
        {
            lock (sync)
            {
                if (configurations.ContainsKey(filterId))
                {
                    return;
                }

                configurations[filterId] = new FilterConfiguration();
            }

            FilterRegistered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The global filters for a display that follows them, else its own; none for an id that is not registered.
        /// </summary>
        public GroupedFiltersResult GetGroupedFiltersToUseFor(string filterId)
        {
            lock (sync)
            {
                if (!configurations.TryGetValue(filterId, out var configuration))
                {
                    return new GroupedFiltersResult(false, new Dictionary<string, ISet<string>>());
                }

                var used = configuration.SyncedToGlobal ? configurations[GroupedFiltersConstants.GlobalFiltersId] : configuration;
                return new GroupedFiltersResult(configuration.SyncedToGlobal, Copy(used.GroupIdsToFilters));
            }
        }

        public bool TryGetGroupedFiltersConfigurationFor(string filterId, out ReadOnlyGroupedFiltersConfiguration configuration)
        {
            lock (sync)
            {
                if (filterId == null || !configurations.TryGetValue(filterId, out var stored))
                {
                    configuration = null;
                    return false;
                }

                configuration = new ReadOnlyGroupedFiltersConfiguration(stored.SyncedToGlobal, filterId != GroupedFiltersConstants.GlobalFiltersId,
                    Copy(stored.GroupIdsToFilters));
                return true;
            }
        }

        public void SetGroupedFiltersSyncedToGlobal(string filterId, bool syncedToGlobal)
        {
            if (filterId == GroupedFiltersConstants.GlobalFiltersId)
            {
                return;
            }

            lock (sync)
            {
                GetOrAdd(filterId).SyncedToGlobal = syncedToGlobal;
            }

            OnNewFiltersAvailable(filterId);
        }

        public void SetGroupedFilters(string filterId, IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters)
        {
            lock (sync)
            {
                GetOrAdd(filterId).GroupIdsToFilters = Copy(groupIdsToFilters);
            }

            OnNewFiltersAvailable(filterId);
        }

        public void MigrateFilter(string fromFilterId, string toFilterId)
        {
            lock (sync)
            {
                if (!configurations.TryGetValue(fromFilterId, out var from))
                {
                    return;
                }

                GetOrAdd(toFilterId).GroupIdsToFilters = Copy(from.GroupIdsToFilters);
            }

            OnNewFiltersAvailable(toFilterId);
        }

        /// <summary>
        /// The ids are left out of their groups (a group that leaves out all of its ids already does).
        /// </summary>
        public void MaskIds(string filterId, IReadOnlyDictionary<string, ISet<string>> groupIdsToMask)
        {
            ChangeFiltersInUse(filterId, filters =>
            {
                foreach (var group in groupIdsToMask)
                {
                    if (!filters.TryGetValue(group.Key, out var ids))
                    {
                        filters[group.Key] = new HashSet<string>(group.Value);
                    }
                    else if (ids.Count > 0)
                    {
                        ids.UnionWith(group.Value);
                    }
                }
            });
        }

        /// <summary>
        /// The ids are shown again; a group that no longer leaves out any id is dropped (kept empty, it would leave out
        /// all of them).
        /// </summary>
        public void UnmaskIds(string filterId, IReadOnlyDictionary<string, ISet<string>> groupIdsToUnmask)
        {
            ChangeFiltersInUse(filterId, filters =>
            {
                foreach (var group in groupIdsToUnmask)
                {
                    if (filters.TryGetValue(group.Key, out var ids) && ids.Count > 0)
                    {
                        ids.ExceptWith(group.Value);
                        if (ids.Count == 0)
                        {
                            filters.Remove(group.Key);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Changes the filters the display uses (the global ones when it follows them) and announces it.
        /// </summary>
        protected void ChangeFiltersInUse(string filterId, Action<Dictionary<string, ISet<string>>> change)
        {
            string changedFilterId;
            lock (sync)
            {
                var configuration = GetOrAdd(filterId);
                changedFilterId = configuration.SyncedToGlobal ? GroupedFiltersConstants.GlobalFiltersId : filterId;
                change(configurations[changedFilterId].GroupIdsToFilters);
            }

            OnNewFiltersAvailable(changedFilterId);
        }

        private static Dictionary<string, ISet<string>> Copy(IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters)
        {
            return groupIdsToFilters.ToDictionary(g => g.Key, g => (ISet<string>)new HashSet<string>(g.Value));
        }

        private FilterConfiguration GetOrAdd(string filterId)
        {
            if (!configurations.TryGetValue(filterId, out var configuration))
            {
                configurations[filterId] = configuration = new FilterConfiguration();
            }

            return configuration;
        }

        private void OnNewFiltersAvailable(string filterId)
        {
            NewFiltersAvailable?.Invoke(this, new FilteredArgs(filterId));
        }

        private sealed class FilterConfiguration
        {
            public bool SyncedToGlobal { get; set; }

            public Dictionary<string, ISet<string>> GroupIdsToFilters { get; set; } = new Dictionary<string, ISet<string>>();
        }
    }
}
