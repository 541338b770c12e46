/*
 * Steps through timestamped data blocks, forward or backward, exposing the current block's sample
 * count, timestamps and raw sample bytes. The sample count is the number of timestamp deltas in
 * the block. Timestamps come from the block's FillTimestamps. Next must have returned true before
 * any member that reads the current block.
 */
using SELNEVO.RTA.Model.Data;
using PRIDETIX.SqlRace.Domain.MountedSessions;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.RTA.Cache
{
    internal struct TimestampedDataPageReader : IMountedDataPageReader
    {
        private readonly IList<TimestampedData> data;
        private readonly int stop;
        private readonly int step;
        private int index;
        private bool ready;

        public TimestampedDataPageReader(IList<TimestampedData> data, ReadDirection direction)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));

            ready = false;

            // Forward starts at -1 and stops at the last index. Backward starts at Count and stops
            // at 0, so an empty list ends on the first Next.
            if (direction == ReadDirection.Forward)
            {
                stop = this.data.Count - 1;
                step = 1;
                index = -1;
            }
            else
            {
                stop = 0;
                step = -1;
                index = this.data.Count;
            }
        }

        public bool Next()
        {
            if (index == stop)
            {
                ready = false;
   
                return false;
            }

            ready = true;
            index += step;

            return true;
        }

        private TimestampedData Cursor
        {
            get
            {
                if (!ready)
                    throw new InvalidOperationException("Next() must be called and return true");

                return data[index];
            }
        }

        /// <summary>
        /// One sample per timestamp delta in the current block.
        /// </summary>
        public int Count => Cursor.TimestampDeltas.Count;

        public void CopyTimestamps(long[] buffer)
        {
            var timestampedData = Cursor;
            timestampedData.FillTimestamps(buffer);
        }

        public int CopyRawSamples(byte[] buffer, int offset, int samples)
        {
            var timestampedData = Cursor;
            var captureSampleCount = timestampedData.TimestampDeltas.Count;

            // The offset check comes first, so an out-of-range offset throws even when zero
            // samples are asked for.
            if (offset >= captureSampleCount)
                throw new ArgumentOutOfRangeException(nameof(offset));
            if (samples == 0)
                return 0;

            var data = timestampedData.Buffer;

            // Asking for every sample from 0 copies the whole byte buffer as is and returns its
            // length.
            if ((offset == 0) && (samples == captureSampleCount))
            {
                data.CopyTo(buffer, 0);

                return data.Length;
            }

            // Otherwise samples * sampleSize bytes are copied, starting at byte offset *
            // sampleSize, into the buffer from index 0. Example: sample size 2, offset 5 and 4
            // samples copy bytes 10..17 and return 8.
            var sampleSize = timestampedData.SampleSize();

            var bytesCount = samples * sampleSize;
            var dataOffset = offset * sampleSize;

            for (var i = 0; i < bytesCount; i++)
            {
                buffer[i] = data[dataOffset];
                dataOffset++;
            }

            return bytesCount;
        }
    }
}
