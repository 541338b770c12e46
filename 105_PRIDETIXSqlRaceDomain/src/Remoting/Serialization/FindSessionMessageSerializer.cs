using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class FindSessionMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        /// <summary>
        /// This format is registered under version TwentyTwo only.
        /// </summary>
        public MessageVersion MessageVersion => MessageVersion.Version22;

        public SerializerSelector selector =>
            new SerializerSelector(MessageEntityType.FindSession, MessageVersion);

        /// <summary>
        /// Layout is the session key as a guid, then the connection string, in the order Serialize
        /// writes them.
        /// </summary>
        public MessageBase Deserialize(DataMessage data)
        {
            using (var memoryStream = new MemoryStream(data.Message))
            {
                var sessionKey = (SessionKey)memoryStream.ReadGuid();
                var connectionString = memoryStream.ReadString();

                return new FindSessionMessage(sessionKey, connectionString);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            using (var memoryStream = new MemoryStream())
            {
                // This is the only line to change for the different message Types of this class.
                FindSessionMessage typedMessage = (FindSessionMessage)message;

                memoryStream.WriteGuid((Guid)typedMessage.SessionKey);
                memoryStream.WriteString(typedMessage.ConnectionString);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
            }
        }
    }
}
