/*
 * Holds one slot's synchro bursts in a SortedList keyed by start timestamp. A running byte total
 * is compared against the slot size to tell when the slot is full. AddData, Clear, GetData and the
 * neighbour queries take a private lock; the size and count properties read without it. Dispose
 * clears the list once, and later calls do nothing.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Synchro
{
    internal class SynchroDataArray : ISlotReference, IDisposable
    {
        private readonly int slotSize;
        private SortedList<long, SynchroDataBurst> dataArray;
        private int dataAdded;
        private bool disposed;
        private readonly object locker = new object();

        public SynchroDataArray(int storageSize)
        {
            slotSize = storageSize;
            dataArray = new SortedList<long, SynchroDataBurst>();
        }

        public int SlotSize
        {
            get { return slotSize; }
        }

        /// <summary>
        /// Reports the configured slot size, the same as SlotSize, not the bytes stored.
        /// </summary>
        public int ActualSize
        {
            get { return slotSize; }
        }

        internal int DataSize => dataAdded;

        public SlotType SlotType
        {
            get { return SlotType.SynchroDataArray; }
        }

        public int Count
        {
            get { return dataArray.Count; }
        }

        public IEnumerable<SynchroDataBurst> Items
        {
            // Returns the sorted list's live value collection, not a copy.
            get { return dataArray.Values; }
        }
        public bool IsFull
        {
            get
            {
                // Strictly greater: a slot holding exactly its size is not yet full.
                return dataAdded > this.slotSize;
            }
        }

        public bool AddData(SynchroDataBurst data)
        {
            lock (this.locker)
            {
                // Returns true only for a new start timestamp. On a repeat, the burst is replaced
                // and only the size difference is added. Example: replacing a 100-byte burst with
                // a 120-byte one adds 20; replacing it with an 80-byte one subtracts 20.
                bool added = !dataArray.ContainsKey(data.StartTimestamp);
                int dataSizeAdjustmentForSlot;
                if (added)
                {
                    dataSizeAdjustmentForSlot = data.SizeInBytes;
                }
                else
                {
                    dataSizeAdjustmentForSlot = data.SizeInBytes - dataArray[data.StartTimestamp].SizeInBytes;
                }
                dataArray[data.StartTimestamp] = data;
                dataAdded += dataSizeAdjustmentForSlot;
                return added;
            }
        }

        public void Clear()
        {
            // Like the other members this runs under the lock.
            lock (this.locker)
            {
                dataArray.Clear();
                dataAdded = 0;
            }
        }

        public IEnumerable<SynchroDataBurst> GetData(TimeRange timeRange)
        {
            // The list is built under the lock and returned afterwards as a separate list.
            var dataList = new List<SynchroDataBurst>();
            lock (this.locker)
            {
                foreach (var item in dataArray.Values)
                {
                    // Inclusive overlap test: a burst touching either end of the range is
                    // included.
                    if (item.StartTimestamp <= timeRange.EndTime && timeRange.StartTime <= item.EndTimestamp)
                    {
                        dataList.Add(item);
                    }
                }
            }
            return dataList;
        }

        public long GetNextLowerTimestamp(long timestamp)
        {
            lock (this.locker)
            {
                // Same scans as the burst index: downward for the nearest start below the
                // argument, upward for the nearest end above it. Each returns the argument when no
                // burst qualifies.
                for (var i = this.dataArray.Values.Count - 1; i >= 0; i--)
                {
                    var burstTimestamp = this.dataArray.Values[i].TimeRange.StartTime;
                    if (burstTimestamp < timestamp)
                    {
                        return burstTimestamp;
                    }
                }
            }
            return timestamp;
        }

        public long GetNextHigherTimestamp(long timestamp)
        {
            lock (this.locker)
            {
                for (var i = 0; i < this.dataArray.Values.Count; i++)
                {
                    var burstTimestamp = this.dataArray.Values[i].TimeRange.EndTime;
                    if (burstTimestamp > timestamp)
                    {
                        return burstTimestamp;
                    }
                }
            }
            return timestamp;
        }

        public override string ToString()
        {
            return $"SlotSize: {slotSize}, DataAdded: {dataAdded}, DataArrayCount: {dataArray.Count}";
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposed) return;  // Avoid running twice

            disposed = true;

            if (disposing)
            {
                if (dataArray != null)
                {
                    dataArray.Clear();
                }
            }
        }
    }
}
