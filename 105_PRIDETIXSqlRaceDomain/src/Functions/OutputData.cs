using System;
using System.Collections.Generic;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Raw samples a function writes for one output parameter: each value's bytes in little-endian
    /// order, one after another, with their timestamps.
    /// </summary>
    internal sealed class OutputData : IOutputDataInternal
    {
        /// <summary>
        /// One timestamp for each Write whatever the type, while the bytes each value takes vary: 3
        /// doubles give 3 timestamps and 24 bytes, 3 shorts give 3 timestamps and 6 bytes.
        /// </summary>
        private readonly List<long> timestamps = new List<long>();
        private MemoryStream data = new MemoryStream();
        private BinaryWriter writer;

        public OutputData()
        {
            writer = new BinaryWriter(data);
        }

        public void Write(long timestamp, sbyte value)
        {
            timestamps.Add(timestamp);
            writer.Write(value);
        }

        public void Write(long timestamp, byte value)
        {
            timestamps.Add(timestamp);
            writer.Write(value);
        }

        public void Write(long timestamp, float value)
        {
            timestamps.Add(timestamp);
            writer.Write(value);
        }

        public void Write(long timestamp, int value)
        {
            timestamps.Add(timestamp);
            writer.Write(value);
        }

        public void Write(long timestamp, uint value)
        {
            timestamps.Add(timestamp);
            writer.Write(value);
        }

        public void Write(long timestamp, short value)
        {
            timestamps.Add(timestamp);
            writer.Write(value);
        }

        public void Write(long timestamp, ushort value)
        {
            timestamps.Add(timestamp);
            writer.Write(value);
        }

        public void Write(long timestamp, double value)
        {
            timestamps.Add(timestamp);
            writer.Write(value);
        }

        public byte[] GetData()
        {
            // Flush first so bytes still held by the writer are in the array; ToArray returns a
            // copy.
            writer.Flush();
            return data.ToArray();
        }

        public IReadOnlyList<long> GetTimestamps()
        {
            // The live list: it grows with later writes and is emptied by Dispose.
            return timestamps;
        }

        public void Dispose()
        {
            // Disposing the writer also disposes the stream. A second Dispose is harmless, but
            // after Dispose the object cannot be written or read again.
            writer?.Dispose();
            writer = null;
            data = null;
            timestamps.Clear();
        }
    }
}
