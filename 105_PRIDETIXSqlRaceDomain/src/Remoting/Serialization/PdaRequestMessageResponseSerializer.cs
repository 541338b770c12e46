using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Layout: the session key, the sample count, then the values, statuses and times, each array
    /// cut to the count.
    /// </summary>
    internal class PdaRequestMessageResponseSerializer : IMessageSerializer, ISelectableSerializer
    {
        /// <summary>
        /// This property is virtual so a subclass can carry the same layout under another version.
        /// </summary>
        public virtual MessageVersion MessageVersion => MessageVersion.Version0;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.PdaRequestMessageResponse, MessageVersion);

        public DataMessage Serialize(MessageBase message)
        {
            var response = (PdaRequestMessageResponse)message;
            using (var s = new MemoryStream())
            {
                s.WriteGuid(response.MessageKey);
                s.WriteInt32(response.SampleCount);
                // Each array is written cut to the sample count. For example, 100 values with a
                // count of 40 write 40.
                s.WriteDoubleArray(response.SampleData, response.SampleCount);
                s.WriteStatusArray(response.SampleStatus, response.SampleCount);
                s.WriteLongArray(response.SampleTime, response.SampleCount);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, s.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var s = new MemoryStream(data.Message))
            {
                var sessionKey = (SessionKey)s.ReadGuid();
                // The count is read back as its own field, alongside the three arrays.
                var sampleCount = s.ReadInt32();
                var sampleData = s.ReadDoubleArray();
                var sampleStatus = s.ReadStatusArray();
                var sampleTime = s.ReadLongArray();

                return new PdaRequestMessageResponse(sessionKey, sampleCount, sampleData, sampleStatus, sampleTime);
            }
        }
    }
}
