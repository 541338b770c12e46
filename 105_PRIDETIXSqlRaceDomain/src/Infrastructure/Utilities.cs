/*
 * Static helpers for slot sizing, timestamp alignment, sample arithmetic, byte-to-double
 * conversion, interpolation and spike removal. The timestamp helpers share one convention: n
 * samples at a fixed interval start at a timestamp, the last sample sits n-1 intervals later, and
 * the buffer ends one unit before the next buffer would start. RemoveSpike recurses through its
 * two private helpers to filter runs of low samples it has set aside.
 */
using System;
using System.Linq;
using Math = System.Math;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow;

namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    internal static class Utilities
    {
        public static int CalculateRowDataSlotSize(int rowDataLength, int maximumSlotSize,
            int sampleCapacity)
        {
            // The storage size comes from RowDataArray, is rounded by RoundUpToMultipleOf1000 and
            // is then capped at the maximum slot size.
            var storageRequired = RowDataArray.CalculateStorageRequired(sampleCapacity, rowDataLength);
            return Math.Min(storageRequired.RoundUpToMultipleOf1000(), maximumSlotSize);
        }

        public static int CalculatePeriodicSlotSize(long interval, int sampleSizeInBytes, int maximumSlotSize, long slotTimerange,
                                                    int minimumSampleCapacity)
        {
            // The sample count is the slot time range divided by the interval, raised to the
            // minimum capacity. Example: range 1,000,000, interval 1,000 and minimum 500 give
            // 1,000 samples; at 4 bytes each that is 4,000 before the cap. A zero interval throws.
            long capacity = Math.Max((slotTimerange / interval), minimumSampleCapacity);
            return (int)Math.Min((capacity * sampleSizeInBytes), maximumSlotSize);
        }

        public static int CalculateSynchroSlotSize(int sampleSizeInBytes, int maximumSlotSize,
            int minimumSampleCapacity)
        {
            const int maximumDataRate = 41;
            int sampleStorageLength;
            switch (sampleSizeInBytes)
            {
                case 1:
                    sampleStorageLength = 12;
                    break;
                case 2:
                    sampleStorageLength = 6;
                    break;
                case 4:
                    sampleStorageLength = 4;
                    break;
                default:
                    sampleStorageLength = 6;
                    break;
            }
            // Example: sample size 2 picks 6, so a minimum capacity of 1,000 gives 41,000 / 6 =
            // 6,833 after integer division, before the cap. Sizes other than 1, 2 and 4 use the
            // same divisor as size 2.
            return Math.Min((maximumDataRate * minimumSampleCapacity) / sampleStorageLength, maximumSlotSize);
        }

        public static int CalculateSamplePositionInSlotFromTimestamp(long timestamp, long slotStartTimestamp,
                                                                     long interval)
        {
            // Division binds tighter than the mask, so the offset is masked to its low 32 bits
            // before the int cast. Example: timestamp 5,000, slot start 1,000 and interval 1,000
            // give position 4.
            return (int)((timestamp - slotStartTimestamp) / interval & 0xFFFFFFFF);
        }

        /// <summary>
        /// returns a value equal to or greater than supplied value which is a multiple of the nearest multiple
        /// e.g. RoundUpToNearestMultipleOf(81, 4) returns 84. 
        /// </summary>
        public static int RoundUpToNearestMultipleOf(int value, int nearestMultiple)
        {
            // A zero value or zero multiple is returned unchanged, which also avoids dividing by
            // zero.
            if (value == 0 || nearestMultiple == 0) return value;
            return ((value + (nearestMultiple - 1)) / nearestMultiple) * nearestMultiple;
        }

        public static long FloorTimestamp(long timestamp, long interval, long sampleCapacityOfBuffer)
        {
            long sampleBuffer = interval * sampleCapacityOfBuffer;
            // Floors to a multiple of interval times capacity through double, so negative
            // timestamps round down as well. Example: 2,500 with interval 100 and capacity 10
            // gives 2,000; -1 gives -1,000.
            return (long)Math.Floor(timestamp / (double)sampleBuffer) * sampleBuffer;
        }

        public static long FloorTimestamp(long timestamp, long interval)
        {
            return Utilities.FloorTimestamp(timestamp, interval, 1);
        }

        public static long GetAccurateTimestampRoundUp(long timestampToRound, long referenceTimeStamp,
                                                       long interval)
        {
            // Aligns to the grid of the reference plus whole intervals. Example: reference 1,000,
            // interval 300 and timestamp 1,700 give 2.33 intervals, so rounding up returns 1,900
            // and the round-down method below returns 1,600.
            double multiplier = Math.Ceiling((double)(timestampToRound - referenceTimeStamp) / interval);
            return referenceTimeStamp + (long)multiplier * interval;
        }

        public static long GetAccurateTimestampRoundDown(long timestampToRound, long referenceTimeStamp,
                                                         long interval)
        {
            double multiplier = Math.Floor((double)(timestampToRound - referenceTimeStamp) / interval);
            return referenceTimeStamp + (long)multiplier * interval;
        }

        public static long CalculateEndNanoSecondOfBuffer(long startTimestamp, long interval, int numberOfSamples)
        {
            // Example: start 1,000, interval 100 and 5 samples end at 1,499 here, and the method
            // below puts the last sample at 1,400.
            return (startTimestamp + (interval * numberOfSamples) - 1);
        }

        public static long CalculateLastTimestampOfSamples(long startTimestamp, long interval, int numberOfSamples)
        {
            return (startTimestamp + (interval * numberOfSamples) - interval);
        }

        public static byte CalculateSampleSizeInBytesForDataType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Unsigned8Bit:
                case DataType.Signed8Bit:
                    return 1;
                case DataType.Unsigned16Bit:
                case DataType.Signed16Bit:
                    return 2;
                case DataType.Unsigned32Bit:
                case DataType.Signed32Bit:
                case DataType.FloatingPoint32Bit:
                    return 4;
                case DataType.TripleFloatingPoint32Bit:
                    return 12;
                case DataType.Double:
                    return 8;
                default:
                    throw new ApplicationException(string.Format("DataType: {0} not supported", dataType));
            }
        }

        public static long CalculateStartTimestampGivenEndTimestampAndInterval(long endTimestamp, long interval, int numberOfSamples)
        {
            // Inverse of CalculateLastTimestampOfSamples: end 1,400, interval 100 and 5 samples
            // give 1,000. Results at or below zero return 0.
            var startTime = (endTimestamp - (interval * numberOfSamples)) + interval;
            return startTime <= 0 ? 0 : startTime;
        }

        public static int CalculateSampleCount(long startTimeStamp, long endTimeStamp, long interval)
        {
            // Counts both end points: 1,000 to 1,400 at interval 100 gives (400 + 100) / 100 = 5
            // samples. The quotient is masked to 32 bits before the cast.
            return (int)((endTimeStamp - startTimeStamp + interval) / interval & 0xffffffff);
        }

        public static double ConvertByteValueToDouble(DataType dataType, byte[] rawData, int dataOffset)
        {
            // Multi-byte values are read with BitConverter in the machine's byte order. Any type
            // not listed here, TripleFloatingPoint32Bit included, throws.
            switch (dataType)
            {
                case DataType.FloatingPoint32Bit:
                    return Convert.ToDouble(BitConverter.ToSingle(rawData, dataOffset));
                case DataType.Signed16Bit:
                    return Convert.ToDouble(BitConverter.ToInt16(rawData, dataOffset));
                case DataType.Signed32Bit:
                    return Convert.ToDouble(BitConverter.ToInt32(rawData, dataOffset));
                case DataType.Signed8Bit:
                    return Convert.ToDouble((sbyte)rawData[dataOffset]);
                case DataType.Unsigned16Bit:
                    return Convert.ToDouble(BitConverter.ToUInt16(rawData, dataOffset));
                case DataType.Unsigned32Bit:
                    return Convert.ToDouble(BitConverter.ToUInt32(rawData, dataOffset));
                case DataType.Unsigned8Bit:
                    return Convert.ToDouble(rawData[dataOffset]);
                case DataType.Double:
                    return BitConverter.ToDouble(rawData, dataOffset);
                default:
                    throw new ApplicationException(string.Format("DataType: {0} not supported", dataType));
            }
        }

        public static double LinearInterpolate(
             double time0, double value0, double time1, double value1, double timeRequired)
        {
            double denominator = time1 - time0;
            // Equal times give a step instead of a division by zero: value0 at or before time0,
            // value1 after it. Otherwise the straight line applies; for example, (0, 10) to (10,
            // 20) at 5 gives 15.
            if (Math.Abs(denominator - 0) < double.Epsilon)
            {
                return timeRequired <= time0 ? value0 : value1;
            }
            return value0 + (timeRequired - time0) * (value1 - value0) / denominator;
        }

        public static double LinearValueInterpolate(
             long lowTimestamp, double lowValue, long highTimestamp, double highValue, long timeRequired)
        {
            long denominator = highTimestamp - lowTimestamp;

            if (denominator == 0)
            {
                return timeRequired > lowTimestamp ? highValue : lowValue;
            }

            // Equal timestamps were handled above as a step. A reversed pair, with high before
            // low, has its denominator forced to 1. Example: (100, 2.0) to (200, 4.0) at 150 gives
            // 2 + 50 × 2 / 100 = 3.
            denominator = denominator > 0 ? denominator : 1;
            return lowValue + ((timeRequired - lowTimestamp) * (highValue - lowValue)) / denominator;
        }

        public static long LinearTimestampInterpolate(long lowTimestamp, double lowValue,
                                                      long highTimestamp, double highValue, double distanceRequired)
        {
            // Solves for the timestamp at which the line reaches distanceRequired. Example: (100,
            // 0) to (200, 50) at 25 gives 150. Convert.ToInt64 rounds to the nearest integer, with
            // halves going to even.
            double denominator = highValue - lowValue;
            if (Math.Abs(denominator - 0) < double.Epsilon)
            {
                return distanceRequired <= lowValue ? lowTimestamp : highTimestamp;
            }
            return Convert.ToInt64(lowTimestamp + (highTimestamp - lowTimestamp) * (distanceRequired - lowValue) / denominator);
        }

        public static long GetValueWithinRange(TimeRange requestedTimeRange, long valueToLimit)
        {
            // Inclusive clamp into the range; ConstructDataSegment uses it to keep segment bounds
            // inside a request.
            if (valueToLimit < requestedTimeRange.StartTime)
            {
                return requestedTimeRange.StartTime;
            }
            else if (valueToLimit > requestedTimeRange.EndTime)
            {
                return requestedTimeRange.EndTime;
            }
            else return valueToLimit;
        }

        /// <summary>
        /// Drops short dips below the last kept value and returns how many samples were kept. The
        /// output arrays have sampleCount slots, so entries past the returned count stay zero.
        /// sampleCount must be at least 1, because the first sample is always kept.
        /// </summary>
        public static int RemoveSpike(int sampleCount, long[] timestamps, double[] data, out long[] timestampsAfterRemovingSpikes,
            out double[] dataAfterRemovingSpikes)
        {
            dataAfterRemovingSpikes = new double[sampleCount];
            timestampsAfterRemovingSpikes = new long[sampleCount];

            // variable to keep track of index into the output data array. 
            var index = 0;
            var pendingIndex = 0;
            var pendingData = new double[sampleCount];
            var pendingTimestamps = new long[sampleCount];

            dataAfterRemovingSpikes[index++] = data[0];
            timestampsAfterRemovingSpikes[index - 1] = timestamps[0];
            for (var currentIndex = 1; currentIndex < sampleCount; currentIndex++)
            {
                // size to clone into new array for MIN
                var size = Math.Min(sampleCount - currentIndex, 4);
                var data4 = new double[size];
                var timestamps4 = new long[size];

                Array.Copy(data, currentIndex, data4, 0, size);

                Array.Copy(timestamps, currentIndex, timestamps4, 0, size);

                // Looks ahead at up to four samples and takes the first position of their minimum.
                var tempIndex = System.Array.IndexOf(data4, data4.Min());

                // If even the window's minimum is not below the last kept value, the samples
                // before it are skipped and the minimum is kept. Example: last kept 10 and window
                // 15, 11, 12, 13 keep 11 and drop 15; the loop increment then resumes after 11.
                if (data4[tempIndex] >= dataAfterRemovingSpikes[index - 1]
                    && tempIndex <= 3)
                {
                    currentIndex = currentIndex + tempIndex;
                    // More than three pending low samples count as a real run and are filtered
                    // recursively instead of being discarded.
                    if (pendingIndex > 3)
                    {
                        RemoveSpikesFromPendingData(ref index, ref dataAfterRemovingSpikes,
                            ref timestampsAfterRemovingSpikes,
                            pendingIndex, pendingTimestamps, pendingData);
                    }

                    // Pending samples not flushed above are discarded here. Example: last kept 10
                    // and window 3, 12, 13, 14 put 3 into pending; the next window starts at 12,
                    // whose minimum is not below 10, so 3 is dropped and 12 kept.
                    ResetPendingData(ref pendingData, ref pendingTimestamps, ref pendingIndex);

                    dataAfterRemovingSpikes[index++] = data4[tempIndex];
                    timestampsAfterRemovingSpikes[index - 1] = timestamps4[tempIndex];

                    continue;
                }

                var foundIndex = false;

                // Otherwise the walk goes up to the minimum. Samples below the last kept value go
                // to pending, and the first sample back at or above it decides their fate.
                for (var tIndex = 0; tIndex <= tempIndex && !foundIndex; tIndex++)
                {
                    if (data4[tIndex] >= dataAfterRemovingSpikes[index - 1])
                    {
                        if (pendingIndex > 3)
                        {
                            RemoveSpikesFromPendingData(ref index, ref dataAfterRemovingSpikes,
                                ref timestampsAfterRemovingSpikes, pendingIndex, pendingTimestamps, pendingData);

                            ResetPendingData(ref pendingData, ref pendingTimestamps, ref pendingIndex);

                            foundIndex = true;
                            // Minus one because the loop increment lands back on tIndex, so that
                            // sample is checked again against the newly appended run.
                            currentIndex = currentIndex + tIndex - 1;
                        }
                        else if (pendingIndex > 0)
                        {
                            // One to three pending samples are discarded, and this sample is kept
                            // in their place.
                            dataAfterRemovingSpikes[index++] = data4[tIndex];
                            timestampsAfterRemovingSpikes[index - 1] = timestamps4[tIndex];
                            ResetPendingData(ref pendingData, ref pendingTimestamps, ref pendingIndex);
                            currentIndex = currentIndex + (tempIndex > 0 ? tempIndex - 1 : 0);
                            foundIndex = true;
                        }
                        else
                        {
                            // With nothing pending, samples at or above the last kept value are
                            // appended and the walk continues.
                            dataAfterRemovingSpikes[index++] = data4[tIndex];
                            timestampsAfterRemovingSpikes[index - 1] = timestamps4[tIndex];
                        }
                    }
                    else
                    {
                        pendingData[pendingIndex++] = data4[tIndex];
                        pendingTimestamps[pendingIndex - 1] = timestamps4[tIndex];
                    }
                }

                if (!foundIndex)
                {
                    // The walk reached the minimum without recovering, so the loop resumes just
                    // after it.
                    currentIndex = currentIndex + (tempIndex > 0 ? tempIndex : 0);
                }
            }

            // Leftover pending samples are filtered and kept only when there are at least three.
            if (pendingIndex >= 3)
            {
                RemoveSpikesFromPendingData(ref index, ref dataAfterRemovingSpikes,
                    ref timestampsAfterRemovingSpikes,
                    pendingIndex, pendingTimestamps, pendingData);
            }

            return index;
        }

        /// <summary>
        /// Remove spikes from the pendingData and update the outputs index, dataAfterRemovingSpikes and the timestampsAfterRemovingSpikes
        /// </summary>
        private static void RemoveSpikesFromPendingData(ref int index, ref double[] dataAfterRemovingSpikes, ref long[] timestampsAfterRemovingSpikes,
            int pendingIndex, long[] pendingTimestamps, double[] pendingData)
        {
            if (pendingData == null || pendingIndex <= 0) return;
            // Copies the pending samples into exact-length arrays so the recursive call sees only
            // them, then appends its output at the current index.
            var pendingClonedData = new double[pendingIndex];
            Array.Copy(pendingData, 0, pendingClonedData, 0,
                       pendingIndex);
            var pendingClonedTimestamp = new long[pendingIndex];
            Array.Copy(pendingTimestamps, 0, pendingClonedTimestamp, 0,
                       pendingIndex);

            long[] timestampsAfterRemovingSpikesFromPending;
            double[] dataAfterRemovingSpikesFromPending;

            var newIndex = RemoveSpike(pendingIndex, pendingClonedTimestamp,
                pendingClonedData,
                out timestampsAfterRemovingSpikesFromPending,
                out dataAfterRemovingSpikesFromPending);
            for (var i = 0; i < newIndex; i++)
            {
                dataAfterRemovingSpikes[index++] = dataAfterRemovingSpikesFromPending[i];
                timestampsAfterRemovingSpikes[index - 1] = timestampsAfterRemovingSpikesFromPending[i];
            }
        }

        private static void ResetPendingData(ref double[] pendingData, ref long[] pendingTimestamps, ref int pendingIndex)
        {
            // Zeroes only the used entries and resets the count; the arrays are reused.
            for (int i = 0; pendingData != null && i < pendingIndex; i++)
            {
                pendingData[i] = 0;
                pendingTimestamps[i] = 0;
            }
            pendingIndex = 0;
        }
    }
}
