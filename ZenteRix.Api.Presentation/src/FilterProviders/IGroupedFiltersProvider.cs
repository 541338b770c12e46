using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Filter;
using ZenteRix.Api.Data.Filter.Types;

namespace ZenteRix.Api.Presentation.FilterProviders
{
    /// <summary>
    /// The grouped filters of the displays, by filter id (a display's scope identity), with global filters that
    /// displays may follow.
    /// </summary>
    public interface IGroupedFiltersProvider
    {
        event EventHandler<FilteredArgs> NewFiltersAvailable;

        /// <summary>
        /// Raised when a filter id is registered.
        /// </summary>
        event EventHandler FilterRegistered;

        void RegisterGroupedFiltersId(string filterId);

        GroupedFiltersResult GetGroupedFiltersToUseFor(string filterId);

        bool TryGetGroupedFiltersConfigurationFor(string filterId, out ReadOnlyGroupedFiltersConfiguration configuration);

        void SetGroupedFiltersSyncedToGlobal(string filterId, bool syncedToGlobal);

        void SetGroupedFilters(string filterId, IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters);

        /// <summary>
        /// Copies the filters kept under <paramref name="fromFilterId"/> (the global filters for the empty id) to
        /// <paramref name="toFilterId"/>.
        /// </summary>
        void MigrateFilter(string fromFilterId, string toFilterId);
    }
}
