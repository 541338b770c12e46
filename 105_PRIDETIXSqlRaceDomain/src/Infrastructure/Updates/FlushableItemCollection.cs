/*
 * Keeps flushable items in two timestamp-keyed sorted lists, pending and already flushed, behind
 * one lock. Add fills the pending list and AppendFlushedUpdates fills the flushed one. Enumeration
 * and range queries read both lists, and MarkAsFlushed empties both.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Updates
{
    internal class FlushableItemCollection<T> : IFlushableItemCollection<T>
        where T : IFlushable
    {
        private readonly SortedList<long, T> items;
        private readonly SortedList<long, T> flushedItems;
        private readonly object locker = new object();

        public FlushableItemCollection()
        {
            this.items = new SortedList<long, T>();
            this.flushedItems = new SortedList<long, T>();
        }

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        public int TotalCount
        {
            get
            {
                return this.items.Count + this.flushedItems.Count;
            }
        }

        public bool Add(T item)
        {
            lock (this.locker)
            {
                // Returns false when the timestamp was already present; the new item then replaces
                // the old one.
                bool added = !this.items.ContainsKey(item.Timestamp);
                this.items[item.Timestamp] = item;
                return added;
            }
        }

        public void AppendFlushedUpdates(IEnumerable<T> updates)
        {
            lock (this.locker)
            {
                // Indexer assignment, so a repeated timestamp overwrites instead of throwing.
                updates.ForEach(x => this.flushedItems[x.Timestamp] = x);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Because this is an iterator, the lock is held from the first MoveNext until
            // enumeration ends or the enumerator is disposed. Flushed items come before pending
            // ones.
            lock (this.locker)
            {
                foreach (var item in this.flushedItems.Values)
                {
                    yield return item;
                }
                foreach (var item in this.items.Values)
                {
                    yield return item;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void MarkAsFlushed()
        {
            lock (this.locker)
            {
                this.items.Clear();
                this.flushedItems.Clear();
            }
        }

        public IEnumerable<T> GetInTimeRange(TimeRange timeRange)
        {
            List<T> results;
            lock (this.locker)
            {
                // Unlike enumeration, pending matches come first here. The result list is built
                // under the lock and returned after the lock is released.
                results = this.items.Values.Where(item => item.TimeRange.Overlaps(timeRange)).ToList();
                results.AddRange(this.flushedItems.Values.Where(item => item.TimeRange.Overlaps(timeRange)).ToList());
            }
            return results;
        }
    }
}
