using System.Collections.Generic;

namespace ZenteRix.Api.Search
{
    public interface IParameterFilterService
    {
        /// <summary>
        /// The parameters whose names match the search text, best matches first, at most <paramref name="maximumCount"/>.
        /// </summary>
        IReadOnlyList<IParameterSetSearch> Search(string searchText, IEnumerable<IParameterSetSearch> parameters, int maximumCount);
    }
}
