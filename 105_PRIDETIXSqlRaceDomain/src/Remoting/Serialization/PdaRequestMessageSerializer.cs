using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Layout: message key, connection string, parameter identifier, channel id list, number of
    /// samples, sample mode as Int32, start time, sample interval, interpolate flag, then a flag
    /// telling whether a timestamp array follows. The later-version serializers carry the same
    /// layout under their own versions.
    /// </summary>
    internal class PdaRequestMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        /// <summary>
        /// This property is virtual so the later-version subclasses reuse this layout and change
        /// only the version.
        /// </summary>
        public virtual MessageVersion MessageVersion => MessageVersion.Version0;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.PdaRequestMessage, MessageVersion);

        public DataMessage Serialize(MessageBase message)
        {
            var request = (PdaRequestMessage)message;
            using (var s = new MemoryStream())
            {
                s.WriteGuid(request.MessageKey);
                s.WriteString(request.ConnectionString);
                s.WriteString(request.ParameterIdentifier);
                s.WriteUInt32List(request.ChannelIds);
                s.WriteInt32(request.NumberOfSamples);
                // The sample mode goes as an Int32. Casting it back to SampleModeType does not
                // check the range, so an unknown value is kept as it is.
                s.WriteInt32((int)request.SampleMode);
                s.WriteInt64(request.StartTime);
                s.WriteInt64(request.SampleInterval);
                s.WriteBoolean(request.Interpolate);
                // The flag keeps a null timestamp array distinct from an empty one.
                s.WriteBoolean(request.SampleTimestamps != null);
                if (request.SampleTimestamps != null)
                {
                    s.WriteLongArray(request.SampleTimestamps);
                }

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, s.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var s = new MemoryStream(data.Message))
            {
                // The message key is written first and comes back as the session key.
                var sessionKey = (SessionKey)s.ReadGuid();
                var connectionString = s.ReadString();
                var parameterIdentifier = s.ReadString();
                var channelIds = s.ReadUInt32List();
                var numberOfSamples = s.ReadInt32();
                var sampleMode = (SampleModeType)s.ReadInt32();
                var startTime = s.ReadInt64();
                var sampleInterval = s.ReadInt64();
                var interpolate = s.ReadBoolean();
                var sampleTimestamps = s.ReadBoolean() ? s.ReadLongArray() : null;

                return new PdaRequestMessage(sessionKey, connectionString, parameterIdentifier, channelIds, numberOfSamples, sampleMode,
                    startTime, sampleInterval, interpolate, sampleTimestamps);
            }
        }
    }
}
