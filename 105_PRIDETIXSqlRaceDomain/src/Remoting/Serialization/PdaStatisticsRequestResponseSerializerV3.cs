/*
 * Converts a PDA statistics response to and from the layout tagged Version19: the delta-first body
 * of the Version14 layout with a count of skipped NaN samples appended as a 32-bit integer at the
 * very end. Serialize and Deserialize walk the same fixed order: delta, maximum triple, minimum
 * triple, mean and deviation, sums, sample count, absolute figures, start and end values,
 * geometric mean, regression values and the NaN count. The session key is carried by the
 * DataMessage header rather than the body, and the selector and header share the version from
 * MessageVersion.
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
    internal class PdaStatisticsRequestResponseSerializerV3 : IMessageSerializer, ISelectableSerializer
    {
        public Messaging.Interface.DataMessage Serialize(Messaging.Interface.MessageBase message)
        {
            // Throws InvalidCastException when given any other message type.
            PdaStatisticsMessageResponse messageToSerialize = (PdaStatisticsMessageResponse)message;

            using (MemoryStream memory = new MemoryStream())
            {
                memory.WriteDouble(messageToSerialize.DeltaValue);
                memory.WriteDouble(messageToSerialize.MaximumValue);
                memory.WriteInt64(messageToSerialize.MaximumTime);
                memory.WriteStatus(messageToSerialize.MaximumStatus);

                memory.WriteDouble(messageToSerialize.MinimumValue);
                memory.WriteInt64(messageToSerialize.MinimumTime);
                memory.WriteStatus(messageToSerialize.MinimumStatus);

                memory.WriteDouble(messageToSerialize.MeanValue);
                memory.WriteDouble(messageToSerialize.StandardDeviation);

                memory.WriteDouble(messageToSerialize.SumOfSampleValues);
                memory.WriteDouble(messageToSerialize.SumOfSquaredSampleValues);

                // The body holds two Int32 fields, this sample count and the NaN count at the end;
                // apart from the two status values, every other number is an Int64 time or a
                // double.
                memory.WriteInt32(messageToSerialize.NumberOfSamples);

                memory.WriteDouble(messageToSerialize.AbsoluteMeanValue);
                memory.WriteDouble(messageToSerialize.SumOfAbsoluteSampleValues);

                memory.WriteDouble(messageToSerialize.StartValue);
                memory.WriteDouble(messageToSerialize.EndValue);

                memory.WriteDouble(messageToSerialize.GeometricMeanValue);

                memory.WriteDouble(messageToSerialize.RegressionInterceptValue);
                memory.WriteDouble(messageToSerialize.RegressionSlopeValue);
                memory.WriteDouble(messageToSerialize.RegressionRSquaredValue);
                // Appended last so the rest of the body keeps the Version14 order; the reader must
                // take it after the R-squared value.
                memory.WriteInt32(messageToSerialize.NumberOfNansSkipped);
                return new Messaging.Interface.DataMessage(messageToSerialize.MessageKey, messageToSerialize.MessageType, this.MessageVersion, memory.ToArray());
            }
        }

        public Messaging.Interface.MessageBase Deserialize(Messaging.Interface.DataMessage data)
        {
            // No key is read from the stream; the header supplies it.
            SessionKey sessionKey = (SessionKey)data.MessageKey;

            using (MemoryStream memory = new MemoryStream(data.Message))
            {
                double deltaValue = memory.ReadDouble();
                double maximumValue = memory.ReadDouble();
                long maximumTime = memory.ReadInt64();
                // ReadStatus must mirror WriteStatus so that the minimum value that follows starts
                // at the right position.
                DataStatusType maximumStatus = memory.ReadStatus();

                double mimumValue = memory.ReadDouble();
                long mimumTime = memory.ReadInt64();
                DataStatusType mimumStatus = memory.ReadStatus();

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
                // Read last, where Serialize put it; a Version14 body ends before this field.
                int numberOfNansSkipped = memory.ReadInt32();
                // The NaN count is the one extra argument compared with the Version14 reader.
                return new PdaStatisticsMessageResponse(sessionKey, deltaValue, maximumValue, maximumTime, maximumStatus, mimumValue, mimumTime,
                    mimumStatus, meanValue, standardDeviation, sumOfSampleValues, sumOfSquaredSampleValues, numOfSamples, absoluteMeanValue,
                    sumOfAbsoluteSampleValues, startValue, endValue, geometricMeanValue, regressionInterceptValue, regressionSlopeValue,
                    regressionRSquaredValue, numberOfNansSkipped);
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
                // Version19 tags this layout in the selector and the header; the V2 request
                // serializer uses the same tag number, but its selector pairs it with the request
                // entity type instead of the response type.
                return MessageVersion.Version19;
            }
        }
    }
}
