using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Serializer for the sample response at version 0; unlike the request serializers, the session
    /// key is carried by the envelope and not in the body.
    /// </summary>
    internal class PdaSampleRequestResponseSerializer : IMessageSerializer, ISelectableSerializer
    {
        // Select proper message version

        public MessageVersion MessageVersion { get { return MessageVersion.Version0; } }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.PdaSampleRequestMessageResponse, MessageVersion); }
        }

        // Takes the bytes and converts them to an object we can use
        public MessageBase Deserialize(DataMessage data)
        {
            // The session key comes from the envelope key rather than from the stream, which
            // begins directly with the count.
            var sessionKey = (SessionKey)data.MessageKey;
            using (var s = new MemoryStream(data.Message))
            {
                // Gets the number of data samples in response
                int numberOfSamples = s.ReadInt32();

                // Gets the data sample
                double[] sampleData = s.ReadDoubleArray();

                // Gets the status of sample
                DataStatusType[] sampleStatus = s.ReadStatusArray();

                // Gets the time of sample
                long[] sampleTime = s.ReadLongArray();

                // The count is read separately from the arrays, so the constructor receives both
                // the count and the array lengths.
                return new PdaSampleRequestMessageResponse(sessionKey, numberOfSamples, sampleData, sampleStatus, sampleTime);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            var PdaSampleRequestMessageResponse = (PdaSampleRequestMessageResponse)message;
            using (var s = new MemoryStream())
            {
                // The count is written once up front and also limits how many items of each array
                // are written, so all three arrays must hold at least this many entries.
                int numberOfSamples = PdaSampleRequestMessageResponse.SampleCount;
                // Write the number of samples
                s.WriteInt32(numberOfSamples);
                // Write the actual sample data
                s.WriteDoubleArray(PdaSampleRequestMessageResponse.SampleData, numberOfSamples);
                // Write the status of the sample data
                s.WriteStatusArray(PdaSampleRequestMessageResponse.SampleStatus, numberOfSamples);
                // Write the time of the sample data
                s.WriteLongArray(PdaSampleRequestMessageResponse.SampleTime, numberOfSamples);

                return new DataMessage(
                    PdaSampleRequestMessageResponse.MessageKey,
                    PdaSampleRequestMessageResponse.MessageType,
                    MessageVersion,
                    s.ToArray());
            }
        }
    }
}
