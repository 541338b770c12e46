using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Serializes and deserializes SessionAssociationMessage.
    /// </summary>
    internal class SessionAssociationMessageSerializer : IMessageSerializer
    {
        /// <summary>
        /// Serializes the specified message.
        /// </summary>
        /// <param name="message">The message to serialize.</param>
        /// <param name="messageVersion">The message version.</param>
        /// <returns>The serialized message.</returns>
        public DataMessage Serialize(MessageBase message, ushort messageVersion)
        {
            var associationMessage = (SessionAssociationMessage)message;

            using (var buffer = new System.IO.MemoryStream())
            {
                // The action type is written as one byte, so only values in the range 0 to 255
                // survive the round trip.
                buffer.WriteByte((byte)associationMessage.ActionType);
                buffer.WriteGuid(associationMessage.ChildSessionKey);

                return new DataMessage(message.MessageKey, message.MessageType, messageVersion, buffer.ToArray());
            }
        }

        /// <summary>
        /// Deserializes the specified message.
        /// </summary>
        /// <param name="data">The data to deserialize.</param>
        /// <returns>The deserialized message</returns>
        public MessageBase Deserialize(DataMessage data)
        {
            using (var buffer = new System.IO.MemoryStream(data.Message))
            {
                // Read in the order written: action byte, then key. On an empty stream ReadByte
                // gives -1, which the byte cast turns into 255.
                var action = (ItemActionType)(byte)buffer.ReadByte();
                var sessionKey = buffer.ReadGuid();

                // The message key comes from the envelope, not the body, which holds only the
                // action and the child key.
                return new SessionAssociationMessage(data.MessageKey, sessionKey, action);
            }
        }
    }
}
