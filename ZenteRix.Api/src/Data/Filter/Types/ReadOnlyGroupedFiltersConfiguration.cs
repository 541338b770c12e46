using System.Collections.Generic;

namespace ZenteRix.Api.Data.Filter.Types
{
    /// <summary>
    /// The grouped filters kept for a filter id, as read: the filtered ids by group, whether the display follows the
    /// global filters and whether it may.
    /// </summary>
    public sealed class ReadOnlyGroupedFiltersConfiguration
    {
        public ReadOnlyGroupedFiltersConfiguration(bool syncedToGlobal, bool canBeSyncedToGlobal,
            IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters)
        {
            SyncedToGlobal = syncedToGlobal;
            CanBeSyncedToGlobal = canBeSyncedToGlobal;
            GroupIdsToFilters = groupIdsToFilters;
        }

        public bool SyncedToGlobal { get; }

        public bool CanBeSyncedToGlobal { get; }

        public IReadOnlyDictionary<string, ISet<string>> GroupIdsToFilters { get; }
    }
}
