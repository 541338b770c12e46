/*
 * Converts a PDA statistics response to and from a flat binary payload for message version 4,
 * registered through selector under the PdaStatisticsMessageResponse entity type. Serialize writes
 * the statistics fields one after another with no field tags, and Deserialize reads them back in
 * the same order. The two sequences must stay in step, because inserting, removing or reordering a
 * field on one side only shifts every later read. The session key is not in the payload; it
 * travels as the envelope's MessageKey and is cast back on read. WeightedCount is the only
 * optional field and comes last, behind a presence flag.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class PdaStatisticsRequestResponseSerializerV4 : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            // The cast throws InvalidCastException if any other message type arrives here, so the
            // selector registration has to match this message type.
            var typedMessage = (PdaStatisticsMessageResponse)message;
            using (var stream = new MemoryStream())
            {
                stream.WriteDouble(typedMessage.DeltaValue);
                stream.WriteDouble(typedMessage.MaximumValue);
                stream.WriteInt64(typedMessage.MaximumTime);
                stream.WriteStatus(typedMessage.MaximumStatus);
                stream.WriteDouble(typedMessage.MinimumValue);
                stream.WriteInt64(typedMessage.MinimumTime);
                stream.WriteStatus(typedMessage.MinimumStatus);
                stream.WriteDouble(typedMessage.MeanValue);
                stream.WriteDouble(typedMessage.StandardDeviation);
                stream.WriteDouble(typedMessage.SumOfSampleValues);
                stream.WriteDouble(typedMessage.SumOfSquaredSampleValues);
                stream.WriteInt32(typedMessage.NumberOfSamples);
                stream.WriteDouble(typedMessage.AbsoluteMeanValue);
                stream.WriteDouble(typedMessage.SumOfAbsoluteSampleValues);
                stream.WriteDouble(typedMessage.StartValue);
                stream.WriteDouble(typedMessage.EndValue);
                stream.WriteDouble(typedMessage.GeometricMeanValue);
                stream.WriteDouble(typedMessage.RegressionInterceptValue);
                stream.WriteDouble(typedMessage.RegressionSlopeValue);
                stream.WriteDouble(typedMessage.RegressionRSquaredValue);
                stream.WriteInt32(typedMessage.NumberOfNansSkipped);
                // WeightedCount is nullable. A boolean flag is written first and the 64-bit count
                // only when it has a value, so a null count costs just the flag.
                if(typedMessage.WeightedCount != null)
                {
	                stream.WriteBoolean(true);
	                stream.WriteInt64(typedMessage.WeightedCount.Value);
                }
                else
                {
	                stream.WriteBoolean(false);
                }
                // The envelope keeps the caller's message key and type. The payload carries only
                // the statistics and is tagged with Version4.
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            // The payload holds no key, so the session key is recovered by casting the envelope
            // key, which must therefore be a SessionKey.
            var sessionKey = (SessionKey)data.MessageKey;
            using (var stream = new MemoryStream(data.Message))
            {
                var deltaValue = stream.ReadDouble();
                var maximumValue = stream.ReadDouble();
                var maximumTime = stream.ReadInt64();
                var maximumStatus = stream.ReadStatus();
                var minimumValue = stream.ReadDouble();
                var minimumTime = stream.ReadInt64();
                var minimumStatus = stream.ReadStatus();
                var meanValue = stream.ReadDouble();
                var standardDeviation = stream.ReadDouble();
                var sumOfSampleValues = stream.ReadDouble();
                var sumOfSquaredSampleValues = stream.ReadDouble();
                var numberOfSamples = stream.ReadInt32();
                var absoluteMeanValue = stream.ReadDouble();
                var sumOfAbsoluteSampleValues = stream.ReadDouble();
                var startValue = stream.ReadDouble();
                var endValue = stream.ReadDouble();
                var geometricMean = stream.ReadDouble();
                var regressionInterceptValue = stream.ReadDouble();
                var regressionSlopeValue = stream.ReadDouble();
                var regressionRSquared = stream.ReadDouble();
                var numberOfNansSkipped = stream.ReadInt32();
                // Stays null unless the flag read next is true, mirroring the branch in Serialize.
                // A false flag means no count bytes follow.
                long? weightedCount = null;
                var isWeightedCountPresent = stream.ReadBoolean();
                if (isWeightedCountPresent)
                {
	                weightedCount = stream.ReadInt64();
                }

				return new PdaStatisticsMessageResponse
					(
					sessionKey,
					deltaValue,                                            
					maximumValue,
					maximumTime,
					maximumStatus,
					minimumValue,
					minimumTime,
					minimumStatus,
					meanValue,
					standardDeviation,
					sumOfSampleValues,
					sumOfSquaredSampleValues,
					numberOfSamples,
					absoluteMeanValue,
					sumOfAbsoluteSampleValues,
					startValue,
					endValue,
					geometricMean,
					regressionInterceptValue,
					regressionSlopeValue,
					regressionRSquared,
					numberOfNansSkipped,
					weightedCount
					);
			}
        }

        /// <summary>
        /// Pairs the entity type with MessageVersion so that lookup picks this serializer for
        /// version 4 payloads of this message.
        /// </summary>
        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.PdaStatisticsMessageResponse, MessageVersion); }
        }


        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version4; }
        }
    }
}
