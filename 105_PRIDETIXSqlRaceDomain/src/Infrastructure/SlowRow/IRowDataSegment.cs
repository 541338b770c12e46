using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow
{
    /// <summary>
    /// One time slice of row data; once IsFull is true, later rows belong in a new segment.
    /// </summary>
    internal interface IRowDataSegment : IPartBase
    {
        TimeRange TimeRange { get; }
        bool IsFull { get; }

        /// <summary>
        /// Timestamps are expected in rising order so the sorted slices and neighbour lookups hold.
        /// </summary>
        void Add(long timestamp, byte[] data);

        List<KeyValuePair<long, byte[]>> GetChannelData(long startTimestamp, long endTimestamp, RowDataCell rowDataCell);
        
        /// <summary>
        /// Get the Time and Data pairs from the slice between the two specified times
        /// </summary>
        SortedList<long, byte[]> GetRows(long startTime, long endTimestamp);

        /// <summary>
        /// Returns the nearest stored timestamp below the given one, used to widen a range to whole
        /// samples.
        /// </summary>
        long GetNextLowerTimestamp(long timestamp);

        long GetNextHigherTimestamp(long timestamp);
    }
}
