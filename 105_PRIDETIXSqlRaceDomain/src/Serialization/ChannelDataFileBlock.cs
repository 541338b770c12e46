using System;
using System.IO;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// This is a file block that encapsulates all data of a specific channel within the specified time range.
    /// </summary>
    class ChannelDataFileBlock : FileBlockBase
    {
        /// <summary>
        /// Version 1.
        /// </summary>
        public const ushort Version = 1;

        private readonly Session session;
        private readonly uint channelId;
        private readonly TimeRange timeRange;

        public ChannelDataFileBlock(Session session, uint channelId, TimeRange timeRange)
            : base(BlockType.LoggedChannelData, Version)
        {
            this.session = session;
            this.channelId = channelId;
            this.timeRange = timeRange;
        }

        /// <summary>
        /// The whole stream is read into one container and handed to the session's distribution
        /// provider. The session must have that provider set.
        /// </summary>
        public static void ProcessBlock(Stream stream, Session session)
        {
            var container = ChannelDataContainer.DeserializeFromStream(stream);
            session.DistributionProvider.AddRawChannelData(container);
        }
    }
}
