using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Filter;

namespace ZenteRix.Api.Presentation.FilterProviders
{
    /// <summary>
    /// The grouped filters of the displays, by filter id (a display's scope identity), with global filters that
    /// displays may follow.
    /// </summary>
    public interface IGroupedFiltersProvider
    {
        event EventHandler<FilteredArgs> NewFiltersAvailable;

        void RegisterGroupedFiltersId(string filterId);

        GroupedFiltersResult GetGroupedFiltersToUseFor(string filterId);

        bool TryGetGroupedFiltersConfigurationFor(string filterId, out GroupedFiltersResult configuration);

        void SetGroupedFiltersSyncedToGlobal(string filterId, bool syncedToGlobal);

        void SetGroupedFilters(string filterId, IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters);
    }
}
