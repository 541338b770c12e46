using System.IO;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Request for every function definition of one function type: the payload is the type as an
    /// Int32; the message key stays Guid.Empty as the message sets it.
    /// </summary>
    internal sealed class FunctionManagerGetFunctionsSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (FunctionManagerGetFunctionsMessage)message;

            using (var memoryStream = new MemoryStream())
            {
                memoryStream.WriteInt32((int)typedMessage.FunctionType);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var memoryStream = new MemoryStream(data.Message))
            {
                return new FunctionManagerGetFunctionsMessage((FunctionType)memoryStream.ReadInt32());
            }
        }

        public SerializerSelector selector =>
            new SerializerSelector(MessageEntityType.FunctionManagerGetFunctionsRequest, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version7;
    }
}
