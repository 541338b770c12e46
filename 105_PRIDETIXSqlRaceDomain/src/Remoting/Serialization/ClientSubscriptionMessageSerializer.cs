/*
 * Converts client subscription messages to and from DataMessages. Only the key, type and version
 * are carried; the payload is always empty. Deserialize rebuilds the message from the key alone.
 */
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Serializes/deserializes the requests made by SqlRace Clients wanting to register as Client Subscribers
    /// </summary>
    internal class ClientSubscriptionMessageSerializer : IMessageSerializer
    {
        #region IMessageSerializer Members

        public DataMessage Serialize(MessageBase messageBase, ushort messageVersion)
        {

            DataMessage message = new DataMessage(messageBase.MessageKey, messageBase.MessageType, messageVersion, new byte[0]);

            return message;
        }

        public MessageBase Deserialize(DataMessage data)
        {
            // The payload bytes are not read.
            return new ClientSubscriptionMessage(data.MessageKey);
        }

        #endregion
    }
}
