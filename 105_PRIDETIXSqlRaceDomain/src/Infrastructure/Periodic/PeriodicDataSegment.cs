using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Periodic
{
    /// <summary>
    /// A run of periodic samples of one channel: the first sample is at StartTimeStamp, each next
    /// one an interval later up to EndTimeStamp, and their raw bytes lie back to back in the slot.
    /// An empty segment stands for a span of the request that holds no samples.
    /// </summary>
    internal class PeriodicDataSegment : DataSegmentBase
    {
        private readonly IPeriodicChannel channel;
        private readonly DataRef data;
        private readonly int sampleCount;

        public PeriodicDataSegment(IPeriodicChannel channel, long startTimeStamp, long endTimeStamp, DataRef data)
        {
            this.channel = channel;
            this.data = data;
            StartTimeStamp = startTimeStamp;
            EndTimeStamp = endTimeStamp;
            sampleCount = data.ContainsData ? data.Length / channel.SampleSizeInBytes : 0;
        }

        public override bool ContainsData => sampleCount > 0;

        public static PeriodicDataSegment ConstructEmptyDataSegment(IPeriodicChannel channel, long startTimeStamp, long endTimeStamp)
        {
            return new PeriodicDataSegment(channel, startTimeStamp, endTimeStamp, new DataRef(null, 0, 0));
        }

        public override void AddSamples(IParameterData parameterData, StepDirection stepDirection)
        {
            AddSamplesInternal(parameterData, stepDirection, null);
        }

        public override void AddSamplesAfter(IParameterData parameterData, StepDirection stepDirection, long lastMergedTimestamp)
        {
            AddSamplesInternal(parameterData, stepDirection, lastMergedTimestamp);
        }

        /// <summary>
        /// A gap is marked by two NaN samples with no status, one at each edge of the segment.
        /// </summary>
        public override void AddMissingSample(IParameterData parameterData)
        {
            parameterData.AddSample(new Sample(StartTimeStamp, double.NaN, DataStatusType.Missing));
            parameterData.AddSample(new Sample(EndTimeStamp, double.NaN, DataStatusType.Missing));
        }

        /// <summary>
        /// The block holds the samples' raw bytes; its timestamp is the first sample's.
        /// </summary>
        public override ChannelDataBlock CreateChannelDataBlock()
        {
            var sizeOfSampleData = sampleCount * channel.SampleSizeInBytes;
            var bytes = new byte[sizeOfSampleData];
            if (sizeOfSampleData > 0)
            {
                Buffer.BlockCopy(data.Data, data.OffsetIntoData, bytes, 0, sizeOfSampleData);
            }

            return new ChannelDataBlock
            {
                TimeStamp = StartTimeStamp,
                Data = bytes,
                SizeOfSampleData = sizeOfSampleData
            };
        }

        public override string ToString()
        {
            return $"StartTimeStamp {StartTimeStamp}, EndTimeStamp {EndTimeStamp}, Count {sampleCount}, ContainsData: {ContainsData}";
        }

        /// <summary>
        /// Adds the samples inside the request's time range, in the step direction, until the request
        /// has enough. Samples at or before (forwards) or at or after (backwards) lastMergedTimestamp
        /// are skipped.
        /// </summary>
        private void AddSamplesInternal(IParameterData parameterData, StepDirection stepDirection, long? lastMergedTimestamp)
        {
            if (!ContainsData)
            {
                return;
            }

            var interval = channel.Interval;
            var sampleSize = channel.SampleSizeInBytes;
            var dataType = channel.DataType;
            var bitMasker = parameterData.BitMasker;
            var conversionFunction = parameterData.ConversionFunction;
            var parameterOffset = parameterData.ParameterOffset;
            var errorMask = parameterData.ErrorMask;
            var requestStart = Math.Min(parameterData.StartTimestamp, parameterData.EndTimestamp);
            var requestEnd = Math.Max(parameterData.StartTimestamp, parameterData.EndTimestamp);

            var iterationStrategy = new IterationStrategy(stepDirection, 0, sampleCount - 1);
            for (var index = iterationStrategy.Start; iterationStrategy.IsInBounds(index); index += iterationStrategy.StepValue)
            {
                if (parameterData.SampleRequestSatisfied())
                {
                    return;
                }

                var timestamp = StartTimeStamp + index * interval;
                if (timestamp < requestStart || timestamp > requestEnd)
                {
                    continue;
                }

                if (lastMergedTimestamp.HasValue &&
                    ((stepDirection == StepDirection.Forward && timestamp <= lastMergedTimestamp.Value) ||
                     (stepDirection == StepDirection.Reverse && timestamp >= lastMergedTimestamp.Value)))
                {
                    continue;
                }

                var (rawValue, inError) = bitMasker.DecodeSample(dataType, data.Data, data.OffsetIntoData + index * sampleSize, errorMask);
                var status = DataStatusType.Sample;
                if (inError)
                {
                    parameterData.IsInError = true;
                }

                parameterData.AddSample(CalculateValue(rawValue, conversionFunction, parameterOffset), timestamp, status);
            }
        }
    }
}
