using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Serializer for version 1 of the sample request message; the field order in Serialize must
    /// match the read order in Deserialize exactly, since nothing in the bytes marks where one
    /// field ends.
    /// </summary>
    internal class PdaSampleRequestMessageSerializerV1 : IMessageSerializer, ISelectableSerializer
    {
        // Select proper message version
        public MessageVersion MessageVersion { get { return MessageVersion.Version1; } }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.PdaSampleRequestMessage, MessageVersion); }
        }

        // Takes the bytes and converts them to an object we can use
        public MessageBase Deserialize(DataMessage data)
        {
            using (var s = new MemoryStream(data.Message))
            {
                // Gets the session key
                var sessionKey = (SessionKey)s.ReadGuid();

                // Gets the connection string
                var connectionString = s.ReadString();

                // Gets the parameter identifier
                var connection = s.ReadString();

                // Gets the sample meta data to be returned
                var channelIds = s.ReadUInt32List();

                // Gets the maximum number of samples
                var maximumNumberOfSamples = s.ReadInt32();

                // Gets the direction
                var stepDirection = (StepDirection)(byte)s.ReadByte();

                // Gets the starting timestamp micro secs
                var startTime = s.ReadInt64();

                // Gets the end timestamp micro secs
                long? endTime = s.ReadBoolean() ? s.ReadInt64() : null;

                // The direction is read seventh but passed last, so the constructor's argument
                // order differs from the byte order.
                return new PdaSampleRequestMessage(sessionKey, connectionString, connection, channelIds, maximumNumberOfSamples, startTime, endTime, stepDirection);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            // Throws if given any message other than a sample request, because the cast is
            // unchecked.
            var PdaSampleRequestMessage = (PdaSampleRequestMessage)message;
            using (var s = new MemoryStream())
            {
                // The message key goes first because Deserialize reads the first Guid back as the
                // session key.
                s.WriteGuid(PdaSampleRequestMessage.MessageKey);
                s.WriteString(PdaSampleRequestMessage.ConnectionString);
                s.WriteString(PdaSampleRequestMessage.ParameterIdentifier);
                s.WriteUInt32List(PdaSampleRequestMessage.ChannelIds);
                s.WriteInt32(PdaSampleRequestMessage.MaximumNumberOfSamples);
                // The direction is written as a single byte, so it only round-trips if its
                // underlying value fits in a byte.
                s.WriteByte((byte)PdaSampleRequestMessage.StepDirection);
                s.WriteInt64(PdaSampleRequestMessage.StartTimestamp);

                // A missing end time is written as a false flag followed by nothing; a present one
                // is written as true plus eight bytes, so the message is 1 or 9 bytes long at this
                // point.
                var hasEndTime = PdaSampleRequestMessage.EndTimestamp != null;
                s.WriteBoolean(hasEndTime);

                if (hasEndTime) s.WriteInt64(PdaSampleRequestMessage.EndTimestamp.Value);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, s.ToArray());
            }
        }
    }
}
