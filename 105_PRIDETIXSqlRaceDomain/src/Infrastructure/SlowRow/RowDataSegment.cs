/*
 * Holds one channel's raw samples as timestamp/byte-array pairs for a start-to-end time range, and
 * turns them either into decoded parameter samples or into one serialized block. AddSamples and
 * AddSamplesAfter both go through AddSamplesInternal, which walks the list in the requested
 * direction and stops as soon as the parameter's sample request is satisfied. AddSamplesAfter also
 * skips entries already merged. CreateChannelDataBlock packs every entry into one byte buffer.
 * Missing-sample requests add nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow
{
    internal sealed class RowDataSegment : DataSegmentBase
    {
        private readonly ICacheChannel channel;
        /// <summary>
        /// Stored as given rather than copied, so later changes the caller makes to the list show
        /// up here.
        /// </summary>
        private readonly IList<KeyValuePair<long, byte[]>> data;

        public RowDataSegment(ICacheChannel channel, long startTimeStamp, long endTimeStamp)
            : this(channel, startTimeStamp, endTimeStamp, new List<KeyValuePair<long, byte[]>>())
        {
        }

        public RowDataSegment(ICacheChannel channel, long startTimeStamp, long endTimeStamp, IList<KeyValuePair<long, byte[]>> data)
        {
            this.channel = channel;
            this.data = data;
            this.StartTimeStamp = startTimeStamp;
            this.EndTimeStamp = endTimeStamp;
        }

        public override bool ContainsData => data.Count > 0;

        public override void AddMissingSample(IParameterData parameterData)
        {
            return;
        }

        public override void AddSamples(IParameterData parameterData, StepDirection stepDirection)
        {
            AddSamplesInternal(parameterData, stepDirection, null);
        }

        public override void AddSamplesAfter(IParameterData parameterData, StepDirection stepDirection, long lastMergedTimestamp)
        {
            AddSamplesInternal(parameterData, stepDirection, lastMergedTimestamp); 
        }

        private void AddSamplesInternal(IParameterData parameterData, StepDirection stepDirection, long? lastMergedTimestamp)
        {
            // The bounds are the first and last index of the data list, and the direction decides
            // which end the walk starts from.
            var iterationStrategy = new IterationStrategy(stepDirection, 0, data.Count - 1);
            var step = iterationStrategy.StepValue;
            var conversionFunction = parameterData.ConversionFunction;
            var parameterOffset = parameterData.ParameterOffset;
            BitMasker bitMasker = parameterData.BitMasker;
            DataType dataType = channel.DataType;
            var errorMask = parameterData.ErrorMask;

            for (int index = iterationStrategy.Start; iterationStrategy.IsInBounds(index); index += step)
            {
                if (parameterData.SampleRequestSatisfied())
                {
                    return;
                }

                KeyValuePair<long, byte[]> rowData = data[index];
                // Forward skips keys at or before the last merged timestamp, and backward skips
                // keys at or after it. For example, going forward with last merged 100 and keys
                // 90, 100 and 110, only 110 is added.
                if (lastMergedTimestamp != null && 
                    ((stepDirection == StepDirection.Forward && rowData.Key <= lastMergedTimestamp.Value) || 
                    (stepDirection == StepDirection.Backward && rowData.Key >= lastMergedTimestamp.Value)))
                {
                    //we have reached the point just before the last item that was merged
                    continue;
                } 

                // Each entry's bytes are decoded from offset 0 using the channel's data type, and
                // the error mask decides the error flag.
                var (actualValue, isValueInError) = bitMasker.DecodeSample(dataType, rowData.Value, 0, errorMask);

                DataStatusType dataStatusType = DataStatusType.Sample;
                if (isValueInError)
                {
                    parameterData.IsInError = true;
                    // Once any sample is in error, the whole parameter data is marked in error,
                    // and this loop never clears that flag.
                    dataStatusType |= DataStatusType.Incomplete;
                }
                var value = CalculateValue(actualValue, conversionFunction, parameterOffset);
                parameterData.AddSample(value, rowData.Key, dataStatusType);
            }
        }

        public override ChannelDataBlock CreateChannelDataBlock()
        {
            ChannelDataBlock result;

            using (MemoryStream ms = new MemoryStream())
            {
                var sizeOfSampleData = 0;
                foreach (var kvp in data)
                {
                    // Each entry is written as an 8-byte timestamp followed by its value bytes.
                    // For example, two entries with 4-byte values give 24 bytes, and
                    // SizeOfSampleData is 24.
                    ms.Write(BitConverter.GetBytes(kvp.Key), 0, sizeof(long));
                    sizeOfSampleData += sizeof(long);
                    ms.Write(kvp.Value, 0, kvp.Value.Length);
                    sizeOfSampleData += kvp.Value.Length;
                }

                // data[0] needs at least one entry, so check ContainsData before building a block
                // from an empty segment.
                result =
                    new ChannelDataBlock
                    {
                        TimeStamp = data[0].Key,
                        Data = ms.ToArray(), 
                        SizeOfSampleData = sizeOfSampleData };
            }

            return result;
        }

        public override string ToString()
        {
            return $"StartTimeStamp {StartTimeStamp}, EndTimeStamp {EndTimeStamp}, Count {data.Count}, ContainsData: {ContainsData}";
        }
    }
}
