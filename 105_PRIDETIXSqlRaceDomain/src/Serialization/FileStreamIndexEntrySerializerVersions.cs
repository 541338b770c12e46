/*
 * Holds two versioned layouts for index entries. V0 writes seven fixed-width fields that add up to
 * 40 bytes at their type sizes, and the V0 index serializer relies on that size to count entries.
 * V1 adds a nullable sample count after the end timestamp. The reader must use the same version
 * that wrote the data.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class FileStreamIndexEntrySerializerV0 : IStreamSerializer2<FileStreamIndexEntry>
    {
        public FileStreamIndexEntry Deserialize(Stream stream)
        {
            var id = stream.ReadUInt32();
            var dataType = (FileStreamIndexEntryType)stream.ReadInt32();
            var startTimestamp = stream.ReadInt64();
            var endTimestamp = stream.ReadInt64();
            var dataLength = stream.ReadInt32();
            var compressedDataLength = stream.ReadInt32();
            var offsetInFileStream = stream.ReadInt64();

            // V0 data has no sample count, so the entry is built with null in its place.
            return new FileStreamIndexEntry(id, dataType, startTimestamp, endTimestamp, dataLength, compressedDataLength, offsetInFileStream, null);
        }

        public void Serialize(FileStreamIndexEntry item, Stream stream)
        {
            stream.WriteUInt32(item.Id);
            // DataType is written as its int value, to match the Int32 read in Deserialize.
            stream.WriteInt32((int)item.DataType);
            stream.WriteInt64(item.StartTimestamp);
            stream.WriteInt64(item.EndTimestamp);
            stream.WriteInt32(item.DataLength);
            stream.WriteInt32(item.CompressedDataLength);
            stream.WriteInt64(item.OffsetInFileStream);
        }
    }

    internal class FileStreamIndexEntrySerializerV1 : IStreamSerializer2<FileStreamIndexEntry>
    {
        public FileStreamIndexEntry Deserialize(Stream stream)
        {
            var id = stream.ReadUInt32();
            var dataType = (FileStreamIndexEntryType)stream.ReadInt32();
            var startTimestamp = stream.ReadInt64();
            var endTimestamp = stream.ReadInt64();
            // The nullable sample count sits between the end timestamp and the data length, and
            // moving it would shift every field after it.
            var sampleCount = stream.ReadNullableInt64();
            var dataLength = stream.ReadInt32();
            var compressedDataLength = stream.ReadInt32();
            var offsetInFileStream = stream.ReadInt64();

            return new FileStreamIndexEntry(id, dataType, startTimestamp, endTimestamp, dataLength, compressedDataLength, offsetInFileStream, sampleCount);
        }

        public void Serialize(FileStreamIndexEntry item, Stream stream)
        {
            stream.WriteUInt32(item.Id);
            stream.WriteInt32((int)item.DataType);
            stream.WriteInt64(item.StartTimestamp);
            stream.WriteInt64(item.EndTimestamp);
            // Written in the same position that V1 Deserialize reads it from, between EndTimestamp
            // and DataLength.
            stream.WriteNullableInt64(item.SampleCount);
            stream.WriteInt32(item.DataLength);
            stream.WriteInt32(item.CompressedDataLength);
            stream.WriteInt64(item.OffsetInFileStream);
        }
    }
}
