using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Synchro
{
    internal class SynchroBurstBuilder
    {
        /// <summary>
        /// Layout is the first sample, then for each later sample a 2-byte little-endian scaled
        /// time delta followed by the sample. rawData must hold at least one entry.
        /// </summary>
        public byte[] BuildSynchroDataBlock(SortedList<long, byte[]> rawData, int sampleSizeInBytes)
        {
            var numberOfSamples = rawData.Count;
            var timeStampRange = rawData.Keys[numberOfSamples - 1] - rawData.Keys[0];
            var scalingFactor = GetScalingFactor(timeStampRange);
            var timestampSize = numberOfSamples * 2 - 2;
            var synchroBytes = new byte[timestampSize + (numberOfSamples * sampleSizeInBytes)];
            // add first sample
            Buffer.BlockCopy(rawData.Values[0], 0, synchroBytes, 0, sampleSizeInBytes);
            for (var i = 1; i < numberOfSamples; i++)
            {
                // Each delta must fit in 16 bits after scaling or its high byte is cut off by the
                // cast.
                var timestampDelta = (rawData.Keys[i] - rawData.Keys[i - 1]) / scalingFactor;
                var index = i * (sampleSizeInBytes + 2);
                synchroBytes[index - 2] = (byte)(timestampDelta % 256);
                synchroBytes[index - 1] = (byte)(timestampDelta / 256);
                Buffer.BlockCopy(rawData.Values[i], 0, synchroBytes, index, sampleSizeInBytes);
            }
            return synchroBytes;
        }

        /// <summary>
        /// Timestamps within SynchroData bursts are stored as unsigned integers, but the range of our timestamps may need to exceed 
        /// that range. To cover the full range of LONGs, we scale the timestamps by a scaling factor, which will be some power of 2 
        /// determined by the timespan of the data. We half the timespan and double the scaling factor until the timespan fits within an 
        /// unsigned integer.
        /// </summary>
        internal uint GetScalingFactor(long timespan)
        {
            uint scalingFactor = 1;
            // Halves the span until it fits in 32 bits; e.g. a span of 2^33 gives a factor of 4.
            while (timespan > 4294967295L)
            {
                timespan >>= 1;
                scalingFactor <<= 1;
            }
            return scalingFactor;
        }
    }
}
