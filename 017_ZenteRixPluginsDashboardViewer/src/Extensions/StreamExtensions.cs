using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ZenteRix.Plugins.Dashboard.Viewer.Extensions
{
    /// <summary>
    /// Writes the dashboard server's wire format (see DashboardProtocolStream, which reads it):
    /// big-endian 32-bit lengths and counts, then the bytes.
    /// </summary>
    internal static class StreamExtensions
    {
        public static void WriteString(this Stream stream, string value)
        {
            // Encoding.ASCII replaces characters outside ASCII with '?'. A null value is written
            // like an empty one: a zero length and no bytes.
            WriteBytes(stream, Encoding.ASCII.GetBytes(value ?? string.Empty));
        }

        public static void WriteStringUTF8(this Stream stream, string value)
        {
            WriteBytes(stream, Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        public static void WriteStringListUTF8(this Stream stream, IEnumerable<string> values)
        {
            // The list is enumerated once, so the count and the items agree. Null values throw
            // here.
            var list = values.ToList();
            WriteInt32(stream, list.Count);
            foreach (var value in list)
            {
                WriteStringUTF8(stream, value);
            }
        }

        private static void WriteBytes(Stream stream, byte[] bytes)
        {
            // The prefix is the byte count, not the character count. For example, "é" in UTF-8
            // gives length 2.
            WriteInt32(stream, bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Big-endian: 300 is written as 00 00 01 2C.
        /// </summary>
        private static void WriteInt32(Stream stream, int value)
        {
            var buffer = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(buffer, value);
            stream.Write(buffer, 0, 4);
        }
    }
}
