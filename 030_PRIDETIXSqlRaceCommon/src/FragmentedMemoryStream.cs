using System;
using System.Collections.Generic;
using System.IO;

namespace PRIDETIX.SqlRace.Common
{
    /// <summary>
    /// An in-memory stream kept in fixed-size fragments instead of one growing array, so a large
    /// export never needs one large contiguous buffer. It reads, writes and seeks like a
    /// MemoryStream.
    /// </summary>
    public class FragmentedMemoryStream : Stream
    {
        private const int FragmentSize = 64 * 1024;

        private readonly List<byte[]> fragments = new List<byte[]>();
        private long length;
        private long position;
        private bool disposed;

        public override bool CanRead => !disposed;

        public override bool CanSeek => !disposed;

        public override bool CanWrite => !disposed;

        public override long Length
        {
            get
            {
                CheckNotDisposed();
                return length;
            }
        }

        public override long Position
        {
            get
            {
                CheckNotDisposed();
                return position;
            }
            set
            {
                CheckNotDisposed();
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                position = value;
            }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            CheckNotDisposed();
            ValidateBufferArguments(buffer, offset, count);
            int toRead = (int)Math.Max(0, Math.Min(count, length - position));
            int done = 0;
            while (done < toRead)
            {
                int fragmentOffset = (int)(position % FragmentSize);
                int chunk = Math.Min(toRead - done, FragmentSize - fragmentOffset);
                Buffer.BlockCopy(fragments[(int)(position / FragmentSize)], fragmentOffset, buffer, offset + done, chunk);
                done += chunk;
                position += chunk;
            }

            return done;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            CheckNotDisposed();
            ValidateBufferArguments(buffer, offset, count);
            long end = position + count;
            EnsureCapacity(end);
            int done = 0;
            while (done < count)
            {
                int fragmentOffset = (int)(position % FragmentSize);
                int chunk = Math.Min(count - done, FragmentSize - fragmentOffset);
                Buffer.BlockCopy(buffer, offset + done, fragments[(int)(position / FragmentSize)], fragmentOffset, chunk);
                done += chunk;
                position += chunk;
            }

            length = Math.Max(length, end);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            CheckNotDisposed();
            long target = origin switch
            {
                SeekOrigin.Begin => offset,
                SeekOrigin.Current => position + offset,
                _ => length + offset
            };
            if (target < 0)
            {
                throw new IOException("An attempt was made to move the position before the beginning of the stream.");
            }

            position = target;
            return position;
        }

        /// <summary>
        /// Growing fills the new bytes with zeros; shrinking drops the fragments past the end.
        /// </summary>
        public override void SetLength(long value)
        {
            CheckNotDisposed();
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }

            if (value < length)
            {
                int fragmentsNeeded = (int)((value + FragmentSize - 1) / FragmentSize);
                fragments.RemoveRange(fragmentsNeeded, fragments.Count - fragmentsNeeded);
                int tail = (int)(value % FragmentSize);
                if (tail > 0)
                {
                    Array.Clear(fragments[fragmentsNeeded - 1], tail, FragmentSize - tail);
                }
            }
            else
            {
                EnsureCapacity(value);
            }

            length = value;
            position = Math.Min(position, length);
        }

        /// <summary>
        /// Copies the whole content, whatever the position, into one array.
        /// </summary>
        public byte[] ToArray()
        {
            CheckNotDisposed();
            var result = new byte[length];
            long copied = 0;
            for (int i = 0; copied < length; i++)
            {
                int chunk = (int)Math.Min(FragmentSize, length - copied);
                Buffer.BlockCopy(fragments[i], 0, result, (int)copied, chunk);
                copied += chunk;
            }

            return result;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                fragments.Clear();
            }

            disposed = true;
            base.Dispose(disposing);
        }

        private void EnsureCapacity(long size)
        {
            while ((long)fragments.Count * FragmentSize < size)
            {
                fragments.Add(new byte[FragmentSize]);
            }
        }

        private void CheckNotDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(FragmentedMemoryStream));
            }
        }
    }
}
