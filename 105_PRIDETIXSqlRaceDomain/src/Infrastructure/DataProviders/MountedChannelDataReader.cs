using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Mappers;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow;
using PRIDETIX.SqlRace.Domain.MountedSessions;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    /// <summary>
    /// Reads the channel data of a mounted session from the pages its source hands out; nothing is
    /// copied into the local caches. Every sample read becomes a timestamp and raw-bytes pair of a
    /// row data segment.
    /// </summary>
    internal sealed class MountedChannelDataReader : IMutableChannelDataReader
    {
        private readonly ISessionContext sessionContext;
        private readonly IMountedDataPageSource dataSource;
        private readonly Dictionary<uint, ICacheChannel> channels = new Dictionary<uint, ICacheChannel>();
        private long coverageCursor;

        public MountedChannelDataReader(ISessionContext sessionContext, IMountedDataPageSource dataSource)
        {
            this.sessionContext = sessionContext;
            this.dataSource = dataSource;
        }

        public void AddChannel(IChannel channel)
        {
            lock (channels)
            {
                // A second add of the same id keeps the first channel.
                if (!channels.ContainsKey(channel.Id))
                {
                    // The cursor is passed as a lambda, so a channel reads the reader's current
                    // value rather than the value when it was added.
                    channels[channel.Id] = new MountedCacheChannel(channel, sessionContext, CountSamples, () => coverageCursor);
                }
            }
        }

        public void SetCoverageCursor(long coverageCursor)
        {
            this.coverageCursor = coverageCursor;
        }

        public ICacheChannel GetChannel(ISessionContext context, uint channelId, ChannelDataSourceType channelType)
        {
            // The context and channel type are ignored; lookup is by id alone.
            return GetChannel(channelId);
        }

        public List<ICacheChannel> GetChannels(IEnumerable<IChannel> cacheChannels)
        {
            var results = new List<ICacheChannel>();
            foreach (var channel in cacheChannels)
            {
                // Channels never added are left out, so the result can be shorter than the input.
                var cacheChannel = GetChannel(channel.Id);
                if (cacheChannel != null)
                {
                    results.Add(cacheChannel);
                }
            }

            return results;
        }

        public IList<DataSegmentBase> GetDataForChannel(ISessionContext context, uint channelId, ChannelDataSourceType channelType, long startTimeStamp, long endTimeStamp)
        {
            return GetDataForChannel(context, channelId, startTimeStamp, endTimeStamp);
        }

        /// <summary>
        /// Returns one segment holding the samples from startTimeStamp to endTimeStamp, or no
        /// segment when the channel was never added.
        /// </summary>
        public IList<DataSegmentBase> GetDataForChannel(ISessionContext context, uint channelId, long startTimeStamp, long endTimeStamp)
        {
            var segments = new List<DataSegmentBase>();
            var channel = GetChannel(channelId);
            if (channel == null)
            {
                return segments;
            }

            var samples = new List<KeyValuePair<long, byte[]>>();
            // The pages returned may hold samples beyond the range, so each sample is checked
            // against bounds that are both inclusive.
            foreach (var sample in ReadSamples(channelId, ReadDirection.Forward, startTimeStamp, endTimeStamp))
            {
                if (sample.Key >= startTimeStamp && sample.Key <= endTimeStamp)
                {
                    samples.Add(sample);
                }
            }

            // The segment spans the asked range even when no sample falls in it, so an added
            // channel always gets exactly one segment.
            segments.Add(new RowDataSegment(channel, startTimeStamp, endTimeStamp, samples));
            return segments;
        }

        /// <summary>
        /// The range from the start of the first page to the end of the last page of the channel;
        /// null when the mount holds no data for it.
        /// </summary>
        public TimeRange? GetChannelTimeRange(ISessionContext context, uint channelId, ChannelDataSourceType channelType)
        {
            TimeRange? first = null;
            // Only the first page from each end is read; the break stops the enumeration after it.
            foreach (var page in dataSource.ReadPagedData(channelId, ReadDirection.Forward, null, null))
            {
                first = page.TimeRange;
                break;
            }

            TimeRange? last = null;
            foreach (var page in dataSource.ReadPagedData(channelId, ReadDirection.Backward, null, null))
            {
                last = page.TimeRange;
                break;
            }

            if (first == null || last == null)
            {
                return null;
            }

            // First page 100 to 200 and last page 900 to 1000 give 100 to 1000.
            return new TimeRange(first.Value.StartTime, last.Value.EndTime);
        }

        /// <summary>
        /// Widens the range out to the stored samples on either side, so that values at the edges
        /// can be interpolated; a side with no sample beyond it stays as asked.
        /// </summary>
        public TimeRange GetExtendedRange(ISessionContext context, uint channelId, ChannelDataSourceType channelType, long startTimestamp, long endTimestamp)
        {
            var extendedStart = startTimestamp;
            // Reading backward, the first sample at or before the start is the nearest one: with
            // samples at 90 and 110, a start of 100 becomes 90. A sample exactly at the start
            // leaves it as is.
            foreach (var sample in ReadSamples(channelId, ReadDirection.Backward, null, startTimestamp))
            {
                if (sample.Key <= startTimestamp)
                {
                    extendedStart = sample.Key;
                    break;
                }
            }

            var extendedEnd = endTimestamp;
            foreach (var sample in ReadSamples(channelId, ReadDirection.Forward, endTimestamp, null))
            {
                if (sample.Key >= endTimestamp)
                {
                    extendedEnd = sample.Key;
                    break;
                }
            }

            return new TimeRange(extendedStart, extendedEnd);
        }

        public IMapper GetMapper(string mapperName, string parameterName)
        {
            throw new NotSupportedException();
        }

        public double[] GetMappedValues(string mapperName, string parameterName, long[] times)
        {
            throw new NotSupportedException();
        }

        public long[] GetMappedTimestamps(string mapperName, string parameterName, double[] values)
        {
            throw new NotSupportedException();
        }

        public TimeRange GetRequestTimerange(IParameterData data)
        {
            // Distance requests would need a mapper, and GetMapper always throws here.
            if (data.MapperName == "distance")
            {
                throw new NotSupportedException();
            }

            return new TimeRange(data.StartTimestamp, data.EndTimestamp);
        }

        public void Dispose()
        {
            lock (channels)
            {
                // Later lookups return null, so reads after this give no segments.
                channels.Clear();
            }
        }

        private ICacheChannel GetChannel(uint channelId)
        {
            lock (channels)
            {
                channels.TryGetValue(channelId, out var channel);
                return channel;
            }
        }

        /// <summary>
        /// Walks every block of every page, so the cost grows with the amount of data in the
        /// channel.
        /// </summary>
        private long CountSamples(uint channelId)
        {
            long count = 0;
            foreach (var page in dataSource.ReadPagedData(channelId, ReadDirection.Forward, null, null))
            {
                var reader = page.Read(ReadDirection.Forward);
                while (reader.Next())
                {
                    count += reader.Count;
                }
            }

            return count;
        }

        /// <summary>
        /// Walks the pages in the given direction and yields each sample as its timestamp and raw
        /// bytes, in that direction.
        /// </summary>
        private IEnumerable<KeyValuePair<long, byte[]>> ReadSamples(uint channelId, ReadDirection direction, long? startTime, long? endTime)
        {
            foreach (var page in dataSource.ReadPagedData(channelId, direction, startTime, endTime))
            {
                var sampleSize = page.SampleSize;
                var reader = page.Read(direction);
                while (reader.Next())
                {
                    var count = reader.Count;
                    var timestamps = new long[count];
                    // Holds count samples of sampleSize bytes each: 10 samples of 8 bytes need 80
                    // bytes.
                    var raw = new byte[count * sampleSize];
                    reader.CopyTimestamps(timestamps);
                    reader.CopyRawSamples(raw, 0, count);

                    for (var j = 0; j < count; j++)
                    {
                        // Backward reads walk the block from its last index, so samples come out
                        // in the requested direction.
                        var i = direction == ReadDirection.Forward ? j : count - 1 - j;
                        // Each sample gets its own array, so a caller may keep it after the next
                        // one is yielded.
                        var bytes = new byte[sampleSize];
                        Buffer.BlockCopy(raw, i * sampleSize, bytes, 0, sampleSize);
                        yield return new KeyValuePair<long, byte[]>(timestamps[i], bytes);
                    }
                }
            }
        }
    }
}
