using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// CAN frame layout: timestamp, received flag, bus id, CAN id, then the length-prefixed
    /// payload.
    /// </summary>
    internal class CanDataSerializerV0 : ISerializer<CanInstance>, ISelectableSerializer
    {
        public CanInstance Deserialize(byte[] data)
        {
            using var stream = new MemoryStream(data);
            var timestamp = stream.ReadInt64();
            // The received flag is one raw byte, not a Boolean, and is kept as that byte on both
            // sides.
            var isReceived = (byte)stream.ReadByte();
            var busId = stream.ReadUInt16();
            var canId = stream.ReadUInt32();
            // The payload carries its own length, so frames of any size round-trip.
            var message = stream.ReadByteArray();
            return new CanInstance(timestamp, isReceived, busId, canId, message);
        }

        public byte[] Serialize(CanInstance item)
        {
            using var stream = new MemoryStream();
            stream.WriteInt64(item.Timestamp);
            stream.WriteByte(item.IsReceived);
            stream.WriteUInt16(item.BusId);
            stream.WriteUInt32(item.CanId);
            stream.WriteByteArray(item.Message);
            return stream.ToArray();
        }

        /// <summary>
        /// This serializer is registered for CAN data only from message version 19.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.CanData, MessageVersion.Version19);
    }
}
