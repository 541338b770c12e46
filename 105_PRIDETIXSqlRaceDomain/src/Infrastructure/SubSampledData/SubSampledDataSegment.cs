using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData
{
    /// <summary>
    /// A run of sub-sampled values of one channel, one interval apart from StartTimeStamp to
    /// EndTimeStamp. Each value is a minimum, maximum and mean; the mean is the sample's value. An
    /// empty segment stands for a span that holds no values.
    /// </summary>
    internal class SubSampledDataSegment : DataSegmentBase
    {
        private readonly long interval;
        private readonly DataRef data;
        private readonly int sampleCount;

        public SubSampledDataSegment(long interval, long startTimeStamp, long endTimeStamp, DataRef data)
        {
            this.interval = interval;
            this.data = data;
            StartTimeStamp = startTimeStamp;
            EndTimeStamp = endTimeStamp;
            // Whole samples only: bytes past the last full MinimumMaximumMeanFloat are not
            // counted. A DataRef with no data gives 0, which makes ContainsData false.
            sampleCount = data.ContainsData ? data.Length / MinimumMaximumMeanFloat.SampleSize : 0;
        }

        public override bool ContainsData => sampleCount > 0;

        public static SubSampledDataSegment ConstructEmptyDataSegment(long interval, long startTimeStamp, long endTimeStamp)
        {
            // No buffer: the segment marks a span with no values.
            return new SubSampledDataSegment(interval, startTimeStamp, endTimeStamp, new DataRef(null, 0, 0));
        }

        public override void AddSamples(IParameterData parameterData, StepDirection stepDirection)
        {
            AddSamplesInternal(parameterData, stepDirection, null);
        }

        public override void AddSamplesAfter(IParameterData parameterData, StepDirection stepDirection, long lastMergedTimestamp)
        {
            AddSamplesInternal(parameterData, stepDirection, lastMergedTimestamp);
        }

        public override void AddMissingSample(IParameterData parameterData)
        {
            // Both ends are marked as missing NaN samples so the whole span reads as a gap.
            parameterData.AddSample(new Sample(StartTimeStamp, double.NaN, DataStatusType.Missing));
            parameterData.AddSample(new Sample(EndTimeStamp, double.NaN, DataStatusType.Missing));
        }

        public override ChannelDataBlock CreateChannelDataBlock()
        {
            var sizeOfSampleData = sampleCount * MinimumMaximumMeanFloat.SampleSize;
            var bytes = new byte[sizeOfSampleData];
            // An empty segment yields a zero-length block and never touches its null buffer.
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

        private void AddSamplesInternal(IParameterData parameterData, StepDirection stepDirection, long? lastMergedTimestamp)
        {
            if (!ContainsData)
            {
                return;
            }

            // A reverse request may carry its start after its end, so the bounds are put in order
            // before filtering.
            var requestStart = Math.Min(parameterData.StartTimestamp, parameterData.EndTimestamp);
            var requestEnd = Math.Max(parameterData.StartTimestamp, parameterData.EndTimestamp);
            // Walks indices 0 to sampleCount − 1, backwards for a reverse step.
            var iterationStrategy = new IterationStrategy(stepDirection, 0, sampleCount - 1);
            for (var index = iterationStrategy.Start; iterationStrategy.IsInBounds(index); index += iterationStrategy.StepValue)
            {
                if (parameterData.SampleRequestSatisfied())
                {
                    return;
                }

                // Example: a start of 1000, interval 50 and index 3 give 1150.
                var timestamp = StartTimeStamp + index * interval;
                if (timestamp < requestStart || timestamp > requestEnd)
                {
                    continue;
                }

                // Samples already merged are skipped. Forward reads take only those after
                // lastMergedTimestamp, and reverse reads only those before it.
                if (lastMergedTimestamp.HasValue &&
                    ((stepDirection == StepDirection.Forward && timestamp <= lastMergedTimestamp.Value) ||
                     (stepDirection == StepDirection.Reverse && timestamp >= lastMergedTimestamp.Value)))
                {
                    continue;
                }

                // The mean is the third float of the sample, after the 4-byte minimum and maximum,
                // which gives the 8-byte offset.
                var mean = BitConverter.ToSingle(data.Data, data.OffsetIntoData + index * MinimumMaximumMeanFloat.SampleSize + 8);
                parameterData.AddSample(CalculateValue(mean, parameterData.ConversionFunction, parameterData.ParameterOffset), timestamp, DataStatusType.Sample);
            }
        }
    }
}
