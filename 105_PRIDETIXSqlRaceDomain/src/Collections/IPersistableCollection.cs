/*
 * Declares an IList of EntityBase items with an ItemAdded event, a range Add, and an Overwrite
 * matched by predicate that returns bool.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    public interface IPersistableCollection<T> : IList<T>
        where T : EntityBase
    {
        event EventHandler<ItemEventArgs> ItemAdded;

        void Add(IEnumerable<T> elements);
        bool Overwrite(T item, Predicate<T> func);
    }
}
