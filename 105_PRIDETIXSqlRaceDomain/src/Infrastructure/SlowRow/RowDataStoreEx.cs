using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow
{
    /// <summary>
    /// The rows of one row data definition, in time order. Each row holds the values of the
    /// definition's channels at their cell offsets; a channel's values are read as slices through
    /// the rows. The rows are kept in this process.
    /// </summary>
    internal sealed class RowDataStoreEx : IRowDataStore
    {
        private readonly object locker = new object();
        /// <summary>
        /// Sorted by timestamp, so Keys[0] and the last key are the first and last rows, with at
        /// most one row per timestamp.
        /// </summary>
        private readonly SortedList<long, byte[]> rows = new SortedList<long, byte[]>();

        public RowDataStoreEx(Session session, RowDataDefinition definition, IMemoryManager memoryManager, IChannelDataStreamRepository channelDataStreamRepository, bool inMemory)
            : this(session, definition.EntityId, definition, memoryManager, channelDataStreamRepository, inMemory)
        {
        }

        public RowDataStoreEx(Session session, uint entityId, RowDataDefinition definition, IMemoryManager memoryManager, IChannelDataStreamRepository channelDataStreamRepository, bool inMemory)
        {
            EntityId = entityId;
            Definition = definition;
            InMemory = inMemory;
        }

        public uint EntityId { get; }

        public bool InMemory { get; }

        public RowDataDefinition Definition { get; }

        public IList<RowDataCell> RowCells => Definition.RowDataCells;

        public bool CanReset => true;

        public TimeRange? GetTimeRange()
        {
            lock (locker)
            {
                // Null while the store holds no rows.
                return rows.Count == 0 ? null : new TimeRange(rows.Keys[0], rows.Keys[rows.Count - 1]);
            }
        }

        /// <summary>
        /// Stores the row at the timestamp; a row already there is replaced.
        /// </summary>
        public void Add(long timestamp, byte[] data)
        {
            // Checked before the lock is taken. Every row must be exactly RowSizeInBytes long,
            // whatever its timestamp.
            if (!ValidateDataLength(timestamp, data.Length))
            {
                throw new ArgumentException($"Row data being added ({data.Length}) is not of the expected size ({Definition.RowSizeInBytes}) for the row.", nameof(data));
            }

            lock (locker)
            {
                // The array is stored as passed, not copied, so the caller must not change it
                // afterwards.
                rows[timestamp] = data;
            }
        }

        /// <summary>
        /// The channel's values of the rows between the timestamps (both included).
        /// </summary>
        public List<KeyValuePair<long, byte[]>> GetChannelData(long startTimestamp, long endTimestamp, uint channelId)
        {
            // SingleOrDefault throws if two cells share the channel id; a channel not in the
            // definition gives an empty list.
            var cell = RowCells.SingleOrDefault(x => x.ChannelId == channelId);
            var result = new List<KeyValuePair<long, byte[]>>();
            if (cell == null)
            {
                return result;
            }

            foreach (var row in GetRows(startTimestamp, endTimestamp))
            {
                // Each value is a fresh copy: a cell at offset 4 of size 2 takes bytes 4 and 5 of
                // the row.
                var value = new byte[cell.SizeInBytes];
                Buffer.BlockCopy(row.Value, cell.OffsetInRow, value, 0, cell.SizeInBytes);
                result.Add(new KeyValuePair<long, byte[]>(row.Key, value));
            }

            return result;
        }

        /// <summary>
        /// Widens the range out to the nearest rows before its start and after its end.
        /// </summary>
        public TimeRange ExtendRangeToEncompassingTimestamps(long startTimestamp, long endTimestamp)
        {
            lock (locker)
            {
                var start = startTimestamp;
                var end = endTimestamp;
                // Keys run in ascending order, so start ends as the last row before startTimestamp
                // and end as the first row after endTimestamp. Rows at 10, 20, 30 and 40 with a
                // range of 25–32 give 20–40. With no row on one side, that bound stays as given.
                foreach (var key in rows.Keys)
                {
                    if (key < startTimestamp)
                    {
                        start = key;
                    }

                    if (key > endTimestamp)
                    {
                        end = key;
                        break;
                    }
                }

                return new TimeRange(start, end);
            }
        }

        public List<KeyValuePair<long, byte[]>> GetRows(long startTime, long endTime)
        {
            lock (locker)
            {
                // Both bounds are included. The list is built inside the lock, so callers get a
                // snapshot.
                return rows.Where(row => row.Key >= startTime && row.Key <= endTime).ToList();
            }
        }

        public long GetSampleCount()
        {
            lock (locker)
            {
                return rows.Count;
            }
        }

        public bool ValidateDataLength(long timestamp, int dataLength)
        {
            return Definition.RowSizeInBytes == dataLength;
        }

        public bool ContainsChannel(uint firstChannelId)
        {
            return Definition.ContainsChannel(firstChannelId);
        }

        public void Reset()
        {
            lock (locker)
            {
                rows.Clear();
            }
        }

        public void Dispose()
        {
            // Disposing only clears the rows, the same as Reset.
            Reset();
        }
    }
}
