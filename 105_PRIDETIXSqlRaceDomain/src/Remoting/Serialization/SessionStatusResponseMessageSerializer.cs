using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Session status response: the session key, then the state as an Int32.
    /// </summary>
    internal class SessionStatusResponseMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version0;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.SessionStatusResponse, MessageVersion);

        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (SessionStatusResponseMessage)message;
            using (var stream = new MemoryStream())
            {
                // Unlike the status-changed message, the key is written into the payload.
                // Deserialize reads the session key from here, not from the message key.
                stream.WriteGuid(typedMessage.MessageKey);
                stream.WriteInt32((int)typedMessage.State);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                var sessionKey = (SessionKey)stream.ReadGuid();
                // Casting an Int32 to SessionState keeps any value, named or not.
                return new SessionStatusResponseMessage(sessionKey, (SessionState)stream.ReadInt32());
            }
        }
    }
}
