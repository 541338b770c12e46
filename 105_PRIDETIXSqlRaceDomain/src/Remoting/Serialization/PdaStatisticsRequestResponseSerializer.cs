/*
 * Converts a PDA statistics response to and from its version 1 body, a fixed run of values with no
 * count or tags. The values are: maximum value, time and status; minimum value, time and status;
 * mean and standard deviation; sum and sum of squares; sample count; absolute mean and sum of
 * absolutes; start and end values; geometric mean; and three regression values. The session key is
 * not in the body, because Serialize puts the message key into the DataMessage header and
 * Deserialize casts it back from there. Both methods must keep the same order, since each value's
 * position depends on all the values before it.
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
    internal class PdaStatisticsRequestResponseSerializer : IMessageSerializer, ISelectableSerializer
    {
        public Messaging.Interface.DataMessage Serialize(Messaging.Interface.MessageBase message)
        {
            // The cast throws if the message is not a PdaStatisticsMessageResponse.
            PdaStatisticsMessageResponse messageToSerialize = (PdaStatisticsMessageResponse)message;

            using (MemoryStream memory = new MemoryStream())
            {
                memory.WriteDouble(messageToSerialize.MaximumValue);
                memory.WriteInt64(messageToSerialize.MaximumTime);
                // Each extreme is written as a value, its timestamp and its status together, so
                // the reader takes them back as one triple.
                memory.WriteStatus(messageToSerialize.MaximumStatus);

                memory.WriteDouble(messageToSerialize.MinimumValue);
                memory.WriteInt64(messageToSerialize.MinimumTime);
                memory.WriteStatus(messageToSerialize.MinimumStatus);

                memory.WriteDouble(messageToSerialize.MeanValue);
                memory.WriteDouble(messageToSerialize.StandardDeviation);

                memory.WriteDouble(messageToSerialize.SumOfSampleValues);
                memory.WriteDouble(messageToSerialize.SumOfSquaredSampleValues);

                // The sample count is written as a 32-bit integer between the doubles, so the
                // reader must use ReadInt32 at the same point or every later value is misaligned.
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
            // The key comes from the header rather than the stream, so the stream starts straight
            // at the maximum value.
            SessionKey sessionKey = (SessionKey)data.MessageKey;

            using (MemoryStream memory = new MemoryStream(data.Message))
            {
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

                int numOfSamples = memory.ReadInt32();

                double absoluteMeanValue = memory.ReadDouble();
                double sumOfAbsoluteSampleValues = memory.ReadDouble();

                double startValue = memory.ReadDouble();
                double endValue = memory.ReadDouble();

                double geometricMeanValue = memory.ReadDouble();

                double regressionInterceptValue = memory.ReadDouble();
                double regressionSlopeValue = memory.ReadDouble();
                double regressionRSquaredValue = memory.ReadDouble();

                // Arguments are passed in the same order in which the fields were read.
                return new PdaStatisticsMessageResponse(sessionKey, maximumValue, maximumTime, maximumStatus, mimumValue, mimumTime,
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
                // Version1 identifies this layout both in the selector and in the header that
                // Serialize writes; the V2 and V3 response serializers use later tags for their
                // longer bodies.
                return MessageVersion.Version1;
            }
        }
    }
}
