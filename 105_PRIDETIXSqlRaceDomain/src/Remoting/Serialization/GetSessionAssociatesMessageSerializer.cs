using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Serializer for <see cref="GetSessionAssociatesMessage"/>
    /// </summary>
    internal class GetSessionAssociatesMessageSerializer : IMessageSerializer
    {
        /// <summary>
        /// Serializes the message to a data message instance without any payload
        /// </summary>
        /// <param name="message">The message to serialize</param>
        /// <returns>A data message with no payload</returns>
        public DataMessage Serialize(MessageBase message)
        {
            // The payload is empty, and only the envelope's key and type carry meaning.
            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, Array.Empty<byte>());
        }

        /// <summary>
        /// Deserializes from a data message as defined by <see cref="Serialize(MessageBase)"/>
        /// </summary>
        /// <param name="data">The data to deserialize</param>
        /// <returns>A new instance of the message</returns>
        public MessageBase Deserialize(DataMessage data)
        {
            // The connection string and sender are never sent at this version, so they come back
            // as null and Guid.Empty.
            return new GetSessionAssociatesMessage((SessionKey)data.MessageKey, null, Guid.Empty);
        }

        /// <summary>
        /// Unused, V0 is deprecated
        /// </summary>
        public SerializerSelector selector => new(MessageEntityType.GetSessionAssociates, MessageVersion);
        /// <summary>
        /// Unused, V0 is deprecated
        /// </summary>
        public MessageVersion MessageVersion => MessageVersion.Version0;
    }
}
