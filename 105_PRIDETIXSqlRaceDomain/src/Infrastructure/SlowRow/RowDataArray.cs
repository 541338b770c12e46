using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow
{
    /// <summary>
    /// Slot storage for row data: rows of a fixed length keyed by timestamp. Each row takes its
    /// length plus the 8-byte timestamp when stored.
    /// </summary>
    internal sealed class RowDataArray : ISlotReference
    {
        private const int TimestampSizeInBytes = 8;

        public RowDataArray(int storageSize, int rowDataLength)
        {
            SlotSize = storageSize;
            RowDataLength = rowDataLength;
            Data = new SortedList<long, byte[]>();
        }

        public SortedList<long, byte[]> Data { get; }

        public int RowDataLength { get; }

        public int RowCount => Data.Count;

        public int SlotSize { get; }

        public SlotType SlotType => SlotType.RowDataArray;

        public int ActualSize => CalculateDataSizeInBytes(RowCount, RowDataLength);

        /// <summary>
        /// Bytes needed to store the given number of rows of the given length.
        /// </summary>
        public static int CalculateStorageRequired(int sampleCapacity, int rowDataLength)
        {
            return sampleCapacity * (rowDataLength + TimestampSizeInBytes);
        }

        /// <summary>
        /// Adds or replaces the row at the timestamp; true when the row is new.
        /// </summary>
        public bool AddData(long timestamp, byte[] data)
        {
            var isNew = !Data.ContainsKey(timestamp);
            Data[timestamp] = data;
            return isNew;
        }

        public int CalculateDataSizeInBytes(int rowCount, int rowDataLength)
        {
            return CalculateStorageRequired(rowCount, rowDataLength);
        }

        public void Clear()
        {
            Data.Clear();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
