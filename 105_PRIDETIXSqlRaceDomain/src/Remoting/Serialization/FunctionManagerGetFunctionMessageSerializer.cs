/*
 * Turns a FunctionManagerGetFunctionMessage into a Version8 DataMessage payload and back. The
 * payload holds the message key Guid followed by the function id Guid.
 */
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    sealed class FunctionManagerGetFunctionMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (FunctionManagerGetFunctionMessage)message;

            using (var memoryStream = new MemoryStream())
            {
                // The message key is also written into the payload, ahead of the function id.
                memoryStream.WriteGuid(message.MessageKey);
                memoryStream.WriteGuid(typedMessage.FunctionId);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var memoryStream = new MemoryStream(data.Message))
            {
                // The leading key Guid is read and discarded only to advance to the function id,
                // so this read must stay while Serialize writes that Guid first.
                memoryStream.ReadGuid();
                var functionId = memoryStream.ReadGuid();

                // Only the function id is restored; the key read above is not passed to the new
                // message.
                return new FunctionManagerGetFunctionMessage(functionId);
            }
        }

        public SerializerSelector selector =>
            new SerializerSelector(MessageEntityType.FunctionManagerGetFunctionRequest, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version8;
    }
}
