using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZenteRix.Plugins.Dashboard.Viewer.Communication
{
    /// <summary>
    /// The dashboard server's wire format over a stream: counts and lengths are 32-bit integers in
    /// network (big-endian) byte order; strings are a byte length followed by their bytes, UTF-8
    /// or plain ASCII; a string list is a count followed by the strings. Reads block until all the
    /// bytes asked for have arrived, and a stream that ends first is an error.
    /// </summary>
    internal sealed class DashboardProtocolStream : Stream
    {
        private readonly Stream inner;

        public DashboardProtocolStream(Stream inner)
        {
            this.inner = inner;
        }

        public override bool CanRead => inner.CanRead;

        public override bool CanSeek => inner.CanSeek;

        public override bool CanWrite => inner.CanWrite;

        public override long Length => inner.Length;

        public override long Position
        {
            get => inner.Position;
            set => inner.Position = value;
        }

        public override void Flush() => inner.Flush();

        public override int Read(byte[] buffer, int offset, int count) => inner.Read(buffer, offset, count);

        public override long Seek(long offset, SeekOrigin origin) => inner.Seek(offset, origin);

        public override void SetLength(long value) => inner.SetLength(value);

        public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);

        /// <summary>
        /// Unlike Stream.ReadByte, the end of the stream is an error rather than -1.
        /// </summary>
        public override int ReadByte()
        {
            int value = inner.ReadByte();
            if (value < 0)
            {
                throw new EndOfStreamException();
            }

            return value;
        }

        public int ReadInt32()
        {
            return BinaryPrimitives.ReadInt32BigEndian(ReadExactly(4));
        }

        public byte[] ReadByteArray()
        {
            return ReadExactly(ReadLength());
        }

        public string ReadString()
        {
            return Encoding.ASCII.GetString(ReadByteArray());
        }

        public string ReadStringUTF8()
        {
            return Encoding.UTF8.GetString(ReadByteArray());
        }

        public List<string> ReadStringListUTF8()
        {
            int count = ReadLength();
            var list = new List<string>(Math.Min(count, 1024));
            for (int i = 0; i < count; i++)
            {
                list.Add(ReadStringUTF8());
            }

            return list;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }

            base.Dispose(disposing);
        }

        private int ReadLength()
        {
            int length = ReadInt32();
            if (length < 0)
            {
                throw new IOException($"Negative length {length} in dashboard message");
            }

            return length;
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            inner.ReadExactly(buffer, 0, count);
            return buffer;
        }
    }
}
