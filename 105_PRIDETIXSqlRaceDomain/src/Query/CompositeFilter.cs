using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Query
{
    /// <summary>
    /// Combines filters, which may be composites themselves: AND matches a session that every
    /// filter matches, OR one that any filter matches. A composite with no filters matches every
    /// session.
    /// </summary>
    public class CompositeFilter : IFilter
    {
        private readonly List<IFilter> filters = new List<IFilter>();

        public CompositeFilter(CombineType combineType)
        {
            CombineType = combineType;
        }

        public CombineType CombineType { get; }

        public IReadOnlyList<IFilter> Filters => filters;

        public void Add(IFilter filter)
        {
            filters.Add(filter);
        }

        public bool IsMatch(ISessionSummary sessionSummary)
        {
            if (filters.Count == 0)
            {
                return true;
            }

            return CombineType == CombineType.AND
                ? filters.All(filter => filter.IsMatch(sessionSummary))
                : filters.Any(filter => filter.IsMatch(sessionSummary));
        }

        public override string ToString() => $"{CombineType}({string.Join(", ", filters)})";
    }
}
