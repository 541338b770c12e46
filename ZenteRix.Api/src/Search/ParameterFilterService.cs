using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Api.Search
{
    /// <summary>
    /// <see cref="IParameterFilterService"/>: names equal to the text (ignoring case) first, then names starting with
    /// it, then names containing it; within each, shorter names first.
    /// </summary>
    public sealed class ParameterFilterService : IParameterFilterService
    {
        public IReadOnlyList<IParameterSetSearch> Search(string searchText, IEnumerable<IParameterSetSearch> parameters, int maximumCount)
        {
            // Null or empty text returns no results rather than matching every name.
            if (string.IsNullOrEmpty(searchText) || parameters == null)
            {
                return Array.Empty<IParameterSetSearch>();
            }

            // A null SearchName is treated as empty and matches nothing. Ties keep their input
            // order, since OrderBy is stable. A maximumCount of zero or less returns an empty
            // list.
            return parameters
                .Select(p => new { Parameter = p, Rank = Rank(p.SearchName ?? string.Empty, searchText) })
                .Where(x => x.Rank >= 0)
                .OrderBy(x => x.Rank)
                .ThenBy(x => x.Parameter.SearchNameLength)
                .Take(maximumCount)
                .Select(x => x.Parameter)
                .ToList();
        }

        private static int Rank(string name, string searchText)
        {
            if (name.Equals(searchText, StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }

            if (name.StartsWith(searchText, StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }

            // For "sp": "SP" ranks 0, "Speed" ranks 1, "GSpeed" ranks 2, and "Gear" ranks -1,
            // which excludes it.
            return name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0 ? 2 : -1;
        }
    }
}
