using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Layout: session start and end, the channel count, then each channel id with its start and
    /// end.
    /// </summary>
    internal class SessionChannelDataTimeRangeSerializer : IStreamSerializer2<SessionChannelDataTimeRange>
    {
        /// <summary>
        /// Fields are read in exactly the order Serialize writes them. Changing either method alone
        /// shifts every later read.
        /// </summary>
        public SessionChannelDataTimeRange Deserialize(Stream stream)
        {
            var startTime = stream.ReadInt64();
            var endTime = stream.ReadInt64();
            var count = stream.ReadInt32();
            // The count sizes the list up front, so a negative count throws
            // ArgumentOutOfRangeException before any channel is read.
            var channelTimeRanges = new List<KeyValuePair<uint, TimeRange>>(count);
            for (var index = 0; index < count; index++)
            {
                var channelId = stream.ReadUInt32();
                var channelStartTime = stream.ReadInt64();
                var channelEndTime = stream.ReadInt64();
                channelTimeRanges.Add(new KeyValuePair<uint, TimeRange>(channelId, new TimeRange(channelStartTime, channelEndTime)));
            }

            return new SessionChannelDataTimeRange(startTime, endTime, channelTimeRanges);
        }

        public void Serialize(SessionChannelDataTimeRange item, Stream stream)
        {
            stream.WriteInt64(item.StartTime);
            stream.WriteInt64(item.EndTime);
            // The channel count goes ahead of the pairs so the reader knows how many id, start and
            // end triples follow.
            stream.WriteInt32(item.ChannelTimeRanges.Count);
            foreach (var channelTimeRange in item.ChannelTimeRanges)
            {
                stream.WriteUInt32(channelTimeRange.Key);
                stream.WriteInt64(channelTimeRange.Value.StartTime);
                stream.WriteInt64(channelTimeRange.Value.EndTime);
            }
        }
    }
}
