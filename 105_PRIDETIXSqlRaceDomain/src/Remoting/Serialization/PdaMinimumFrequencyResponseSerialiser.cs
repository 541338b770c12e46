/*
 * Converts a minimum-frequency response, a key and a double frequency, to and from a payload. Both
 * sides use the same field order, and output is stamped with the class's version constant.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal sealed class PdaMinimumFrequencyResponseSerialiser : IMessageSerializer, ISelectableSerializer
    {
        private const MessageVersion MessageVersion
            = MessageConstants.PDA_MINIMUM_FREQUENCY_RESPONSE_VERSION;

        public SerializerSelector selector
            => new SerializerSelector(MessageEntityType.PdaMinimumFrequencyResponse, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using var ms = new MemoryStream(data.Message);
            var messageKey = ms.ReadGuid();
            // The frequency follows the key, mirroring the write order in Serialize.
            var Frequency = ms.ReadDouble();

            return new PdaMinimumFrequencyResponse(messageKey, Frequency);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var response = (PdaMinimumFrequencyResponse)message;
            using var ms = new MemoryStream();
            ms.WriteGuid(response.MessageKey);
            ms.WriteDouble(response.Frequency);
            // The key and type come from the message; the version matches the one the selector
            // advertises.
            return new DataMessage(
                message.MessageKey, message.MessageType, MessageConstants.PDA_MINIMUM_FREQUENCY_RESPONSE_VERSION, ms.ToArray());
        }
    }
}
