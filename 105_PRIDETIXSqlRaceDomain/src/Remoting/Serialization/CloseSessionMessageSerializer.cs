/*
 * Handles close-session messages, which have an empty payload; the session key travels only as the
 * envelope's message key.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class CloseSessionMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, new byte[] { });
        }

        public MessageBase Deserialize(DataMessage data)
        {
            // The session key comes from the envelope key. The connection string is left null and
            // the sender id is Guid.Empty, since neither is sent.
            return new CloseSessionMessage((SessionKey)data.MessageKey, null, System.Guid.Empty);
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.CloseSession, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version0;
    }
}
