using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// This is the serializer and deserializer for the UpdateSessionIdentifierMessage
    /// </summary>
    internal class UpdateSessionIdentifierMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        #region Serialize
        /// <summary>
        /// Serializes the specified message to a DataMessage
        /// </summary>
        /// <param name="message">The message to be serialized</param>
        /// <returns>A serialized DataMessage</returns>
        public DataMessage Serialize(MessageBase message)
        {
            // The cast throws InvalidCastException if any other message type is passed in.
            var updateSessionIdentifierMessage = (UpdateSessionIdentifierMessage)message;
            using (var stream = new MemoryStream())
            {
                // Only the identifier goes into the payload; the session key travels as the
                // message key of the DataMessage.
                stream.WriteString(updateSessionIdentifierMessage.Identifier);
                return new DataMessage(
                    message.MessageKey,
                    message.MessageType,
                    MessageVersion,
                    stream.ToArray()
                    );
            }
        }

        #endregion

        #region Deserialize
        /// <summary>
        /// Deserializes the specified DataMessage
        /// </summary>
        /// <param name="data">The DataMessage to be deserialzed</param>
        /// <returns>The deserialized UpdateSessionIdentifierMessage</returns>
        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // Must mirror WriteString exactly, since the identifier is the whole payload.
                var identifier = stream.ReadString();

                // The session key is rebuilt from the envelope's message key, not from the
                // payload.
                return new UpdateSessionIdentifierMessage((SessionKey)data.MessageKey, identifier);
            }
        }

        #endregion
        /// <summary>
        /// Registers this serializer for the UpdateSessionIdentifier type at V1.
        /// </summary>
        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.UpdateSessionIdentifierMessage, MessageVersion); }
        }

        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version1; }
        }
    }
}
