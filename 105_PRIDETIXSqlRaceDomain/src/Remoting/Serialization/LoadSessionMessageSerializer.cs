using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Serializes and deserializes LoadSessionMessage.
    /// </summary>
    internal class LoadSessionMessageSerializer : IMessageSerializer
    {
        /// <summary>
        /// Serializes the specified message.
        /// </summary>
        /// <param name="message">The message to serialize.</param>
        /// <param name="messageVersion">The message version.</param>
        /// <returns>The serialized message.</returns>
        public DataMessage Serialize(MessageBase message, ushort messageVersion)
        {
            var loadSessionMessage = (LoadSessionMessage)message;

            using (var buffer = new System.IO.MemoryStream())
            {
                // Field order is the wire format: 16-byte key, then the flag. Deserialize must
                // read them in this order.
                buffer.WriteGuid(loadSessionMessage.SessionKey);
                buffer.WriteBoolean(loadSessionMessage.LoadChildItems);

                // The version passed in is stamped on the message; the body layout itself does not
                // depend on it.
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
                var sessionKey = buffer.ReadGuid();
                // Read in the same order Serialize wrote them.
                var loadChildItems = buffer.ReadBoolean();

                return new LoadSessionMessage(sessionKey, loadChildItems);
            } 
        }
    }
}
