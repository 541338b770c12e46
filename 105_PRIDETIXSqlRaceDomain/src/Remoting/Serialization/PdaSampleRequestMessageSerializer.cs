using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Version 0 of the sample request: the version 1 layout without the connection string, so
    /// the rebuilt message has none.
    /// </summary>
    internal class PdaSampleRequestMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        /// <summary>
        /// The version 0 sample layout is registered under Version0.
        /// </summary>
        public MessageVersion MessageVersion { get { return MessageVersion.Version0; } }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.PdaSampleRequestMessage, MessageVersion); }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var s = new MemoryStream(data.Message))
            {
                var sessionKey = (SessionKey)s.ReadGuid();
                var parameterIdentifier = s.ReadString();
                var channelIds = s.ReadUInt32List();
                var maximumNumberOfSamples = s.ReadInt32();
                // The direction is one byte on the wire. It sits before the start time, while the
                // constructor takes it last.
                var stepDirection = (StepDirection)(byte)s.ReadByte();
                var startTime = s.ReadInt64();
                // The end time is optional. The flag tells whether an Int64 follows, and without
                // it the end time comes back null.
                long? endTime = s.ReadBoolean() ? s.ReadInt64() : null;

                // This layout has no connection string, so the message is rebuilt with null.
                return new PdaSampleRequestMessage(sessionKey, null, parameterIdentifier, channelIds, maximumNumberOfSamples, startTime, endTime, stepDirection);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (PdaSampleRequestMessage)message;
            using (var s = new MemoryStream())
            {
                s.WriteGuid(typedMessage.MessageKey);
                s.WriteString(typedMessage.ParameterIdentifier);
                s.WriteUInt32List(typedMessage.ChannelIds);
                s.WriteInt32(typedMessage.MaximumNumberOfSamples);
                s.WriteByte((byte)typedMessage.StepDirection);
                s.WriteInt64(typedMessage.StartTimestamp);

                // A null end timestamp is written as a false flag with no value, which the reader
                // turns back into null.
                var hasEndTime = typedMessage.EndTimestamp != null;
                s.WriteBoolean(hasEndTime);
                if (hasEndTime)
                {
                    s.WriteInt64(typedMessage.EndTimestamp.Value);
                }

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, s.ToArray());
            }
        }
    }
}
