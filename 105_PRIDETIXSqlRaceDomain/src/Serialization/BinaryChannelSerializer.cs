using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Channel layout: id, name, interval, data type and data source as single bytes, then the
    /// parameter channel key and the in-memory flag.
    /// </summary>
    internal class BinaryChannelSerializer : IStreamSerializer2<IChannel>, ISelectableSerializer
    {
        public IChannel Deserialize(Stream stream)
        {
            var id = stream.ReadUInt32();
            var name = stream.ReadString();
            var interval = stream.ReadInt64();
            var dataType = (DataType)stream.ReadByte();
            var dataSource = (ChannelDataSourceType)stream.ReadByte();
            var parameterChannelKey = stream.ReadString();
            var inMemory = stream.ReadBoolean();

            return new Channel(id, name, interval, dataType, dataSource, parameterChannelKey, inMemory);
        }

        public void Serialize(IChannel channel, Stream stream)
        {
            stream.WriteUInt32(channel.Id);
            stream.WriteString(channel.Name);
            stream.WriteInt64(channel.Interval);
            stream.WriteByte((byte)channel.DataType);
            stream.WriteByte((byte)channel.DataSource);
            // A missing key is written empty, so it reads back as an empty string.
            stream.WriteString(channel.ParameterChannelKey ?? string.Empty);
            stream.WriteBoolean(channel.InMemory);
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.Channel, MessageVersion.Version0);
    }
}
