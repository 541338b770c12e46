using System.Collections.Generic;

namespace ZenteRix.Api.Presentation.FilterProviders
{
    /// <summary>
    /// The filters a display uses: whether it follows the global filters, and the filtered ids by group.
    /// </summary>
    public sealed class GroupedFiltersResult
    {
        public GroupedFiltersResult(bool syncedToGlobal, IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters)
        {
            SyncedToGlobal = syncedToGlobal;
            GroupIdsToFilters = groupIdsToFilters;
        }

        public bool SyncedToGlobal { get; }

        public IReadOnlyDictionary<string, ISet<string>> GroupIdsToFilters { get; }
    }
}
