using System.Collections.Generic;

namespace ZenteRix.Api.Presentation.FilterProviders
{
    /// <summary>
    /// The event filters of the displays.
    /// </summary>
    public interface IEventFilterProvider : IGroupedFiltersProvider
    {
        void MaskGroups(string filterId, ISet<string> groups);

        void UnmaskGroups(string filterId, ISet<string> groups);

        void MaskIds(string filterId, IReadOnlyDictionary<string, ISet<string>> groupIdsToMask);

        void UnmaskIds(string filterId, IReadOnlyDictionary<string, ISet<string>> groupIdsToUnmask);
    }
}
