using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// The time span of a session's channel data: the session start and end, and the range of each
    /// logged channel that has data.
    /// </summary>
    internal class SessionChannelDataTimeRange
    {
        public SessionChannelDataTimeRange(long startTime, long endTime, IList<KeyValuePair<uint, TimeRange>> channelTimeRanges)
        {
            StartTime = startTime;
            EndTime = endTime;
            ChannelTimeRanges = channelTimeRanges;
        }

        public long StartTime { get; }

        public long EndTime { get; }

        public IList<KeyValuePair<uint, TimeRange>> ChannelTimeRanges { get; }
    }
}
