/*
 * Converts a maximum-sample-interval response, a key and a 64-bit interval, to and from a payload.
 * Both fields are handled in the same order on each side, and output is stamped with the class's
 * version constant.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class PdaMaximumSampleIntervalResponseSerialiser : IMessageSerializer, ISelectableSerializer
    {
        private const MessageVersion MessageVersion = MessageConstants.PDA_MAXIMUM_SAMPLE_INTERVAL_RESPONSE_VERSION;

        public SerializerSelector selector
            => new SerializerSelector(MessageEntityType.PdaMaximumSampleIntervalResponse, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using var ms = new MemoryStream(data.Message);
            var messageKey = ms.ReadGuid();
            // The interval is read as a 64-bit integer after the key, matching WriteInt64 in
            // Serialize.
            var MaximumInterval = ms.ReadInt64();

            return new PdaMaximumSampleIntervalResponse(messageKey, MaximumInterval);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var response = (PdaMaximumSampleIntervalResponse)message;
            using var ms = new MemoryStream();
            ms.WriteGuid(response.MessageKey);
            ms.WriteInt64(response.MaximumInterval);
            // The key and type are carried over from the message; only the version and payload
            // bytes are supplied here.
            return new DataMessage(
                message.MessageKey, message.MessageType, MessageVersion, ms.ToArray());
        }
    }
}
