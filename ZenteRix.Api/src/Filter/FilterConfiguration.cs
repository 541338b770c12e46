using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api.Search;

namespace ZenteRix.Api.Filter
{
    /// <summary>
    /// The filter groups with the values the user ticked, the search keywords and the sort order; its
    /// <see cref="Expression()"/> is the query handed to the data sources.
    /// </summary>
    public class FilterConfiguration : IEnumerable<FilterGroup>
    {
        public FilterConfiguration(IEnumerable<FilterGroup> groups, string keywords, string sortField, ListSortDirection sortDirection)
        {
            Groups = groups?.ToList() ?? new List<FilterGroup>();
            Keywords = keywords;
            SortField = sortField;
            SortDirection = sortDirection;
        }

        /// <summary>
        /// A configuration holding copies of the given one's groups.
        /// </summary>
        public FilterConfiguration(FilterConfiguration customized, string keywords, string sortField, ListSortDirection sortDirection)
            : this(customized?.Groups.Select(g => g.Clone()), keywords, sortField, sortDirection)
        {
        }

        public IList<FilterGroup> Groups { get; }

        public string Keywords { get; set; }

        public string SortField { get; set; }

        public ListSortDirection SortDirection { get; set; }

        /// <summary>
        /// The group of the name; null when there is none.
        /// </summary>
        public FilterGroup this[string name] => Groups.FirstOrDefault(g => g.Name == name);

        /// <summary>
        /// Adds the groups this configuration lacks (as copies of the same kind) and merges the values of each group
        /// into its own, up to <see cref="FilterGroup.MaxFilterItems"/>.
        /// </summary>
        public virtual void Merge(IEnumerable<FilterGroup> groups)
        {
            foreach (var group in groups)
            {
                var existing = this[group.Name];
                if (existing == null)
                {
                    existing = group.Clone();
                    existing.Items = new List<FilterItem>();
                    Groups.Add(existing);
                }

                existing.Merge(group);
            }
        }

        /// <summary>
        /// Unticks every value and drops the keywords and sort order.
        /// </summary>
        public void Clean()
        {
            foreach (var group in Groups)
            {
                group.Empty();
            }

            Keywords = null;
            SortField = null;
            SortDirection = ListSortDirection.Ascending;
        }

        /// <summary>
        /// The query of this configuration: the ticked values of each group, the keywords and the sort order.
        /// </summary>
        public Expression Expression()
        {
            return new Expression
            {
                Keywords = Keywords,
                SortField = SortField,
                SortDirection = SortDirection,
                Terms = Groups.Where(g => !g.IsEmpty)
                    .Select(g => new ExpressionTerm { Name = g.Name, Values = g.Items.Where(i => i.Selected).Select(i => i.Name).ToList() })
                    .ToList()
            };
        }

        /// <summary>
        /// Ticks the values of the query (adding the groups and values the configuration lacks) and takes its keywords
        /// and sort order; a null query changes nothing.
        /// </summary>
        public void SetExpression(Expression expression)
        {
            if (expression == null)
            {
                return;
            }

            Keywords = expression.Keywords;
            SortField = expression.SortField;
            SortDirection = expression.SortDirection;
            foreach (var term in expression.Terms ?? new List<ExpressionTerm>())
            {
                var group = this[term.Name];
                if (group == null)
                {
                    group = new FilterGroup(term.Name, null);
                    Groups.Add(group);
                }

                foreach (var value in term.Values ?? new List<object>())
                {
                    var item = group.Items.FirstOrDefault(i => TypeAwareComparer.AreEqual(i.Name, value));
                    if (item == null)
                    {
                        group.Items.Add(new FilterItem(term.Name, value, true));
                    }
                    else
                    {
                        item.Selected = true;
                    }
                }
            }
        }

        public IEnumerator<FilterGroup> GetEnumerator()
        {
            return Groups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
