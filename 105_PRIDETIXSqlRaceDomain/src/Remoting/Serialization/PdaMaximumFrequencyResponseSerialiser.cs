/*
 * Converts a maximum-frequency response, made of a key and a double frequency, to and from a
 * payload. It writes and reads the two fields in the same order and stamps output with this
 * class's version constant.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal sealed class PdaMaximumFrequencyResponseSerialiser : IMessageSerializer, ISelectableSerializer
    {
        private const MessageVersion MessageVersion
            = MessageConstants.PDA_MAXIMUM_FREQUENCY_RESPONSE_VERSION;

        public SerializerSelector selector
            => new SerializerSelector(MessageEntityType.PdaMaximumFrequencyResponse, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using var ms = new MemoryStream(data.Message);
            var messageKey = ms.ReadGuid();
            // The frequency is read straight after the key, mirroring the two writes in Serialize.
            var Frequency = ms.ReadDouble();

            return new PdaMaximumFrequencyResponse(messageKey, Frequency);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var response = (PdaMaximumFrequencyResponse)message;
            using var ms = new MemoryStream();
            ms.WriteGuid(response.MessageKey);
            ms.WriteDouble(response.Frequency);

            // The key and type are carried over from the message; the version is the same constant
            // the selector advertises.
            return new DataMessage(
                message.MessageKey, message.MessageType, MessageConstants.PDA_MAXIMUM_FREQUENCY_RESPONSE_VERSION, ms.ToArray());
        }
    }
}
