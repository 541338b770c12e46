/*
 * Gives the cache four shared adapters that pack lists of protobuf data items into
 * Brotli-compressed chunks, unpack them again and report each item's time span. Each adapter wraps
 * its items in the matching list message for encoding and reads that same list message back when
 * decoding. The timestamped, periodic and row adapters tag each chunk with channel ids, and the
 * events adapter tags it with none. Cache pages call DataStartTime and DataEndTime to order, split
 * and merge items.
 */
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using SELNEVO.RTA.Model.Data;

namespace PRIDETIX.SqlRace.RTA.Cache;

internal static class CacheDataAdapters
{
    public static readonly ICacheDataAdapter<TimestampedData> TimestampedData = new TimestampedDataAdapterImpl();
    public static readonly ICacheDataAdapter<PeriodicData> PeriodicData = new PeriodicDataAdapterImpl();
    public static readonly ICacheDataAdapter<RowData> RowData = new RowDataAdapterImpl();
    public static readonly ICacheDataAdapter<Event> Events = new EventsAdapterImpl();

    private sealed class TimestampedDataAdapterImpl : ICacheDataAdapter<TimestampedData>
    {
        public IList<TimestampedData> UnpackData(ChunkData chunkData)
        {
            return chunkData.Decode(TimestampedDataList.Parser).TimestampedData;
        }

        public ChunkData PackData(IList<TimestampedData> data)
        {
            // The chunk is tagged with the first item's channel id only, and First() throws on an
            // empty list, so callers must pass at least one item.
            var channelId = data.First().ChannelId;
            var proto = new TimestampedDataList {TimestampedData = {data}};

            return ChunkData.Encode(proto, new[] {channelId}, Compression.Brotli);
        }

        public long DataStartTime(TimestampedData data)
        {
            return data.StartTimestamp;
        }

        public long DataEndTime(TimestampedData data)
        {
            // The end comes from the second element of the tuple that TimeBounds returns, not from
            // a stored field.
            return data.TimeBounds().Item2;
        }
    }

    private sealed class PeriodicDataAdapterImpl : ICacheDataAdapter<PeriodicData>
    {
        public IList<PeriodicData> UnpackData(ChunkData chunkData)
        {
            return chunkData.Decode(PeriodicDataList.Parser).PeriodicData;
        }

        public ChunkData PackData(IList<PeriodicData> data)
        {
            var channelId = data.First().ChannelId;
            var proto = new PeriodicDataList {PeriodicData = {data}};

            return ChunkData.Encode(proto, new[] {channelId}, Compression.Brotli);
        }

        public long DataStartTime(PeriodicData data)
        {
            return data.StartTimestamp;
        }

        public long DataEndTime(PeriodicData data)
        {
            // The end is the timestamp of the last sample, not one interval past it: start 1000,
            // interval 10 and 5 samples give 1000 + 10 * 4 = 1040.
            return data.StartTimestamp + data.Interval * (data.Samples - 1);
        }
    }

    private sealed class RowDataAdapterImpl : ICacheDataAdapter<RowData>
    {
        public IList<RowData> UnpackData(ChunkData chunkData)
        {
            return chunkData.Decode(RowDataList.Parser).RowData;
        }

        public ChunkData PackData(IList<RowData> data)
        {
            // Channel ids are gathered from every row and deduplicated, so rows with [1, 2] and
            // [2, 3] tag the chunk with [1, 2, 3].
            var channelIds = data
                .SelectMany(d => d.ChannelIds)
                .Distinct()
                .ToList();
            var proto = new RowDataList {RowData = {data}};

            return ChunkData.Encode(proto, channelIds, Compression.Brotli);
        }

        public long DataStartTime(RowData data)
        {
            return data.Timestamp;
        }

        public long DataEndTime(RowData data)
        {
            // A row is a single instant, so its start and end are the same timestamp.
            return data.Timestamp;
        }
    }

    private sealed class EventsAdapterImpl : ICacheDataAdapter<Event>
    {
        /// <summary>
        /// Events are not tied to channels, so every events chunk shares this one empty id array.
        /// </summary>
        private static readonly uint[] NoChannels = new uint[0];

        public IList<Event> UnpackData(ChunkData chunkData)
        {
            return chunkData.Decode(EventsList.Parser).Events;
        }

        public ChunkData PackData(IList<Event> data)
        {
            var proto = new EventsList {Events = {data}};

            return ChunkData.Encode(proto, NoChannels, Compression.Brotli);
        }

        public long DataStartTime(Event data)
        {
            return data.Timestamp;
        }

        public long DataEndTime(Event data)
        {
            return data.Timestamp;
        }
    }
}
