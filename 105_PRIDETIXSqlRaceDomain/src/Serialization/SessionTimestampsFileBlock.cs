namespace PRIDETIX.SqlRace.Domain.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using PRIDETIX.SqlRace.Domain.Extensions;
    using PRIDETIX.SqlRace.Domain.Infrastructure;
    using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

    /// <summary>
    /// Defines the Session Timestamps File Block which is written to the Sqlrace file
    /// </summary>
    internal class SessionTimestampsFileBlock : FileBlockBase
    {
        /// <summary>
        /// Hides the base Version, so this block writes its own format version.
        /// </summary>
        public new const ushort Version = 1;

        private readonly Session session;

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionTimestampsFileBlock"/> class.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        public SessionTimestampsFileBlock(Session session) : base(BlockType.SessionTimestamps, Version)
        {
            this.session = session;
        }

        /// <summary>
        /// Serializes the specified stream.
        /// </summary>
        /// <param name="stream">
        /// The stream.
        /// </param>
        public void Serialize(Stream stream)
        {
            // Only non-row-data channels that have a time range are written, so the count can be
            // smaller than the number of unique channels.
            var channelTimeRanges = GetLoggedChannelTimeRanges();
            // 20 bytes of header (two Int64 values and one Int32), then 20 bytes per channel
            // (UInt32, Int64, Int64). Three channels give 20 + 60 = 80.
            var blockDataLength = 20 + (channelTimeRanges.Count * 20);

            // The length must match the bytes written below, or readers lose their place in the
            // stream.
            WriteMetaData(stream, (uint)blockDataLength);
            stream.WriteInt64(session.StartTime);
            stream.WriteInt64(session.EndTime);
            stream.WriteInt32(channelTimeRanges.Count);
            foreach (var channelTimeRange in channelTimeRanges)
            {
                stream.WriteUInt32(channelTimeRange.Key);
                stream.WriteInt64(channelTimeRange.Value.StartTime);
                stream.WriteInt64(channelTimeRange.Value.EndTime);
            }
        }

        /// <summary>
        /// Processes the block using the stream and session
        /// </summary>
        /// <param name="stream">
        /// The stream.
        /// </param>
        /// <param name="session">
        /// The session.
        /// </param>
        public static void ProcessBlock(Stream stream, Session session)
        {
            var sessionStartTime = stream.ReadInt64();
            var sessionEndTime = stream.ReadInt64();

            session.ChannelDataWriter.UpdateSessionTimestamps(sessionStartTime, sessionEndTime);

            var channelTimestampsCount = stream.ReadInt32();
            for (var index = 0; index < channelTimestampsCount; index++)
            {
                var channelId = stream.ReadUInt32();
                var channelStartTime = stream.ReadInt64();
                var channelEndTime = stream.ReadInt64();

                session.ChannelDataWriter.UpdateChannelTimestamps(channelId, channelStartTime, channelEndTime);
            }
        }

        /// <summary>
        /// Returns the Time Ranges of all logged Channels in the Session
        /// </summary>
        /// <returns> The time ranges.</returns>
        private List<KeyValuePair<uint, TimeRange>> GetLoggedChannelTimeRanges()
        {
            var channelTimeRanges = new List<KeyValuePair<uint, TimeRange>>();

            // Channels with no time range are left out of the written ranges.
            foreach (var channel in session.UniqueChannels.Values)
            {
                if (IsLoggedChannel(channel))
                {
                    var timeRange = session.ChannelDataReader.GetChannelTimeRange(session.SessionContext, channel.Id, channel.DataSource);
                    if (timeRange != null)
                    {
                        channelTimeRanges.Add(new KeyValuePair<uint, TimeRange>(channel.Id, timeRange.Value));
                    }
                }
            }

            return channelTimeRanges;
        }

        private static bool IsLoggedChannel(PRIDETIX.SqlRace.Domain.IChannel channel)
        {
            return channel.DataSource != PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType.RowData;
        }
    }
}
