using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Api.Filter
{
    /// <summary>
    /// The values of one session property that the sessions can be filtered by.
    /// </summary>
    public class FilterGroup
    {
        public FilterGroup(string name, IList<FilterItem> items)
        {
            Name = name;
            Items = items ?? new List<FilterItem>();
        }

        /// <summary>
        /// The most values a group offers; values beyond it are not merged in.
        /// </summary>
        public static int MaxFilterItems { get; set; } = int.MaxValue;

        public string Name { get; private set; }

        public IList<FilterItem> Items { get; set; }

        /// <summary>
        /// No value is ticked.
        /// </summary>
        public bool IsEmpty => !Items.Any(i => i.Selected);

        /// <summary>
        /// Every value is ticked.
        /// </summary>
        public bool IsFull => Items.All(i => i.Selected);

        public void Empty()
        {
            foreach (var item in Items)
            {
                item.Selected = false;
            }
        }

        public void Fill()
        {
            foreach (var item in Items)
            {
                item.Selected = true;
            }
        }

        public virtual FilterGroup Clone()
        {
            return Clone(new FilterGroup(null, null));
        }

        /// <summary>
        /// Copies the name and the values (with their ticks) into the given group.
        /// </summary>
        protected FilterGroup Clone(FilterGroup target)
        {
            target.Name = Name;
            target.Items = Items.Select(i => new FilterItem(i.GroupName, i.Name, i.Selected)).ToList();
            return target;
        }

        /// <summary>
        /// Adds the other group's values that this one lacks (up to <see cref="MaxFilterItems"/>); a value ticked in
        /// either stays ticked.
        /// </summary>
        public void Merge(FilterGroup other)
        {
            foreach (var otherItem in other.Items)
            {
                var existing = Items.FirstOrDefault(i => TypeAwareComparer.AreEqual(i.Name, otherItem.Name));
                if (existing != null)
                {
                    existing.Selected |= otherItem.Selected;
                }
                else if (otherItem.Selected || Items.Count < MaxFilterItems)
                {
                    Items.Add(new FilterItem(Name, otherItem.Name, otherItem.Selected));
                }
            }
        }
    }
}
