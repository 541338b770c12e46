/*
 * Converts an acknowledgement message to and from a DataMessage whose payload holds only the
 * message text. Serialize writes that one string into a fresh memory stream and wraps the bytes
 * with the original key and type. Deserialize reads the single string back, so both sides must
 * agree on exactly one field.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class AcknowledgementMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase messageBase)
        {
            // The cast throws InvalidCastException for any other message type, so only
            // acknowledgements may be routed here.
            AcknowledgementMessage message = (AcknowledgementMessage)messageBase;

            using (MemoryStream stream = new MemoryStream())
            {
                stream.WriteString(message.Message);
                return new DataMessage(messageBase.MessageKey, messageBase.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {
                return new AcknowledgementMessage(stream.ReadString());
            }
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.AcknowledgementMessage, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version0;
    }
}
