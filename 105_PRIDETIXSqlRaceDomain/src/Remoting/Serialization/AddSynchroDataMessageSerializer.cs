/*
 * Serializes a synchro-data message as key, 64-bit timestamp, channel id, a single sequence-count
 * byte, a 32-bit delta scale and a data byte array. Deserialize reads those six fields back in the
 * same order. Unlike AddChannelDataMessageSerializer, the timestamp here comes before the channel
 * id, so the field order cannot be copied from that serializer.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class AddSynchroDataMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            AddSynchroDataMessage addDataMessage = (AddSynchroDataMessage)message;

            using (MemoryStream stream = new MemoryStream())
            {
                stream.WriteGuid(addDataMessage.MessageKey);
                stream.WriteInt64(addDataMessage.TimeStamp);
                stream.WriteUInt32(addDataMessage.ChannelId);
                // Stream.WriteByte emits exactly one byte, so the sequence count takes one byte on
                // the wire and ranges over 0 to 255.
                stream.WriteByte(addDataMessage.SequenceCount);
                stream.WriteUInt32(addDataMessage.DeltaScale);
                stream.WriteByteArray(addDataMessage.Data);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {

                SessionKey SessionKey = (SessionKey)stream.ReadGuid();
                long TimeStamp = stream.ReadInt64();
                uint ChannelId = stream.ReadUInt32();
                // Stream.ReadByte returns an int, which is why the result is cast back to byte.
                byte SequenceCount = (byte)stream.ReadByte();
                uint DeltaScale = stream.ReadUInt32();
                byte[] Data = stream.ReadByteArray();

                return new AddSynchroDataMessage(SessionKey, TimeStamp, ChannelId, SequenceCount, DeltaScale, Data);
            }
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.AddSynchroDataMessage, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version0;
    }
}
