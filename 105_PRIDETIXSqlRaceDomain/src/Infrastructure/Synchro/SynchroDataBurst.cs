/*
 * Decodes one burst of synchro samples and groups bursts into a segment that feeds them to a
 * parameter pipeline. A burst has a 17-byte header (start timestamp, sequence number, scaling
 * factor, total length) followed by a payload that interleaves fixed-size sample values with
 * 16-bit time deltas. The constructor sums the deltas once, so each sample's time is the start
 * plus its cumulative delta times the scaling factor. The segment walks its bursts, and each burst
 * walks its samples, in the requested direction, keeping samples inside a time window. The segment
 * can also concatenate all burst bytes into one channel data block.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Synchro
{
    internal class SynchroDataBurst : IFlushable
    {
        /// <summary>
        /// Every sample after the first is preceded by a two-byte delta, so the payload stride is
        /// the sample size plus this.
        /// </summary>
        private const byte DeltaSizeInBytes = sizeof(short);

        private readonly long startTimestamp;
        private readonly byte[] synchroData;
        private readonly long endTimestamp;
        /// <summary>
        /// Cumulative delta of each sample from the first; index 0 stays 0, and the array is filled
        /// once in the constructor.
        /// </summary>
        private int[] totalDeltas;

        public SynchroDataBurst(long startTimestamp, byte sequenceNumber, uint scalingFactor, DataType dataType, byte[] synchroData)
        {
            SequenceNumber = sequenceNumber;
            ScalingFactor = scalingFactor;
            this.startTimestamp = startTimestamp;
            this.synchroData = synchroData;
            DataType = dataType;

            var sampleSize = Utilities.CalculateSampleSizeInBytesForDataType(dataType);

            // The payload holds n values and n-1 deltas, so adding the one missing delta makes its
            // length divisible by the stride; e.g. 16 bytes of four-byte samples gives (16+2)/6 =
            // 3 samples.
            SampleCount = (synchroData.Length+2) / (sampleSize + DeltaSizeInBytes);

            SplitDeltasAndData();
            // Uses the last sample's cumulative delta, so the payload must hold at least one
            // sample; e.g. deltas 10 and 20 with scaling 1000 and start 5000 give an end of 35000.
            endTimestamp = totalDeltas[SampleCount-1] * ScalingFactor + startTimestamp;

            TimeRange = new TimeRange(startTimestamp, endTimestamp);
        }

        public TimeRange TimeRange { get; private set; }

        internal DataType DataType { get; private set; }
        internal uint ScalingFactor { get; private set; }
        internal byte SequenceNumber { get; private set; }

        public long StartTimestamp
        {
            get { return startTimestamp; }
        }

        public long EndTimestamp
        {
            get { return endTimestamp; }
        }

        public long Timestamp
        {
            get { return startTimestamp; }
        }

        public byte[] Data
        {
            get { return GetDataBytes(); }
        }

        public byte[] SynchroData
        {
            get
            {
                return synchroData;
            }
        }

        public static int MetaDataSizeInBytes
        {
            // Header size: 8 bytes start timestamp, 1 sequence number, 4 scaling factor and 4
            // total length.
            get { return 17; }
        }

        public int SizeInBytes
        {
            get
            {
                // Includes the header, and this total is what GetDataBytes writes into the length
                // field.
                return MetaDataSizeInBytes + synchroData.Length;
            }
        }

        public int SampleCount { get; private set; }

        public void AddSamples(IParameterData parameterData, StepDirection direction, long startTimeStamp, long endTimeStamp, Func<double, ConversionBase, double, double> calculateValue)
        {
            // Indices run from 0 to SampleCount-1 in the requested direction, so descending
            // requests receive the latest samples first.
            var iterationStrategy = new IterationStrategy(direction, 0, SampleCount - 1);
            var stepForNextData = Utilities.CalculateSampleSizeInBytesForDataType(DataType) + DeltaSizeInBytes;
            var conversionFunction = parameterData.ConversionFunction;
            var parameterOffset = parameterData.ParameterOffset;
            var bitMasker = parameterData.BitMasker; 
            for (int i = iterationStrategy.Start; iterationStrategy.IsInBounds(i); i += iterationStrategy.StepValue)
            {
                // Same formula as the end timestamp; deltas are unsigned, so timestamps never
                // decrease along the burst.
                var sampleTimestamp = totalDeltas[i] * ScalingFactor + startTimestamp;
                // Both window bounds are inclusive; samples outside are skipped, but iteration
                // continues over the whole burst.
                if (sampleTimestamp >= startTimeStamp && sampleTimestamp <= endTimeStamp)
                {
                    // Sample i's value starts at i times the stride, since each earlier value is
                    // followed by a delta; with four-byte samples, sample 2 starts at byte 12.
                    var (rawValue, inError) = bitMasker.DecodeSample(DataType, synchroData, i * stepForNextData, parameterData.ErrorMask);

                    var status = DataStatusType.Sample;
                    // An error from the mask marks the whole parameter in error and this sample
                    // incomplete, yet the sample is still added.
                    if (inError)
                    {
                        parameterData.IsInError = true;
                        status |= DataStatusType.Incomplete;
                    }
                    parameterData.AddSample(new DataPipeline.Sample(sampleTimestamp, calculateValue(rawValue, conversionFunction, parameterOffset), status));
                }
            }
        }

        public byte[] GetDataBytes()
        {
            var data = new byte[SizeInBytes];

            // Header layout: start timestamp at 0, sequence number at 8, scaling factor at 9,
            // total length at 13 and payload from 17, matching the offsets CreateSynchroDataBurst
            // reads.
            Buffer.BlockCopy(BitConverter.GetBytes(startTimestamp), 0, data, 0, sizeof(long));
            data[sizeof(long)] = SequenceNumber;
            Buffer.BlockCopy(BitConverter.GetBytes(ScalingFactor), 0, data, sizeof(long) + sizeof(byte), sizeof(uint));
            Buffer.BlockCopy(BitConverter.GetBytes(SizeInBytes), 0, data, 13, sizeof(int));
            Buffer.BlockCopy(synchroData, 0, data, 17, synchroData.Length);
            return data;
        }

        /// <summary>
        /// Reads a burst starting at offsetIntoData within a larger buffer; the header's length
        /// field decides how many payload bytes are copied.
        /// </summary>
        public static SynchroDataBurst CreateSynchroDataBurst(byte[] burstData, int offsetIntoData, DataType dataType)
        {
            var startTimestamp = BitConverter.ToInt64(burstData, offsetIntoData);
            var sequenceNumber = burstData[offsetIntoData + 8];
            var scalingFactor = BitConverter.ToUInt32(burstData, offsetIntoData + 9);
            // The stored length includes the header, so subtracting 17 leaves the payload size;
            // e.g. a length of 33 gives 16 payload bytes.
            var lengthOfData = BitConverter.ToInt32(burstData, offsetIntoData + 13) - MetaDataSizeInBytes;
            var synchroData = new byte[lengthOfData];
            Buffer.BlockCopy(burstData, offsetIntoData + 17, synchroData, 0, lengthOfData);
           
            return new SynchroDataBurst(startTimestamp, sequenceNumber, scalingFactor, dataType, synchroData);
        }

        #region Synchro-specific Private Methods

        private void SplitDeltasAndData()
        {
            var dataSize = Utilities.CalculateSampleSizeInBytesForDataType(DataType);
            totalDeltas = new int[SampleCount];

            var positionInBurst = dataSize + DeltaSizeInBytes;
            var totalDelta = 0;
            int deltaOffset = dataSize;

            // 1. Get the time delta between each sample
            // 2. Add the deltas together for the total time between this sample and the first
            // 3. Increment the deltaOffset by the size of one sample plus the time stamp
            for (var sampleIndex = 1; sampleIndex < SampleCount; sampleIndex++)
            {
                // Each delta is an unsigned 16-bit little-endian value assembled byte by byte, so
                // a step is 0 to 65535 scaling units whatever the machine byte order.
                totalDelta += (synchroData[deltaOffset + 1] << 8) + synchroData[deltaOffset + 0];
                totalDeltas[sampleIndex] = totalDelta;

                // Moves past the next sample value and the delta after it to reach the following
                // delta.
                deltaOffset += positionInBurst;
            }
        }

        public override string ToString()
        {
            var sampleSize = Utilities.CalculateSampleSizeInBytesForDataType(DataType);
            return $"StartTimestamp {startTimestamp}, EndTimestamp {endTimestamp} , SampleCount {SampleCount}, Sample size {sampleSize}, SequenceCount {SequenceNumber}";
        }

        #endregion

        /// <summary>
        /// Appends one data-type byte after the GetDataBytes layout so that FromBytes can rebuild
        /// the burst without knowing the channel's type.
        /// </summary>
        public byte[] GetBytes()
        {
            // Get the data bytes from the object
            var dataBytes = GetDataBytes();

            // Create the output array which is one larger than the existing ones
            var data = new byte[dataBytes.Length + 1];

            // Copy the existing bytes into the new array
            Buffer.BlockCopy(dataBytes, 0, data, 0, dataBytes.Length);

            // Add the data type byte as the last byte
            data[data.Length - 1] = (byte)this.DataType;

            // Return the result
            return data;
        }

        public static SynchroDataBurst FromBytes(byte[] packedData)
        {
            // Copy all but the last byte to a new array so that we can recreate the burst
            var dataBurstBytes = new byte[packedData.Length - 1];
            Buffer.BlockCopy(packedData, 0, dataBurstBytes, 0, dataBurstBytes.Length);

            // Convert the last byte into a DataType
            var dataType = (DataType)packedData[packedData.Length - 1];

            // The header's length field limits the payload copy, so the trailing type byte is not
            // taken as sample data.
            return SynchroDataBurst.CreateSynchroDataBurst(packedData, 0, dataType);
        }
    }

    internal class SynchroDataSegment : Merge.DataSegmentBase
    {
        /// <summary>
        /// Can be null when constructed that way; AddBurst then creates it, and ContainsData treats
        /// null as empty. Bursts keep insertion order.
        /// </summary>
        private List<SynchroDataBurst> synchroDataBursts;

        public SynchroDataSegment(long startTimeStamp, long endTimeStamp, List<SynchroDataBurst> synchroData)
        {
            synchroDataBursts = synchroData;
            StartTimeStamp = startTimeStamp;
            EndTimeStamp = endTimeStamp;
        }

        public override bool ContainsData { get { return synchroDataBursts != null && synchroDataBursts.Count > 0; } }

        public override void AddSamples(IParameterData parameterData, StepDirection stepDirection)
        {
            AddSamplesInternal(parameterData, stepDirection, StartTimeStamp, EndTimeStamp);
        }

        public override void AddSamplesAfter(IParameterData parameterData, StepDirection stepDirection, long lastMergedTimestamp)
        {
            var startTimeStamp = StartTimeStamp;
            var endTimeStamp = EndTimeStamp;
            if(stepDirection == StepDirection.Ascending)
            {
                // Ascending reads resume one tick past the last merged timestamp (e.g. 100 becomes
                // 101), so that sample is not added twice; descending reads stop one tick before
                // it.
                startTimeStamp = lastMergedTimestamp + 1;
            }
            else
            {
                endTimeStamp = lastMergedTimestamp - 1;
            }
            AddSamplesInternal(parameterData, stepDirection, startTimeStamp, endTimeStamp);
        }

        private void AddSamplesInternal(IParameterData parameterData, StepDirection stepDirection, long startTimeStamp, long endTimeStamp)
        {
            // Bursts and the samples inside each follow the same direction, so the combined output
            // is ordered as long as the bursts are stored in time order.
            var iterationStrategy = new IterationStrategy(stepDirection, 0, synchroDataBursts.Count-1);
            int step = iterationStrategy.StepValue;
            for (int i = iterationStrategy.Start; iterationStrategy.IsInBounds(i); i += step)
                synchroDataBursts[i].AddSamples(parameterData, stepDirection, startTimeStamp, endTimeStamp, CalculateValue);
        }

        public override void AddMissingSample(IParameterData parameterData)
        {
            // Marks the segment's whole span with NaN at its two ends rather than one sample per
            // position.
            parameterData.AddSample(new DataPipeline.Sample(StartTimeStamp, double.NaN, DataStatusType.Missing));
            parameterData.AddSample(new DataPipeline.Sample(EndTimeStamp, double.NaN, DataStatusType.Missing));
        }

        public override Domain.Serialization.ChannelDataBlock CreateChannelDataBlock()
        {
            Domain.Serialization.ChannelDataBlock channelDataBlock;
            using (var stream = new MemoryStream())
            {
                int sizeOfSampleData = 0;
                // Bursts are written in list order with their full headers, so SizeOfSampleData
                // equals the stream length.
                for (int i = 0; i < synchroDataBursts.Count; i++)
                {
                    var burst = synchroDataBursts[i];
                    var burstBytes = burst.GetDataBytes();
                    stream.Write(burstBytes, 0, burstBytes.Length);
                    sizeOfSampleData += burstBytes.Length;
                }

                // The block is stamped with the first burst's start, so the list must hold at
                // least one burst and be in time order for that start to be the earliest.
                channelDataBlock = new Domain.Serialization.ChannelDataBlock()
                {
                    TimeStamp = synchroDataBursts[0].StartTimestamp,
                    Data = stream.ToArray(),
                    SizeOfSampleData = sizeOfSampleData
                };
            }
            return channelDataBlock;
        }

        public override string ToString()
        {
            return $"StartTimeStamp {StartTimeStamp}, EndTimeStamp {EndTimeStamp}, ContainsData: {ContainsData}";
        }

        public void AddBurst(SynchroDataBurst burst)
        {
            // The first burst sets the span outright; later ones only widen it through
            // UpdateTimestamps.
            if (synchroDataBursts == null)
            {
                synchroDataBursts = new List<SynchroDataBurst> { burst };
                StartTimeStamp = burst.StartTimestamp;
                EndTimeStamp = burst.EndTimestamp;
            }
            else
            {
                synchroDataBursts.Add(burst);
                UpdateTimestamps(burst);
            }
        }

        private void UpdateTimestamps(SynchroDataBurst burst)
        {
            if (StartTimeStamp > burst.StartTimestamp)
            {
                StartTimeStamp = burst.StartTimestamp;
            }
            if (EndTimeStamp < burst.EndTimestamp)
            {
                EndTimeStamp = burst.EndTimestamp;
            }
        }
    }
}
