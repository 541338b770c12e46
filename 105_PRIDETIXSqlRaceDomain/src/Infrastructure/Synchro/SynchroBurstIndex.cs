/*
 * Keeps BurstIndexEntry values in a SortedList keyed by a caller-supplied start timestamp. Every
 * member except Entries and ToString works under one private lock. Add inserts or replaces an
 * entry, the neighbour queries scan the sorted values for the closest start or end time, and the
 * range method walks keys upward and calls back on overlapping entries.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Synchro
{
    internal class SynchroBurstIndex
    {
        private readonly object locker;
        private SortedList<long, BurstIndexEntry> indexOfDataItemsInSlot;

        public SynchroBurstIndex()
        {
            this.locker = new object();
            this.indexOfDataItemsInSlot = new SortedList<long, BurstIndexEntry>();
        }

        public SynchroBurstIndex(SortedList<long, BurstIndexEntry> initialIndexEntries)
        {
            this.locker = new object();
            // The given list is kept by reference, not copied, so the caller and this index share
            // it.
            this.indexOfDataItemsInSlot = initialIndexEntries;
        }

        /// <summary>
        /// Returned without taking the lock.
        /// </summary>
        internal SortedList<long, BurstIndexEntry> Entries
        {
            get
            {
                return this.indexOfDataItemsInSlot;
            }
        }

        public long GetNextLowerTimestamp(long timestamp)
        {
            lock (this.locker)
            {
                // Scans from the highest key down and returns the first start time below the
                // argument; if none qualifies, the argument itself comes back.
                for (var i = this.indexOfDataItemsInSlot.Values.Count - 1; i >= 0; i--)
                {
                    var burstIndexEntry = this.indexOfDataItemsInSlot.Values[i];
                    if (burstIndexEntry.TimeRange.StartTime < timestamp)
                    {
                        return burstIndexEntry.TimeRange.StartTime;
                    }
                }
            }
            return timestamp;
        }

        public long GetNextHigherTimestamp(long timestamp)
        {
            lock (this.locker)
            {
                // Scans from the lowest key up for the first end time strictly after the argument,
                // falling back to the argument.
                foreach (var burstIndexEntry in this.indexOfDataItemsInSlot.Values)
                {
                    if (burstIndexEntry.TimeRange.EndTime > timestamp)
                    {
                        return burstIndexEntry.TimeRange.EndTime;
                    }
                }
            }
            return timestamp;
        }

        public void Add(long startTimestamp, TimeRange timeRange, int positionInSlot, int burstSize)
        {
            lock (this.locker)
            {
                // Indexer assignment, so a duplicate start timestamp replaces the earlier entry
                // instead of throwing.
                this.indexOfDataItemsInSlot[startTimestamp] = new BurstIndexEntry(timeRange, positionInSlot, burstSize);
            }
        }

        public void ActionBurstIndexEntriesInTimeRange(TimeRange timeRange, Action<BurstIndexEntry> action)
        {
            lock (this.locker)
            {
                var endTime = timeRange.EndTime;
                var startTime = timeRange.StartTime;
                // Keys ascend, so the loop stops at the first key past the range end. Example:
                // keys 100, 200 and 300 with ends 199, 299 and 399, and range 250..320, act on the
                // 200 and 300 entries. The action runs while the lock is held.
                foreach (var keyValuePair in this.indexOfDataItemsInSlot)
                {
                    if (endTime < keyValuePair.Key)
                    {
                        break;
                    }
                    if (startTime <= keyValuePair.Value.EndTime)
                    {
                        action(keyValuePair.Value);
                    }
                }
            }
        }

        public bool ContainsKey(long timestamp)
        {
            lock (this.locker)
            {
                return this.indexOfDataItemsInSlot.ContainsKey(timestamp);
            }
        }

        public void Clear()
        {
            lock (this.locker)
            {
                this.indexOfDataItemsInSlot.Clear();
                // Setting Capacity to zero also releases the list's backing storage.
                this.indexOfDataItemsInSlot.Capacity = 0;
            }
        }

        public override string ToString()
        {
            return $"BurstIndex count: {indexOfDataItemsInSlot.Count}";
        }
    }
}
