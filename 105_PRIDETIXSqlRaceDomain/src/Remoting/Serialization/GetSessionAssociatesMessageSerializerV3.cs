/*
 * Turns a GetSessionAssociatesMessage into a version 3 payload and back. The payload holds only
 * the connection string and then the sender ID. The session key travels in the DataMessage
 * envelope, so Deserialize must read the fields in the same order Serialize writes them.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    ///     Serializer for <see cref="GetSessionAssociatesMessage" />
    /// </summary>
    internal class GetSessionAssociatesMessageSerializerV3 : IMessageSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version3;
        public SerializerSelector selector => new(MessageEntityType.GetSessionAssociates, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // Read the string before the GUID, matching the write order in Serialize; swapping
                // the reads would misread every byte that follows.
                var connectionString = stream.ReadString();
                var senderId = stream.ReadGuid();

                // The session key comes from the envelope's MessageKey, not from the payload.
                return new GetSessionAssociatesMessage((SessionKey)data.MessageKey, connectionString, senderId);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            var testedMessage = (GetSessionAssociatesMessage)message;
            // Create a memory stream to store the serialized data
            using (var memoryStream = new MemoryStream())
            {
                memoryStream.WriteString(testedMessage.ConnectionString);
                memoryStream.WriteGuid(testedMessage.SenderId);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
            }
        }
    }
}
