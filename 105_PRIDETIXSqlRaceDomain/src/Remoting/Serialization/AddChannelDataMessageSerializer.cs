/*
 * Encodes a channel-data message as a flat payload of key, channel id, 64-bit timestamp, 32-bit
 * count and a byte array. It decodes by reading the same five fields in the same order and casting
 * the first Guid back to a session key. Reordering or inserting a field on one side without the
 * other would shift every later read.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class AddChannelDataMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            AddChannelDataMessage addDataMessage = (AddChannelDataMessage)message;

            using (MemoryStream stream = new MemoryStream())
            {
                stream.WriteGuid(addDataMessage.MessageKey);
                stream.WriteUInt32(addDataMessage.ChannelId);
                stream.WriteInt64(addDataMessage.TimeStamp);
                // Count travels as its own field, separate from Data, and neither method checks it
                // against the array length.
                stream.WriteInt32(addDataMessage.Count);
                stream.WriteByteArray(addDataMessage.Data);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {

                SessionKey SessionKey = (SessionKey)stream.ReadGuid();
                uint ChannelId = stream.ReadUInt32();
                // The timestamp is carried as a raw 64-bit integer and passed through unchanged.
                long TimeStamp = stream.ReadInt64();
                int Count = stream.ReadInt32();
                byte[] Data = stream.ReadByteArray();

                return new AddChannelDataMessage(SessionKey, ChannelId, TimeStamp, Count, Data);

            }
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.AddChannelDataMessage, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version0;
    }
}
