/*
 * Steps through rows one at a time, forward or backward, treating each row as a single sample of
 * one channel. That sample's timestamp is the row's timestamp, and its bytes are the sampleSize
 * bytes starting at bufferOffset in the row's buffer. Next must have returned true before any
 * member that reads the current row. Uses the same start-outside-and-step scheme as the other page
 * readers.
 */
using SELNEVO.RTA.Model.Data;
using PRIDETIX.SqlRace.Domain.MountedSessions;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.RTA.Cache
{
    internal struct RowDataPageReader : IMountedDataPageReader
    {
        /// <summary>
        /// Byte position and byte width of this channel within every row buffer.
        /// </summary>
        private readonly int bufferOffset;
        private readonly int sampleSize;

        private readonly IList<RowData> data;
        private readonly int stop;
        private readonly int step;
        private int index;
        private bool ready;

        public RowDataPageReader(int bufferOffset, int sampleSize, IList<RowData> data, ReadDirection direction)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));
            this.bufferOffset = bufferOffset;
            this.sampleSize = sampleSize;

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

        private RowData Cursor
        {
            get
            {
                if (!ready)
                    throw new InvalidOperationException("Next() must be called and return true");
                return data[index];
            }
        }

        /// <summary>
        /// A row always holds exactly one sample of the channel, so the count is 1 once positioned.
        /// </summary>
        public int Count
        {
            get
            {
                if (!ready)
                    throw new InvalidOperationException("Next() must be called and return true");
                return 1;
            }
        }

        public void CopyTimestamps(long[] buffer)
        {
            var rowData = Cursor;
            // Writes only slot 0, since a row has one timestamp.
            buffer[0] = rowData.Timestamp;
        }

        public int CopyRawSamples(byte[] buffer, int offset, int samples)
        {
            // A zero-sample request returns before checking the position, so it succeeds even
            // before Next.
            if (samples == 0)
                return 0;

            // A row has only sample 0. Any non-zero samples value still copies exactly one sample.
            if (offset > 0)
                throw new ArgumentOutOfRangeException(nameof(offset));

            var data = Cursor.Buffer;

            // When the caller's buffer is exactly one sample long, this channel's bytes are copied
            // in one block starting at bufferOffset in the row.
            if (sampleSize == buffer.Length)
            {
                data.Span.Slice(bufferOffset, sampleSize).CopyTo(buffer);

                return sampleSize;
            }

            // Any other buffer length copies the same sampleSize bytes one by one into the buffer
            // from index 0. Example: bufferOffset 8 and sampleSize 4 copy row bytes 8..11 and
            // return 4.
            var bytesCount = this.sampleSize;
            var dataIndex = bufferOffset;

            for (var i = 0; i < bytesCount; i++)
            {
                buffer[i] = data[dataIndex];
                dataIndex++;
            }

            return bytesCount;
        }
    }
}
