/*
 * Holds four parallel per-sample arrays for a parameter's boxed data: scaled maxima, scaled
 * minima, sample status and timestamps. Alongside them it keeps the sampling interval, the start
 * position and identifying keys. GrowBoxedArrays resizes all four arrays together to a length it
 * records in BoxedArrayLength, starting from the initial size of 2000.
 */
using System;
using SELNEVO.Core;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models
{
    internal sealed class ParameterBoxedDataForCache
    {
        public DataStatusType[] DataResultSampleStatus;

        public double[] DataResultScaledMaxs;

        public double[] DataResultScaledMins;

        public long[] DataResultTimestamps;

        public ParameterBoxedDataForCache()
        {
            BoxedArrayLength = DisplayCacheConstants.CacheItemInitialArraySize;

            DataResultScaledMaxs = new double[BoxedArrayLength];
            DataResultScaledMins = new double[BoxedArrayLength];
            DataResultSampleStatus = new DataStatusType[BoxedArrayLength];
            DataResultTimestamps = new long[BoxedArrayLength];
        }

        public int BoxedArrayLength { get; private set; }

        public long DataResultSampleIntervalNanoValue { get; set; }

        public double DataResultSampleIntervalValue { get; set; }

        public long DataResultStartXAxisNanoValue { get; set; }

        public int ValidDataLength { get; set; }

        public int IndexOfLastLeftToRightSample { get; set; }

        public bool IsPrimarySessionParameter { get; set; }

        public bool IsTimeDeltaParameter { get; set; }

        public CompositeSessionKey ParameterCompositeSessionKey { get; set; }

        public Guid ParameterInstanceIdentifier { get; set; }

        /// <summary>
        /// Grow array to needed size index rounded up, but not exceeding a maximum number
        /// Returns allocated number of samples
        /// </summary>
        internal int GrowBoxedArrays(int sizeRequired)
        {
            // Round needed size to nearest arraySize
            var rounded = (int)(Math.Round(sizeRequired / (decimal)DisplayCacheConstants.CacheItemArrayGrowSize, 0, MidpointRounding.AwayFromZero) * DisplayCacheConstants.CacheItemArrayGrowSize);

            // If it's smaller than required then grow by array size, as it was rounded down / closest
            if (rounded < sizeRequired)
            {
                // The size is rounded to the nearest 500, with halves rounded up, and 500 is added
                // if that fell short. For example, 1,230 rounds to 1,000 and becomes 1,500, while
                // 1,260 rounds straight to 1,500.
                rounded += DisplayCacheConstants.CacheItemArrayGrowSize;
            }

            // The cap is 10,500 samples (21 steps of 500), so the returned count can be smaller
            // than sizeRequired and callers must use it as the limit.
            if (rounded > DisplayCacheConstants.CacheItemMaximumArraySize)
            {
                rounded = DisplayCacheConstants.CacheItemMaximumArraySize;
            }

            // Resizing happens in either direction, so a smaller request shrinks the arrays and
            // Array.Resize drops the tail. A request of 0 gives arrays of length 0.
            if (BoxedArrayLength != rounded)
            {
                BoxedArrayLength = rounded;

                Array.Resize(ref DataResultScaledMaxs, rounded);
                Array.Resize(ref DataResultScaledMins, rounded);
                Array.Resize(ref DataResultSampleStatus, rounded);
                Array.Resize(ref DataResultTimestamps, rounded);
            }

            return BoxedArrayLength;
        }
    }
}
