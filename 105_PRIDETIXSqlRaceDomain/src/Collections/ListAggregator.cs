/*
 * Collects elements from delegates registered through AddList and calls each delegate again on
 * every read, so results follow the current contents of the child sources. AllElements joins them
 * in registration order, and UniqueElements removes duplicates when a comparer was given.
 */
namespace PRIDETIX.SqlRace.Domain.Collections;

using System.Collections.Generic;
using System.Linq;

internal class ListAggregator<T>
{
    /// <summary>
    /// Stores queries from all child lists
    /// </summary>
    private readonly List<System.Func<IEnumerable<T>>> childCollections = new List<System.Func<IEnumerable<T>>>();

    public ListAggregator(IEqualityComparer<T> comparer)
    {
        this.Comparer = comparer;
    }
        
    public ListAggregator() : this(null)
    {
    }

    protected IEqualityComparer<T> Comparer { private get; set; }

    public virtual List<T> UniqueElements
    {
        get
        {
            if (this.Comparer != null)
            {
                return this.AllElements.Distinct(this.Comparer).ToList();
            }
            // With no comparer, duplicates are kept and the result is the same as AllElements.
            return this.AllElements;
        }
    }

    public List<T> AllElements
    {
        get
        {
            var list = new List<T>();
            foreach (var collectionDelegate in this.childCollections)
            {
                // Each read builds a new list, so callers can change the result without affecting
                // the child sources.
                list.AddRange(collectionDelegate());
            }
            return list;
        }
    }

    internal void AddList(System.Func<IEnumerable<T>> getList)
    {
        this.childCollections.Add(getList);
    }
}
