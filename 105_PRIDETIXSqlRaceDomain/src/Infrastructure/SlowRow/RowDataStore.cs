using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Repositories.SlowRowData;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow
{
    /// <summary>
    /// Keeps measurement rows in an ordered list of segments, in memory or in storage, and tracks
    /// the overall start and end time of everything added. Segments are assumed to be in ascending
    /// time order; the lookup and neighbour searches below depend on that.
    /// </summary>
    internal class RowDataStore : IRowDataStore
    {
        /// <summary>
        /// Guards the segment list. Enumerating methods hold this lock until the caller finishes or
        /// disposes the enumeration, so a slow consumer blocks writers.
        /// </summary>
        private readonly object locker = new object();
        private readonly List<IRowDataSegment> rowDataSegments;
        private readonly RowDataDefinition definition;
        private readonly IRowDataRepository rowDataRepository;

        public RowDataStore(RowDataDefinition definition, IRowDataRepository rowDataRepository)
        {
            this.definition = definition;
            this.rowDataRepository = rowDataRepository;
            rowDataSegments = new List<IRowDataSegment>();
        }

        /// <summary>
        /// The definition for the row data.
        /// </summary>
        public RowDataDefinition Definition
        {
            get
            {
                return definition;
            }
        }

        internal IList<IRowDataSegment> RowDataSegments
        {
            get
            {
                return rowDataSegments;
            }
        }

        /// <summary>
        /// The size of each row in bytes
        /// </summary>
        public int RowSizeInBytes
        {
            get
            {
                return definition.RowSizeInBytes;
            }
        }

        /// <summary>
        /// The channel IDs of the cells in the data row.
        /// </summary>
        public IList<RowDataCell> RowCells
        {
            get
            {
                return definition.RowDataCells;
            }
        }

        /// <summary>
        /// Start and end are either both null (nothing stored yet) or both set, because
        /// UpdateTimeRange always sets them together on first use.
        /// </summary>
        private long? EndTime { get; set; }

        private long? StartTime { get; set; }

        /// <summary>
        /// The time range for which data is stored.
        /// </summary>
        public TimeRange? GetTimeRange()
        {
            // EndTime is cast without its own check because it is set whenever StartTime is.
            if (StartTime != null)
                return new TimeRange((long)StartTime, (long)EndTime);
            return null;
        }

        /// <summary>
        /// Add a value to the parameter data. If there is already an existing value at the given timestamp then it will be replaced.
        /// </summary>
        /// <param name="timestamp">The timestamp for the data.</param>
        /// <param name="data">The data to add</param>
        public void Add(long timestamp, byte[] data)
        {
            // Every row must be exactly RowSizeInBytes long. Cell offsets within a row rely on
            // that, so a wrong length is rejected before any segment is touched.
            if (definition.RowSizeInBytes != data.Length)
            {
                throw new ArgumentException(
                    String.Format(
                        "Row data being added ({0}) is not of the expected size ({1}) for the row. First channelId for row store is {2}, Data timestamp is {3}.",
                        data.Length, definition.RowSizeInBytes, definition.RowDataCells[0].ChannelId, timestamp),
                    "data");
            }
            // Picking the segment can create and register a new empty segment as a side effect.
            lock (locker)
            {
                var rowDataPart = GetRowDataPartToWriteTo(timestamp);
                rowDataPart.Add(timestamp, data);
                // A single timestamp widens the stored range only if it falls outside it. For example,
                // with a range of 100..200, adding 250 gives 100..250.
                UpdateTimeRange(timestamp, timestamp);
            }
        }

        /// <summary>
        /// Get the data between the given times.
        /// </summary>
        /// <param name="startTimestamp">The start timestamp.</param>
        /// <param name="endTimestamp">The end timestamp.</param>
        /// <param name="channelId">The channel Id that the ordinal offset within the row relates to.</param>
        /// <returns>An enumerator for the data between the given times.</returns>
        public IEnumerable<KeyValuePair<long, byte[]>> Get(long startTimestamp, long endTimestamp, uint channelId)
        {
            // An unknown channel yields nothing rather than throwing.
            RowDataCell cell = GetRowCellForChannel(channelId);
            if (cell == null)
            {
                yield break;
            }
            var requestedRange = new TimeRange(startTimestamp, endTimestamp);
            lock (locker)
            {
                foreach (var rowDataPart in rowDataSegments)
                {
                    // An empty segment stops the whole enumeration, so any later segments are
                    // never read. This treats an empty segment as the trailing one.
                    if (rowDataPart.TimeRange == null)
                    {
                        // An empty row data part ends the enumeration.
                        yield break;
                    }
                    // Segments outside the requested range are skipped without being read.
                    if (!requestedRange.Overlaps(rowDataPart.TimeRange.Value))
                    {
                        continue;
                    }
                    var data = rowDataPart.Get(startTimestamp, endTimestamp, cell);
                    foreach (var keyValuePair in data)
                    {
                        yield return keyValuePair;
                    }
                }
            }
        }

        /// <summary>
        /// Get the objects of type IRowDataSegment that exist on disk
        /// </summary>
        /// <returns>An enumerator containing the data parts on disk.</returns>
        public IEnumerable<IRowDataSegment> GetRowDataSegmentsInStorage()
        {
            lock (locker)
            {
                foreach (var rowDataPart in rowDataSegments.Where(x => x.DataLocation == DataLocation.DataInStorage))
                {
                    yield return rowDataPart;
                }
            }
        }

        /// <summary>
        /// Get the data between the given times.
        /// </summary>
        /// <returns>An enumerator for the data between the given times.</returns>
        public IEnumerable<KeyValuePair<long, byte[]>> GetRows(long startTimestamp, long endTimestamp)
        {
            var requestedRange = new TimeRange(startTimestamp, endTimestamp);
            lock (locker)
            {
                foreach (var rowDataPart in rowDataSegments)
                {
                    if (rowDataPart.TimeRange == null)
                    {
                        // An empty row data part ends the enumeration.
                        yield break;
                    }
                    if (!requestedRange.Overlaps(rowDataPart.TimeRange.Value))
                    {
                        continue;
                    }
                    var data = rowDataPart.GetRow(startTimestamp, endTimestamp);
                    foreach (var keyValuePair in data)
                    {
                        yield return keyValuePair;
                    }
                }
            }
        }

        /// <summary>
        /// Get the memory used by the data part within the store
        /// </summary>
        /// <returns>The memory used in bytes.</returns>
        public int GetMemoryUsed()
        {
            lock (locker)
            {
                // Sums every segment, whether in memory or in storage, as each segment reports its
                // own size.
                return rowDataSegments.Sum(rowDataPart => rowDataPart.DataSizeInBytes);
            }
        }

        /// <summary>
        /// Sets the parameter data store data. The existing data in the store, if any, will be lost.
        /// </summary>
        /// <param name="segments">The segments.</param>
        public void SetRowDataSegments(IEnumerable<IRowDataSegment> segments)
        {
            lock (locker)
            {
                // Clears the segments but not StartTime/EndTime, so the old range stays and can
                // only grow from the new segments.
                rowDataSegments.Clear();
                foreach (var segment in segments)
                {
                    rowDataSegments.Add(segment);
                    // Segments with no start time add nothing to the range, but they are still
                    // kept in the list.
                    if (segment.StartTime != null)
                        UpdateTimeRange(segment.StartTime.Value, segment.EndTime.Value);
                }
            }
        }

        private void UpdateTimeRange(long startTime, long endTime)
        {
            if (StartTime == null)
            {
                StartTime = startTime;
                EndTime = endTime;
                return;
            }
            // The null checks are redundant here, since StartTime being set was handled above. The
            // comparisons only ever widen the range.
            if ((startTime < StartTime) && (StartTime != null))
                StartTime = startTime;
            if ((endTime > EndTime) && (EndTime != null))
                EndTime = endTime;
        }

        /// <summary>
        /// Extends the given time range, if required, so that it fully encompasses all existing timestamps.
        /// </summary>
        /// <param name="startTimestamp">The start timestamp.</param>
        /// <param name="endTimestamp">The end timestamp.</param>
        /// <returns>The extended time range.</returns>
        public TimeRange ExtendRangeToEncompassingTimestamps(long startTimestamp, long endTimestamp)
        {
            var timeRangeOfData = GetTimeRange();

            var dataTimeRange = new TimeRange(startTimestamp, endTimestamp);

            // Widening happens only when the request overlaps stored data; a request entirely
            // outside the data is returned unchanged.
            if (timeRangeOfData != null)
                if (timeRangeOfData.Value.Overlaps(dataTimeRange))
                    return GetTimeRangeFromParts(dataTimeRange);

            return dataTimeRange;
        }

        /// <summary>
        /// Gets the row data part to flush. Once this method has been called the part to flush enters a flushing state until it is removed.
        /// </summary>
        /// <param name="timespanToKeepInMemory">The time to keep in memory.</param>
        /// <returns>The data part to flush or null if there is none available.</returns>
        public IRowDataSegment GetRowDataSegmentToFlush(long timespanToKeepInMemory)
        {
            lock (locker)
            {
                // Takes the latest segment that still has unflushed data, which is normally the
                // one receiving writes.
                var partToFlush = rowDataSegments.LastOrDefault(x => x.HasUnflushedData);
                if (partToFlush != null)
                {
                    // The boundary keeps the last timespanToKeepInMemory ticks in memory. For
                    // example, with end 1000 and span 100 the boundary is 901, so timestamps
                    // 901..1000 stay and anything earlier is flushed.
                    var timeBeforeWhichDataShouldBeFlushed = partToFlush.TimeRange.Value.EndTime - timespanToKeepInMemory + 1;
                    var segment = GetDataBeforeTimestamp(partToFlush, timeBeforeWhichDataShouldBeFlushed);
                    if (segment != null)
                    {
                        // Once marked as flushing, a segment stays in that state until it is
                        // removed, so it is never handed out twice.
                        segment.MarkAsFlushing();
                        return segment;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the data before a particular timestamp.
        /// </summary>
        /// <param name="segment">The data segment from which to get data</param>
        /// <param name="timeBeforeWhichDataShouldBeFlushed">The the time that defines the boundary.</param>
        private IRowDataSegment GetDataBeforeTimestamp(IRowDataSegment segment, long timeBeforeWhichDataShouldBeFlushed)
        {
            var timeRange = segment.TimeRange.Value;
            var firstTimestamp = timeRange.StartTime;
            var lastTimestamp = timeRange.EndTime;
            // Flush all of the data if it is earlier than the boundary
            if (lastTimestamp <= timeBeforeWhichDataShouldBeFlushed)
            {
                return segment;
            }
            if (firstTimestamp >= timeBeforeWhichDataShouldBeFlushed)
            {
                return null;
            }
            // There is some data to flush so move the recent data to a new data part and flush the rest.
            var newSegment = CreateRowDataPart();
            newSegment.AddRange(segment.ExtractRecentData(timeBeforeWhichDataShouldBeFlushed));
            return segment;
        }

        /// <summary>
        /// Enumerates over each IRowDataPart containing an update.
        /// </summary>
        /// <returns>The segments containing updates.</returns>
        public IEnumerable<IRowDataSegment> GetRowDataSegmentsWithUpdates()
        {
            lock (locker)
            {
                foreach (var rowDataPart in rowDataSegments.Where(x => x.HasUpdates))
                {
                    yield return rowDataPart;
                }
            }
        }

        private IRowDataSegment GetRowDataPartToWriteTo(long timestamp)
        {
            lock (locker)
            {
                // Writes normally go to the last in-memory segment. If none exists, a new one is
                // created and registered.
                var outputRowDataPart = rowDataSegments.LastOrDefault(x => x.DataLocation == DataLocation.DataInMemory);
                outputRowDataPart = outputRowDataPart ?? CreateRowDataPart();
                // An empty segment would accept any timestamp. Instead, a timestamp at or before
                // the end of an existing segment goes into that segment, which keeps the segments
                // in time order.
                if (outputRowDataPart.TimeRange == null)
                {
                    var betterRowDataPart = rowDataSegments.LastOrDefault(x => (x.TimeRange != null && (x.TimeRange.Value.EndTime >= timestamp)));
                    return betterRowDataPart ?? outputRowDataPart;
                }
                // A timestamp at or before the start of the current write segment belongs to an
                // earlier segment: the last one starting at or before it. If there is none, the
                // current segment is used.
                if (outputRowDataPart.TimeRange.Value.StartTime >= timestamp)
                {
                    // This dereferences TimeRange.Value on each segment, so it relies on no empty
                    // segment sitting in the list at this point.
                    var betterRowDataPart = rowDataSegments.LastOrDefault(x => x.TimeRange.Value.StartTime <= timestamp);
                    return betterRowDataPart ?? outputRowDataPart;
                }
                return outputRowDataPart;
            }
        }

        private IRowDataSegment CreateRowDataPart()
        {
            lock (locker)
            {
                // Each segment gets a fresh entity id from the definition, used to identify it in
                // the repository.
                var newEntityId = definition.CreateEntityId();
                var newRowDataSegment = new RowDataStoreSegment(rowDataRepository, definition.RowSizeInBytes,
                    newEntityId, new Updates.FlushableItemCollection<Updates.IFlushable>());
                rowDataSegments.Add(newRowDataSegment);
                return newRowDataSegment;
            }
        }

        private TimeRange GetTimeRangeFromParts(TimeRange timeRange)
        {
            // Widens the range outward to the nearest stored timestamps strictly beyond each end.
            // For example, with data at 10, 20, 30 and a request of 15..25, the result is 10..30.
            // When there is no neighbour, the bound is left as it was.
            var segmentContainingNextLowerTimestamp = GetSegmentContainingNextLowerTimestamp(timeRange.StartTime);
            var segmentContainingNextHigherTimestamp = GetSegmentContainingNextHigherTimestamp(timeRange.EndTime);

            var lowerBound = segmentContainingNextLowerTimestamp == null
                                 ? timeRange.StartTime
                                 : segmentContainingNextLowerTimestamp.GetNextLowerTimestamp(timeRange.StartTime);
            var upperBound = segmentContainingNextHigherTimestamp == null
                                 ? timeRange.EndTime
                                 : segmentContainingNextHigherTimestamp.GetNextHigherTimestamp(timeRange.EndTime);

            return new TimeRange(lowerBound, upperBound);
        }

        private IRowDataSegment GetSegmentContainingNextLowerTimestamp(long timestamp)
        {
            lock (locker)
            {
                for (var i = 0; i < rowDataSegments.Count; i++)
                {
                    // ReSharper disable PossibleNullReferenceException
                    var segment = rowDataSegments[i];
                    // ReSharper restore PossibleNullReferenceException
                    if (segment.TimeRange == null)
                    {
                        continue;
                    }
                    var segmentTimeRange = segment.TimeRange.Value;
                    if (segmentTimeRange.Contains(timestamp))
                    {
                        // If the timestamp is this segment's first entry, the next lower timestamp
                        // must be in the previous segment, or there is none when this is segment
                        // 0.
                        return segmentTimeRange.StartTime < timestamp ? segment : (i == 0 ? null : rowDataSegments[i - 1]);
                    }
                    if (segmentTimeRange.StartTime > timestamp)
                    {
                        return i == 0 ? null : rowDataSegments[i - 1];
                    }
                }
                return null;
            }
        }

        private IRowDataSegment GetSegmentContainingNextHigherTimestamp(long timestamp)
        {
            lock (locker)
            {
                for (var i = rowDataSegments.Count - 1; i >= 0; i--)
                {
                    // ReSharper disable PossibleNullReferenceException
                    var segment = rowDataSegments[i];
                    // ReSharper restore PossibleNullReferenceException
                    if (segment.TimeRange == null)
                    {
                        continue;
                    }
                    var segmentTimeRange = segment.TimeRange.Value;
                    if (segmentTimeRange.Contains(timestamp))
                    {
                        // Mirror of the lower search: if the timestamp is this segment's last
                        // entry, the next higher one is in the following segment.
                        return segmentTimeRange.EndTime > timestamp ? segment : (i + 1 < rowDataSegments.Count ? rowDataSegments[i + 1] : null);
                    }
                    if (segmentTimeRange.EndTime < timestamp)
                    {
                        return i + 1 < rowDataSegments.Count ? rowDataSegments[i + 1] : null;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The store can be emptied while none of its rows are in storage.
        /// </summary>
        public bool CanReset => !GetRowDataSegmentsInStorage().Any();

        List<KeyValuePair<long, byte[]>> IRowDataStore.GetChannelData(long startTimestamp, long endTimestamp, uint channelId)
        {
            return Get(startTimestamp, endTimestamp, channelId).ToList();
        }

        List<KeyValuePair<long, byte[]>> IRowDataStore.GetRows(long startTime, long endTime)
        {
            return GetRows(startTime, endTime).ToList();
        }

        public long GetSampleCount()
        {
            lock (locker)
            {
                return rowDataSegments.Sum(segment => segment.SampleCount ?? 0);
            }
        }

        /// <summary>
        /// A row is accepted only when it is as long as the store's rows.
        /// </summary>
        public bool ValidateDataLength(long timestamp, int dataLength)
        {
            return definition.RowSizeInBytes == dataLength;
        }

        public bool ContainsChannel(uint firstChannelId)
        {
            return GetRowCellForChannel(firstChannelId) != null;
        }

        /// <summary>
        /// Drops every row and the stored time range.
        /// </summary>
        public void Reset()
        {
            lock (locker)
            {
                rowDataSegments.Clear();
                StartTime = null;
                EndTime = null;
            }
        }

        public void Dispose()
        {
            lock (locker)
            {
                foreach (var segment in rowDataSegments)
                {
                    segment.Dispose();
                }

                rowDataSegments.Clear();
            }
        }

        private RowDataCell GetRowCellForChannel(uint channelId)
        {
            if (RowCells == null)
            {
                return null;
            }
            // SingleOrDefault throws if two cells share the channel ID, so channel IDs must be
            // unique within a row.
            return (from cell in RowCells where cell.ChannelId == channelId select cell).SingleOrDefault();
        }
    }
}
