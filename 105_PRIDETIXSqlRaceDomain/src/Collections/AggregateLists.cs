using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// Concatenates child collections, optionally removing duplicates with a comparer.
    /// </summary>
    internal class AggregateLists<T>
    {
        private readonly List<IEnumerable<T>> childCollections = new List<IEnumerable<T>>();

        public AggregateLists(IEqualityComparer<T> comparer)
        {
            Comparer = comparer;
        }

        public AggregateLists()
            : this(null)
        {
        }

        /// <summary>
        /// Null comparer means duplicates are kept.
        /// </summary>
        protected IEqualityComparer<T> Comparer { private get; set; }

        /// <summary>
        /// Returns the list of unique items based on the chosen comparer, or all items if no comparer is defined
        /// </summary>
        public virtual List<T> UniqueElements
        {
            get
            {
                // Distinct keeps the first occurrence, so earlier-added lists win.
                return Comparer != null ? AllElements.Distinct(Comparer).ToList() : AllElements;
            }
        }
        /// <summary>
        /// Returns a consolidation of all lists added to the aggregator
        /// </summary>
        public List<T> AllElements
        {
            get
            {

                // Children are stored by reference, so later changes to them appear on the next
                // access.
                var allList = new List<T>();

                foreach (IEnumerable<T> childList in childCollections)
                {
                    allList.AddRange(childList);
                }
                return allList;
            }
        }
        internal void AddList(IEnumerable<T> childList)
        {
            childCollections.Add(childList);
        }
    }
}
