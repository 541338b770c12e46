using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// The payload is the heartbeat data as one length-prefixed byte array; the session key
    /// travels as the message key.
    /// </summary>
    internal class HeartBeatMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion { get { return MessageVersion.Version0; } }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.HeartBeatMessage, MessageVersion); }
        }

        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (HeartBeatMessage)message;
            using (var stream = new MemoryStream())
            {
                // Only the data goes in the payload. The session key travels as the message key.
                stream.WriteByteArray(typedMessage.Data);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // The session key is rebuilt from the message key, not from the stream.
                return new HeartBeatMessage((SessionKey)data.MessageKey, stream.ReadByteArray());
            }
        }
    }
}
