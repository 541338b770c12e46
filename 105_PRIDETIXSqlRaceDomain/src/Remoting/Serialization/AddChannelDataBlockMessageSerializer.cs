/*
 * Packs a channel data block into a DataMessage payload and unpacks it again. The payload is the
 * message key as a Guid, then the channel id as a 32-bit unsigned value, then the block's own
 * stream form. Deserialize reads in exactly that order and turns the leading Guid back into the
 * session key.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class AddChannelDataBlockMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            AddChannelDataBlockMessage addDataMessage = (AddChannelDataBlockMessage)message;

            using (MemoryStream stream = new MemoryStream())
            {
                // The key is written into the payload as well as the envelope, and Deserialize
                // takes the session key from this payload copy.
                stream.WriteGuid(addDataMessage.MessageKey);
                stream.WriteUInt32(addDataMessage.ChannelId);
                addDataMessage.ChannelDataBlock.SerializeToStream(stream);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {

                SessionKey SessionKey = (SessionKey)stream.ReadGuid();
                uint ChannelId = stream.ReadUInt32();
                // The block reads itself from whatever bytes remain, so it has to stay the last
                // field on both sides.
                ChannelDataBlock ChannelDataBlock = PRIDETIX.SqlRace.Domain.Serialization.ChannelDataBlock.DeserializeFromStream(stream);

                return new AddChannelDataBlockMessage(SessionKey, ChannelId, ChannelDataBlock);

            }
        }


        public SerializerSelector selector => new SerializerSelector(MessageEntityType.AddChannelDataBlockMessage, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version0;
    }
}
