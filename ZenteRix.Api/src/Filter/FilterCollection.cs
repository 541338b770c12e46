using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZenteRix.Api.Filter
{
    /// <summary>
    /// The filter values the data sources offer: one group a property name, holding each distinct value once.
    /// </summary>
    public class FilterCollection : IEnumerable<FilterGroup>
    {
        private readonly List<FilterGroup> groups;

        public FilterCollection()
            : this(new List<ItemInfo>())
        {
        }

        public FilterCollection(IEnumerable<ItemInfo> itemInfos)
        {
            groups = itemInfos.SelectMany(i => i.Attributes)
                .GroupBy(a => a.Name)
                .Select(g =>
                {
                    var items = new List<FilterItem>();
                    foreach (var attribute in g.Where(a => !items.Any(i => TypeAwareComparer.AreEqual(i.Name, a.Value))))
                    {
                        items.Add(new FilterItem(g.Key, attribute.Value));
                    }

                    return new FilterGroup(g.Key, items);
                })
                .ToList();
        }

        public IEnumerable<FilterGroup> Groups()
        {
            return groups;
        }

        /// <summary>
        /// A configuration of the groups (nothing ticked), to merge into the user's.
        /// </summary>
        public FilterConfiguration Configuration()
        {
            return new FilterConfiguration(groups, null, null, ListSortDirection.Ascending);
        }

        public IEnumerator<FilterGroup> GetEnumerator()
        {
            return groups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
