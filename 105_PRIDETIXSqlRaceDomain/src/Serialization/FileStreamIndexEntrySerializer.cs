/*
 * Converts a FileStreamIndexEntry to and from a stream as seven fixed-width fields: id, channel
 * type, start and end timestamps, uncompressed and compressed lengths, and offset into the file
 * stream. No field carries a tag or length prefix, so Deserialize must read in exactly the order
 * Serialize writes.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
    using System.IO;

    using PRIDETIX.SqlRace.Domain.Enumerators;
    using PRIDETIX.SqlRace.Domain.Extensions;
    using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;

    internal class FileStreamIndexEntrySerializer : IStreamSerializer2<FileStreamIndexEntry>
    {
        #region IStreamSerializer Members

        /// <summary>
        /// Deserializes the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public FileStreamIndexEntry Deserialize(Stream stream)
        {
            uint id = stream.ReadUInt32();
            // The channel type enum is carried as a 32-bit int, and an unknown number still casts
            // to the enum without error.
            var channelType = (ChannelDataSourceType)stream.ReadInt32();

            long startTimestamp = stream.ReadInt64();
            long endTimestamp = stream.ReadInt64();

            int dataLength = stream.ReadInt32();
            int compressedDataLength = stream.ReadInt32();

            long offsetInFileStream = stream.ReadInt64();

            return new FileStreamIndexEntry(id, channelType, startTimestamp, endTimestamp, dataLength, compressedDataLength, offsetInFileStream);
        }

        /// <summary>
        /// Serializes the specified item.
        /// </summary>
        /// <param name="item">The item to serialize</param>
        /// <param name="stream">The target stream.</param>
        public void Serialize(FileStreamIndexEntry item, Stream stream)
        {
            stream.WriteUInt32(item.Id);
            stream.WriteInt32((int)item.ChannelType);

            stream.WriteInt64(item.StartTimestamp);
            stream.WriteInt64(item.EndTimestamp);

            stream.WriteInt32(item.DataLength);
            stream.WriteInt32(item.CompressedDataLength);

            // Adding, removing or reordering a field here changes the layout of every stored entry
            // and must be matched in Deserialize.
            stream.WriteInt64(item.OffsetInFileStream);
        }
        #endregion
    }
}
