using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.ScalarData
{
    /// <summary>
    /// The slot of a scalar data segment: rows of scalar values keyed by timestamp. Each row is
    /// ScalarDataLength bytes and takes that plus an 8-byte timestamp of the slot, so the slot
    /// holds SlotSize / (ScalarDataLength + 8) rows.
    /// </summary>
    internal sealed class ScalarDataArray : ISlotReference
    {
        private const int TimestampSizeInBytes = 8;

        public ScalarDataArray(int storageSize, int scalarDataLength)
        {
            SlotSize = storageSize;
            Data = new SortedList<long, byte[]>();
            Configure(scalarDataLength);
        }

        /// <summary>
        /// The rows, keyed by timestamp.
        /// </summary>
        public SortedList<long, byte[]> Data { get; }

        public int ScalarDataLength { get; private set; }

        public int ScalarCount => Data.Count;

        public int SlotSize { get; }

        public SlotType SlotType => SlotType.Scalar;

        public int ActualSize => CalculateDataSizeInBytes(ScalarCount, ScalarDataLength);

        public bool IsFull => CalculateDataSizeInBytes(ScalarCount + 1, ScalarDataLength) > SlotSize;

        public void Configure(int scalarDataLength)
        {
            ScalarDataLength = scalarDataLength;
        }

        /// <summary>
        /// Stores the row under the timestamp; returns whether the row is new (a row at the same
        /// timestamp is replaced).
        /// </summary>
        public bool AddData(long timestamp, byte[] data)
        {
            var isNew = !Data.ContainsKey(timestamp);
            Data[timestamp] = data;
            return isNew;
        }

        /// <summary>
        /// The sizeInBytes bytes at offsetInRow of each row between the timestamps (both included).
        /// </summary>
        public List<KeyValuePair<long, byte[]>> GetSliceThroughRows(long startTime, long endTime, int sizeInBytes, int offsetInRow)
        {
            var result = new List<KeyValuePair<long, byte[]>>();
            foreach (var row in RowsBetween(startTime, endTime))
            {
                var slice = new byte[sizeInBytes];
                Buffer.BlockCopy(row.Value, offsetInRow, slice, 0, sizeInBytes);
                result.Add(new KeyValuePair<long, byte[]>(row.Key, slice));
            }

            return result;
        }

        public SortedList<long, byte[]> GetScalarDataRows(long startTime, long endTime)
        {
            var rows = new SortedList<long, byte[]>();
            foreach (var row in RowsBetween(startTime, endTime))
            {
                rows.Add(row.Key, row.Value);
            }

            return rows;
        }

        /// <summary>
        /// The latest row timestamp before the timestamp, or the timestamp when there is none.
        /// </summary>
        public long GetNextLowerTimestamp(long timestamp)
        {
            var lower = Data.Keys.Where(key => key < timestamp).ToList();
            return lower.Count > 0 ? lower[lower.Count - 1] : timestamp;
        }

        /// <summary>
        /// The earliest row timestamp after the timestamp, or the timestamp when there is none.
        /// </summary>
        public long GetNextHigherTimestamp(long timestamp)
        {
            foreach (var key in Data.Keys)
            {
                if (key > timestamp)
                {
                    return key;
                }
            }

            return timestamp;
        }

        public int CalculateDataSizeInBytes(int rowCount, int scalarDataLength)
        {
            return rowCount * (scalarDataLength + TimestampSizeInBytes);
        }

        public void Clear()
        {
            Data.Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        private IEnumerable<KeyValuePair<long, byte[]>> RowsBetween(long startTime, long endTime)
        {
            return Data.Where(row => row.Key >= startTime && row.Key <= endTime);
        }
    }
}
