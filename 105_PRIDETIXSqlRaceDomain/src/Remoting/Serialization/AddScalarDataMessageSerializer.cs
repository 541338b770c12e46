/*
 * Turns a scalar-data message into a payload of message key, channel id and data bytes. It
 * rebuilds the message by reading those three fields in order, casting the first Guid back to a
 * session key.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class AddScalarDataMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            AddScalarDataMessage addScalarMessage = (AddScalarDataMessage)message;

            using (MemoryStream stream = new MemoryStream())
            {
                stream.WriteGuid(addScalarMessage.MessageKey);
                stream.WriteUInt32(addScalarMessage.ChannelId);
                // Data is the final field written, and ReadByteArray reads it back last in
                // Deserialize.
                stream.WriteByteArray(addScalarMessage.Data);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {

                SessionKey SessionKey = (SessionKey)stream.ReadGuid();
                uint ChannelId = stream.ReadUInt32();
                byte[] Data = stream.ReadByteArray();

                return new AddScalarDataMessage(SessionKey, ChannelId, Data);

            }
        }

        /// <summary>
        /// The selector pairs the AddScalarParameterDataMessage entity type with Version3, so both
        /// of these values identify this format.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.AddScalarParameterDataMessage, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version3;
    }
}
