/*
 * Converts PdaMinimumSampleIntervalResponse messages to and from a byte payload holding a GUID
 * followed by a 64-bit interval. Deserialize reads the fields in the order Serialize writes them.
 * The selector ties this serializer to that entity type at version 1.
 */
using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal sealed class PdaMinimumSampleIntervalResponseSerialiser : IMessageSerializer, ISelectableSerializer
    {
        const MessageVersion MessageVersion = MessageVersion.Version1;

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.PdaMinimumSampleIntervalResponse, MessageVersion); }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {
                // The read order must match the write order in Serialize, or the GUID and interval
                // bytes would be misread.
                Guid messageKey = stream.ReadGuid();
                long minimumInterval = stream.ReadInt64();
                return new PdaMinimumSampleIntervalResponse(messageKey, minimumInterval);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            // A message of any other type fails this cast with InvalidCastException.
            PdaMinimumSampleIntervalResponse typedMessage = (PdaMinimumSampleIntervalResponse)message;
            using (MemoryStream stream = new MemoryStream())
            {
                stream.WriteGuid(typedMessage.MessageKey);
                stream.WriteInt64(typedMessage.MinimumInterval);
                // Tagging the message with the version constant is what lets the selector route it
                // back to this serializer.
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }
    }
}
