/*
 * Keeps items of one type in an in-memory list, with every add and remove done under a lock on
 * SyncRoot, so concurrent callers cannot interleave list changes. Nothing is written to a
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Items
{
    class TransientItemRepositoryBase<T> : IItemRepository<T>, ISessionSpecific where T : class
    {
        protected internal readonly List<T> Items = new List<T>();

        protected readonly object SyncRoot = new object();

        protected TransientItemRepositoryBase(ISessionContext sessionContext)
        {
        }

        public virtual void Add(IEnumerable<T> items)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            lock (SyncRoot)
            {
                // Null entries in the batch are skipped silently, whereas Add(T) throws for a null
                // item; duplicates are kept.
                foreach (var item in items.Where(s => null != s))
                {
                    Items.Add(item);
                }
            }
        }

        public virtual void Add(T item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            lock (SyncRoot)
            {
                Items.Add(item);
            }
        }

        public virtual void Remove(T item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            lock (SyncRoot)
            {
                // List.Remove drops only the first equal entry, so an item added twice needs two
                // removals; an absent item is ignored.
                Items.Remove(item);
            }
        }

        public virtual void Remove(List<T> items)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            lock (SyncRoot)
            {
                // Each non-null entry removes one matching occurrence; nulls are skipped.
                foreach (var item in items.Where(s => null != s))
                {
                    Items.Remove(item);
                }
            }
        }
    }
}
