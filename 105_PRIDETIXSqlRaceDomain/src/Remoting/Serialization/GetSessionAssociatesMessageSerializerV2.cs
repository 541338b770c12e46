using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Serializer for <see cref="GetSessionAssociatesMessage"/>
    /// </summary>
    internal class GetSessionAssociatesMessageSerializerV2 : IMessageSerializer
    {
        /// <summary>
        /// Serializes the message to a data message instance
        /// </summary>
        /// <param name="message">The message to serialize</param>
        /// <returns>A data message holding the sender ID</returns>
        public DataMessage Serialize(MessageBase message)
        {
            // At version 2 the payload is only the sender Guid. The session key travels in the
            // envelope.
            var testedMessage = (GetSessionAssociatesMessage)message;

            // Create a memory stream to store the serialized data
            using var memoryStream = new MemoryStream();

            // The connection string is not written at this version, so the reader always gets null
            // for it.
            memoryStream.WriteGuid(testedMessage.SenderId);

            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
        }

        /// <summary>
        /// Deserializes from a data message as defined by <see cref="Serialize(MessageBase)"/>
        /// </summary>
        /// <param name="data">The data to deserialize</param>
        /// <returns>A new instance of the message</returns>
        public MessageBase Deserialize(DataMessage data)
        {
            using var stream = new MemoryStream(data.Message);

            // Reads the Guid written by Serialize as the whole payload.
            var senderId = stream.ReadGuid();

            return new GetSessionAssociatesMessage((SessionKey)data.MessageKey, null, senderId);
        }

        public SerializerSelector selector => new(MessageEntityType.GetSessionAssociates, MessageVersion);
        public MessageVersion MessageVersion => MessageVersion.Version2;
    }
}
