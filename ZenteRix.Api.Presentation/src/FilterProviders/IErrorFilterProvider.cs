using System.Collections.Generic;

namespace ZenteRix.Api.Presentation.FilterProviders
{
    /// <summary>
    /// The error filters of the displays, with errors that a display masks.
    /// </summary>
    public interface IErrorFilterProvider : IGroupedFiltersProvider
    {
        void MaskIds(string filterId, IReadOnlyDictionary<string, ISet<string>> groupIdsToMask);

        void UnmaskIds(string filterId, IReadOnlyDictionary<string, ISet<string>> groupIdsToUnmask);
    }
}
