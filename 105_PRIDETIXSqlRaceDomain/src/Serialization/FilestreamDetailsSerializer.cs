/*
 * Holds three versioned layouts for filestream details: a one-byte data type, then the data, data
 * index and deltas index lengths as 64-bit values. V1 adds the filestream database version as text
 * at the end, and V2 reads and writes the same layout as V1. Each Deserialize passes null as the
 * first constructor argument, so that value is never restored from the stream. The caller must
 * pick the version class that matches the data.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class FilestreamDetailsSerializerV0 : IStreamSerializer2<FilestreamDetails>
    {
        public FilestreamDetails Deserialize(Stream stream)
        {
            // Stream.ReadByte returns an int, which is cast straight to the enum, so the data type
            // must fit in the single byte that Serialize writes.
            var dataType = (FilestreamDataType)stream.ReadByte();
            var dataLength = stream.ReadInt64();
            var dataIndexLength = stream.ReadInt64();
            var deltasIndexLength = stream.ReadInt64();

            // V0 data holds no database version, so FilestreamDatabaseVersion keeps whatever value
            // the constructor gives it.
            return new FilestreamDetails(null, dataType, dataLength, dataIndexLength, deltasIndexLength);
        }

        public void Serialize(FilestreamDetails item, Stream stream)
        {
            stream.WriteByte((byte)item.DataType);
            stream.WriteInt64(item.DataLength);
            stream.WriteInt64(item.DataIndexLength);
            stream.WriteInt64(item.DeltasIndexLength);
        }
    }

    internal class FilestreamDetailsSerializerV1 : IStreamSerializer2<FilestreamDetails>
    {
        public FilestreamDetails Deserialize(Stream stream)
        {
            var dataType = (FilestreamDataType)stream.ReadByte();
            var dataLength = stream.ReadInt64();
            var dataIndexLength = stream.ReadInt64();
            var deltasIndexLength = stream.ReadInt64();
            var filestreamDatabaseVersion = stream.ReadString();
            // Building the Version from the stored text throws if the text is not a valid version
            // string.
            return new FilestreamDetails(null, dataType, dataLength, dataIndexLength, deltasIndexLength)
            {
                FilestreamDatabaseVersion = new Version(filestreamDatabaseVersion)
            };
        }

        public void Serialize(FilestreamDetails item, Stream stream)
        {
            stream.WriteByte((byte)item.DataType);
            stream.WriteInt64(item.DataLength);
            stream.WriteInt64(item.DataIndexLength);
            stream.WriteInt64(item.DeltasIndexLength);
            // FilestreamDatabaseVersion must be set before serializing, because ToString is called
            // on it directly.
            stream.WriteString(item.FilestreamDatabaseVersion.ToString());
        }
    }

    internal class FilestreamDetailsSerializerV2 : IStreamSerializer2<FilestreamDetails>
    {
        public FilestreamDetails Deserialize(Stream stream)
        {
            var dataType = (FilestreamDataType)stream.ReadByte();
            var dataLength = stream.ReadInt64();
            var dataIndexLength = stream.ReadInt64();
            var deltasIndexLength = stream.ReadInt64();
            var filestreamDatabaseVersion = stream.ReadString();
            return new FilestreamDetails(null, dataType, dataLength, dataIndexLength, deltasIndexLength)
            {
                FilestreamDatabaseVersion = new Version(filestreamDatabaseVersion)
            };
        }

        public void Serialize(FilestreamDetails item, Stream stream)
        {
            stream.WriteByte((byte)item.DataType);
            stream.WriteInt64(item.DataLength);
            stream.WriteInt64(item.DataIndexLength);
            stream.WriteInt64(item.DeltasIndexLength);
            // This matches V1's Serialize, so V1 and V2 readers each accept the other's output.
            stream.WriteString(item.FilestreamDatabaseVersion.ToString());
        }
    }
}
