/*
 * Keeps items of type T only in an in-memory list, guarded by one lock so adds and removes from
 * several threads do not interleave. The session context passed in is not stored, nothing reaches
 * a database, and GetBinaryData always returns an empty array.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories
{
    internal class TransientGenericBinaryItemsRepository<T> : IBinaryItemRepository<T> where T : SessionDataItem
    {
        private readonly object lockObj = new object();
        private readonly List<T> items = new();

        public TransientGenericBinaryItemsRepository(ISessionContext sessionContext)
        {}

        public void Add(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            lock (lockObj)
            {
                items.Add(item);
            }
        }

        public void Add(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            lock (lockObj)
            {
                foreach (T item in items)
                {
                    // Null elements are skipped silently here, whereas the single-item Add throws
                    // for null. Duplicates are kept.
                    if (item != null)
                    {
                        this.items.Add(item);
                    }
                }
            }
        }

        public void Remove(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            lock (lockObj)
            {
                for (int index = 0; index < items.Count; index++)
                {
                    // Items match by Id, not by reference, and only the first match is removed, so
                    // an Id added twice needs two removals.
                    if (items[index].Id == item.Id)
                    {
                        items.RemoveAt(index);
                        break;
                    }
                }
            }
        }

        public void Remove(List<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            // Each Remove takes the lock separately, so another thread can add or remove items
            // between the removals of this list.
            foreach (var item in items)
            {
                Remove(item);
            }
        }

        public byte[] GetBinaryData(T item)
        {
            return new byte[0];
        }
    }
}
