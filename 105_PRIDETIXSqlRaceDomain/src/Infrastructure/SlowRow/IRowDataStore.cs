/*
 * Declares a disposable row store that holds timestamped byte rows under one definition. It
 * answers time-range queries for a single channel or for whole rows, widens a range to the
 * timestamps around it, and offers a Reset that is paired with a CanReset check.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow
{
    internal interface IRowDataStore : System.IDisposable
    {
        bool CanReset { get; }
        RowDataDefinition Definition { get; }

        IList<RowDataCell> RowCells { get; }

        /// <summary>
        /// The return type is nullable, so callers need to handle the case where the store reports
        /// no range.
        /// </summary>
        TimeRange? GetTimeRange();

        void Add(long timestamp, byte[] data);

        List<KeyValuePair<long, byte[]>> GetChannelData(long startTimestamp, long endTimestamp, uint channelId);

        TimeRange ExtendRangeToEncompassingTimestamps(long startTimestamp, long endTimestamp);

        /// <summary>
        /// Get the Time and Data pairs between the two specified times
        /// </summary>
        List<KeyValuePair<long, byte[]>> GetRows(long startTime, long endTime);

        long GetSampleCount();

        bool ValidateDataLength(long timestamp, int dataLength);

        bool ContainsChannel(uint firstChannelId);

        void Reset();
    }
}
