using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// The payload is the new session state as an Int32; the session key travels as the message
    /// key.
    /// </summary>
    internal class SessionStatusChangedMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion { get { return MessageVersion.Version0; } }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.StatusChangedMessage, MessageVersion); }
        }

        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (SessionStatusChangedMessage)message;
            using (var stream = new MemoryStream())
            {
                // Only the state goes into the payload. The session key is not written here
                // because DataMessage already carries the message key.
                stream.WriteInt32((int)typedMessage.SessionState);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // The session key is taken from the message key, not the payload. Casting an Int32
                // to the enum keeps any value, named or not.
                return new SessionStatusChangedMessage((SessionKey)data.MessageKey, (SessionState)stream.ReadInt32());
            }
        }
    }
}
