/*
 * Converts a PDA statistics response to and from the layout tagged Version14, which puts a delta
 * value in front of the version 1 body and keeps every other field and its order. Because the
 * delta comes first, every later value sits one double further along than in the version 1 body,
 * so a version 1 body read by this Deserialize would be misread from the first field. The session
 * key travels in the DataMessage header, not in the body, and the selector advertises the same
 * version that Serialize stamps on the header.
 */
using System.Data.SqlTypes;
using System.IO;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Message Serializer for <see cref="PdaStatisticsMessageResponse"/>
    /// </summary>
    /// <remarks>
    /// This serializer / deserializer does not include the 'ParameterIdentifier' property - this should be added when sending the response back on the channel set in MessageResponseQueueName of the message
    /// </remarks>
    internal class PdaStatisticsRequestResponseSerializerV2 : IMessageSerializer, ISelectableSerializer
    {
        public Messaging.Interface.DataMessage Serialize(Messaging.Interface.MessageBase message)
        {
            PdaStatisticsMessageResponse messageToSerialize = (PdaStatisticsMessageResponse)message;

            using (MemoryStream memory = new MemoryStream())
            {
                // Written first, ahead of the maximum, so Deserialize must read it first too.
                memory.WriteDouble(messageToSerialize.DeltaValue);
                memory.WriteDouble(messageToSerialize.MaximumValue);
                memory.WriteInt64(messageToSerialize.MaximumTime);
                // The value, time and status of the maximum stay together as a triple, mirrored by
                // the minimum triple below.
                memory.WriteStatus(messageToSerialize.MaximumStatus);

                memory.WriteDouble(messageToSerialize.MinimumValue);
                memory.WriteInt64(messageToSerialize.MinimumTime);
                memory.WriteStatus(messageToSerialize.MinimumStatus);

                memory.WriteDouble(messageToSerialize.MeanValue);
                memory.WriteDouble(messageToSerialize.StandardDeviation);

                memory.WriteDouble(messageToSerialize.SumOfSampleValues);
                memory.WriteDouble(messageToSerialize.SumOfSquaredSampleValues);

                // This is an Int32 between the doubles; changing its width on one side only would
                // misalign every field after it.
                memory.WriteInt32(messageToSerialize.NumberOfSamples);

                memory.WriteDouble(messageToSerialize.AbsoluteMeanValue);
                memory.WriteDouble(messageToSerialize.SumOfAbsoluteSampleValues);

                memory.WriteDouble(messageToSerialize.StartValue);
                memory.WriteDouble(messageToSerialize.EndValue);

                memory.WriteDouble(messageToSerialize.GeometricMeanValue);

                memory.WriteDouble(messageToSerialize.RegressionInterceptValue);
                memory.WriteDouble(messageToSerialize.RegressionSlopeValue);
                memory.WriteDouble(messageToSerialize.RegressionRSquaredValue);

                return new Messaging.Interface.DataMessage(messageToSerialize.MessageKey, messageToSerialize.MessageType, this.MessageVersion, memory.ToArray());
            }
        }

        public Messaging.Interface.MessageBase Deserialize(Messaging.Interface.DataMessage data)
        {
            // The session key is taken from the message header, so the body is read from its first
            // byte as the delta value.
            SessionKey sessionKey = (SessionKey)data.MessageKey;

            using (MemoryStream memory = new MemoryStream(data.Message))
            {
                double deltaValue = memory.ReadDouble();
                double maximumValue = memory.ReadDouble();
                long maximumTime = memory.ReadInt64();
                var maximumStatus = memory.ReadStatus();

                double mimumValue = memory.ReadDouble();
                long mimumTime = memory.ReadInt64();
                var mimumStatus = memory.ReadStatus();

                double meanValue = memory.ReadDouble();
                double standardDeviation = memory.ReadDouble();

                double sumOfSampleValues = memory.ReadDouble();
                double sumOfSquaredSampleValues = memory.ReadDouble();

                // Must be read with ReadInt32 at this point to stay aligned with the WriteInt32 in
                // Serialize.
                int numOfSamples = memory.ReadInt32();

                double absoluteMeanValue = memory.ReadDouble();
                double sumOfAbsoluteSampleValues = memory.ReadDouble();

                double startValue = memory.ReadDouble();
                double endValue = memory.ReadDouble();

                double geometricMeanValue = memory.ReadDouble();

                double regressionInterceptValue = memory.ReadDouble();
                double regressionSlopeValue = memory.ReadDouble();
                double regressionRSquaredValue = memory.ReadDouble();

                // Unlike in the version 1 reader, the delta is passed right after the session key,
                // matching where it was read.
                return new PdaStatisticsMessageResponse(sessionKey, deltaValue, maximumValue, maximumTime, maximumStatus, mimumValue, mimumTime,
                    mimumStatus, meanValue, standardDeviation, sumOfSampleValues, sumOfSquaredSampleValues, numOfSamples, absoluteMeanValue,
                    sumOfAbsoluteSampleValues, startValue, endValue, geometricMeanValue, regressionInterceptValue, regressionSlopeValue,
                    regressionRSquaredValue);
            }
        }

        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(MessageEntityType.PdaStatisticsMessageResponse, this.MessageVersion);
            }
        }

        public MessageVersion MessageVersion
        {
            get
            {
                // Version14 marks this delta-first layout; the V3 response serializer reuses the
                // same body with one trailing field under Version19.
                return MessageVersion.Version14;
            }
        }
    }
}
