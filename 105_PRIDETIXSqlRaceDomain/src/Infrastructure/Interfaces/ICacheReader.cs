using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Read side of the channel cache, keyed by session id and channel.
    /// </summary>
    internal interface ICacheReader
    {

        /// <summary>
        /// Gets the data for a channel over the specified range
        /// </summary>
        /// <param name="sessionId">Identifier of the session</param>
        /// <param name="channel">The channel</param>
        /// <param name="startTimeStamp">Start time</param>
        /// <param name="endTimeStamp">End time</param>
        /// <returns>List of channels</returns>
        IList<DataSegmentBase> GetRawDataForChannel(int sessionId, ICacheChannel channel, long startTimeStamp,
            long endTimeStamp);

        /// <summary>
        /// Returns the time range of data in the channel if any, else null
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="channelId"></param>
        /// <param name="firstSampleTimestamp"></param>
        /// <param name="lastSampleTimestamp"></param>
        void GetChannelTimeRange(int sessionId, uint channelId, out long? firstSampleTimestamp, out long? lastSampleTimestamp);

        /// <summary>
        /// Gets a LogicalChannel.
        /// </summary>
        /// <param name="sessionId">Identifier of the session</param>
        /// <param name="channelId"></param>
        /// <returns></returns>
        IPeriodicChannel GetLogicalChannel(int sessionId, uint channelId);
    }
}
