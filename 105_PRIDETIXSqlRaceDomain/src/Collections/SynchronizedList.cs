using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// A list whose reads and writes are serialised on one lock. Derived classes hook the changes
    /// through InsertItem, RemoveItem, SetItem and ClearItems, as with Collection&lt;T&gt;;
    /// enumeration walks a copy taken under the lock.
    /// </summary>
    public class SynchronizedList<T> : IList<T>, IReadOnlyList<T>
    {
        /// <summary>
        /// This is the only store. Items hands derived classes this list itself, and access through
        /// that property takes no lock.
        /// </summary>
        private readonly List<T> items = new List<T>();

        private readonly object syncRoot = new object();

        /// <summary>
        /// The underlying items.
        /// </summary>
        protected IList<T> Items => items;

        public int Count
        {
            get
            {
                lock (syncRoot)
                {
                    return items.Count;
                }
            }
        }

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get
            {
                lock (syncRoot)
                {
                    return items[index];
                }
            }
            set
            {
                lock (syncRoot)
                {
                    // The range is checked under the lock before SetItem, so overrides always see
                    // a valid index.
                    if (index < 0 || index >= items.Count)
                    {
                        throw new ArgumentOutOfRangeException(nameof(index));
                    }

                    // The hooks run with the lock held and take it again themselves; C# lock is
                    // re-entrant, so this does not deadlock.
                    SetItem(index, value);
                }
            }
        }

        public void Add(T item)
        {
            lock (syncRoot)
            {
                InsertItem(items.Count, item);
            }
        }

        /// <summary>
        /// Adds the elements one after another, in their order.
        /// </summary>
        public virtual void Add(IEnumerable<T> elements)
        {
            // A null sequence throws before the lock is taken.
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            lock (syncRoot)
            {
                // The whole batch is added under one lock, so no other call sees part of it. If an
                // element throws, the elements before it stay added.
                foreach (var element in elements)
                {
                    InsertItem(items.Count, element);
                }
            }
        }

        public void Insert(int index, T item)
        {
            lock (syncRoot)
            {
                // An index equal to Count is allowed and appends.
                if (index < 0 || index > items.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }

                InsertItem(index, item);
            }
        }

        public bool Remove(T item)
        {
            lock (syncRoot)
            {
                // Only the first equal item is removed, found with the default equality comparer.
                var index = items.IndexOf(item);
                if (index < 0)
                {
                    return false;
                }

                RemoveItem(index);
                return true;
            }
        }

        public void RemoveAt(int index)
        {
            lock (syncRoot)
            {
                if (index < 0 || index >= items.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }

                RemoveItem(index);
            }
        }

        public void Clear()
        {
            lock (syncRoot)
            {
                ClearItems();
            }
        }

        public bool Contains(T item)
        {
            lock (syncRoot)
            {
                return items.Contains(item);
            }
        }

        public int IndexOf(T item)
        {
            lock (syncRoot)
            {
                return items.IndexOf(item);
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (syncRoot)
            {
                items.CopyTo(array, arrayIndex);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            T[] snapshot;
            lock (syncRoot)
            {
                // The copy is taken under the lock and enumerated outside it. Changes made while
                // enumerating are not seen and do not invalidate the enumerator.
                snapshot = items.ToArray();
            }

            return ((IEnumerable<T>)snapshot).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Overrides that call base keep the change under the lock. These hooks may also be called
        /// directly from derived code.
        /// </summary>
        protected virtual void InsertItem(int index, T item)
        {
            lock (syncRoot)
            {
                items.Insert(index, item);
            }
        }

        protected virtual void RemoveItem(int index)
        {
            lock (syncRoot)
            {
                items.RemoveAt(index);
            }
        }

        protected virtual void SetItem(int index, T item)
        {
            lock (syncRoot)
            {
                items[index] = item;
            }
        }

        protected virtual void ClearItems()
        {
            lock (syncRoot)
            {
                items.Clear();
            }
        }
    }
}
