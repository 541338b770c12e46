/*
 * Defines the row-data block type, version 1, for session files. An instance holds the session,
 * row store information and time range. The static ProcessBlock reads a row data container from a
 * stream and hands its channel ids and row pairs to the session's distribution provider.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
    using System.IO;

    using PRIDETIX.SqlRace.Domain.Infrastructure;
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

    internal class RowDataFileBlock : FileBlockBase
    {
        public const ushort Version = 1;

        private readonly Session session;
        private readonly RowStoreInformation rowStoreInformation;
        private readonly TimeRange timeRange;

        public RowDataFileBlock(Session session, RowStoreInformation rowStoreInformation, TimeRange timeRange)
            : base(BlockType.RowData, Version)
        {
            this.session = session;
            this.rowStoreInformation = rowStoreInformation;
            this.timeRange = timeRange;
        }

        public static void ProcessBlock(Stream stream, Session session)
        {
            // Deserialization starts at the stream's current position, so the caller must have the
            // stream positioned at this block's payload.
            var rowDataContainer = RowDataContainer.DeserializeFromStream(stream);
            session.DistributionProvider.AddRowData(rowDataContainer.ChannelIds, rowDataContainer.RowDataPairs);
        }
    }
}
