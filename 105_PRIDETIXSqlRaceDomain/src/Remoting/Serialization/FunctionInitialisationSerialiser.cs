/*
 * Turns a FunctionInitialiseMessage into a Version1 DataMessage payload and back. The payload is
 * the session key as a Guid, the function identifier string, and the sender Guid, in that order.
 */
using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    sealed class FunctionInitialisationSerialiser : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (FunctionInitialiseMessage)message;

            using (var memoryStream = new System.IO.MemoryStream())
            {
                // The key is stored as its Guid form and restored with an explicit cast to
                // SessionKey in Deserialize.
                memoryStream.WriteGuid((Guid)typedMessage.Key);
                memoryStream.WriteString(typedMessage.FunctionIdentifier);
                // The sender id comes after the variable-length identifier, so it can only be read
                // once that string has been consumed.
                memoryStream.WriteGuid(typedMessage.SenderId);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var memoryStream = new System.IO.MemoryStream(data.Message))
            {
                // Reads mirror the write order: key Guid, identifier string, sender Guid.
                var externalKey = (SessionKey)memoryStream.ReadGuid();
                var functionIdentifier = memoryStream.ReadString();
                var senderId = memoryStream.ReadGuid();

                return new FunctionInitialiseMessage(externalKey, functionIdentifier, senderId);
            }
        }

        public SerializerSelector selector =>
            new SerializerSelector(MessageEntityType.InititialiseFunction, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version1;
    }
}
