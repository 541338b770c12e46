/*
 * Steps through a list of periodic data blocks, forward or backward, and copies the current
 * block's timestamps and raw sample bytes into caller buffers. Timestamps are generated from each
 * block's start timestamp and fixed interval rather than stored. Next must have returned true
 * before any member that reads the current block.
 */
using SELNEVO.RTA.Model.Data;
using PRIDETIX.SqlRace.Domain.MountedSessions;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.RTA.Cache
{
    /// <summary>
    /// As a struct, each copy keeps its own position, so Next and the reads must go through the
    /// same variable.
    /// </summary>
    internal struct PeriodicDataPageReader : IMountedDataPageReader
    {
        private readonly IList<PeriodicData> data;
        private readonly int stop;
        private readonly int step;
        private int index;
        private bool ready;

        public PeriodicDataPageReader(IList<PeriodicData> data, ReadDirection direction)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));

            ready = false;

            // index starts one step outside the list, and stop is the last index to reach. Next
            // moves before reading. Example: three blocks forward go -1, 0, 1, 2, then stop. An
            // empty list starts with index equal to stop in either direction, so Next is false at
            // once.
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
                // Clearing ready after the end makes any later read throw instead of returning
                // stale data.
                ready = false;

                return false;
            }

            ready = true;
            index += step;

            return true;
        }

        private PeriodicData Cursor
        {
            get
            {
                if (!ready)
                    throw new InvalidOperationException("Next() must be called and return true");

                return data[index];
            }
        }

        public int Count => Cursor.Samples;

        public void CopyTimestamps(long[] buffer)
        {
            var periodicData = Cursor;

            // The buffer is filled from index 0 with one entry per sample. Example: start 1000,
            // interval 10 and 3 samples give 1000, 1010, 1020.
            var sampleTime = periodicData.StartTimestamp;
            var interval = periodicData.Interval;
            var count = periodicData.Samples;

            for (var i = 0; i < count; i++)
            {
                buffer[i] = sampleTime;
                sampleTime += interval;
            }
        }

        public int CopyRawSamples(byte[] buffer, int offset, int samples)
        {
            var periodicData = Cursor;
            var captureSampleCount = periodicData.Samples;

            if (offset >= captureSampleCount)
                throw new ArgumentOutOfRangeException(nameof(offset));

            var data = periodicData.Buffer;

            // Asking for every sample from 0 copies the whole byte buffer as is and returns its
            // length.
            if ((offset == 0) && (samples == captureSampleCount))
            {
                data.CopyTo(buffer, 0);

                return data.Length;
            }

            // Otherwise samples * sampleSize bytes are copied, starting at byte offset *
            // sampleSize, into the buffer from index 0. Example: sample size 4, offset 2 and 3
            // samples copy bytes 8..19 and return 12.
            var sampleSize = periodicData.SampleSize();

            var bytesCount = samples * sampleSize;
            var dataIndex = offset * sampleSize;

            for (var i = 0; i < bytesCount; i++)
            {
                buffer[i] = data[dataIndex];
                dataIndex++;
            }

            return bytesCount;
        }
    }
}
