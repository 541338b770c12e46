/*
 * Turns an ErrorMessage into a Version1 DataMessage payload and back. The payload is the error
 * type as one byte followed by the message string.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class ErrorMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (ErrorMessage)message;
            using (var memoryStream = new MemoryStream())
            {
                // The error type comes first so that Deserialize can read a fixed single byte
                // before the variable-length string; both sides must keep this order.
                memoryStream.WriteByte((byte)typedMessage.MessagingErrorType);
                memoryStream.WriteString(typedMessage.Message);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var memoryStream = new MemoryStream(data.Message))
            {
                // ReadByte yields an int, which is narrowed to byte before the enum cast to undo
                // the WriteByte above.
                var messagingErrorType = (MessagingErrorType)(byte)memoryStream.ReadByte();
                return new ErrorMessage(memoryStream.ReadString(), messagingErrorType);
            }
        }

        public SerializerSelector selector =>
            new SerializerSelector(MessageEntityType.ErrorMessage, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version1;
    }
}
