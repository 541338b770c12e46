using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SELNEVO.Core
{
    /// <summary>
    /// Binary field readers and writers for session and message streams. Numbers go through
    /// BitConverter (machine byte order), strings are ASCII with an Int32 length prefix, arrays and
    /// lists carry an Int32 count prefix. The layout is the one the SQL Race domain's own stream
    /// helpers write, so either side reads what the other wrote.
    /// </summary>
    internal static class StreamExtensions
    {
        public static void WriteBoolean(this Stream stream, bool value)
        {
            stream.WriteByte(value ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Any nonzero byte reads as true.
        /// </summary>
        public static bool ReadBoolean(this Stream stream)
        {
            // At the end of the stream ReadByte returns -1, which reads as false instead of
            // throwing.
            return stream.ReadByte() > 0;
        }

        public static void WriteInt16(this Stream stream, short value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 2);
        }

        public static short ReadInt16(this Stream stream)
        {
            return BitConverter.ToInt16(ReadBytes(stream, 2), 0);
        }

        public static void WriteUInt16(this Stream stream, ushort value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 2);
        }

        public static ushort ReadUInt16(this Stream stream)
        {
            return BitConverter.ToUInt16(ReadBytes(stream, 2), 0);
        }

        public static void WriteInt32(this Stream stream, int value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        public static int ReadInt32(this Stream stream)
        {
            // Machine byte order: on a little-endian machine the value 1 is written as 01 00 00
            // 00, so both sides must share that order.
            return BitConverter.ToInt32(ReadBytes(stream, 4), 0);
        }

        public static void WriteUInt32(this Stream stream, uint value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        public static uint ReadUInt32(this Stream stream)
        {
            return BitConverter.ToUInt32(ReadBytes(stream, 4), 0);
        }

        public static void WriteInt64(this Stream stream, long value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 8);
        }

        public static long ReadInt64(this Stream stream)
        {
            return BitConverter.ToInt64(ReadBytes(stream, 8), 0);
        }

        /// <summary>
        /// A Boolean "has value" flag, then the value when there is one.
        /// </summary>
        public static void WriteNullableInt64(this Stream stream, long? value)
        {
            // Null takes 1 byte, a value 9 (flag plus 8).
            stream.WriteBoolean(value.HasValue);
            if (value.HasValue)
            {
                stream.WriteInt64(value.Value);
            }
        }

        public static long? ReadNullableInt64(this Stream stream)
        {
            return stream.ReadBoolean() ? stream.ReadInt64() : null;
        }

        public static void WriteDouble(this Stream stream, double value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 8);
        }

        public static double ReadDouble(this Stream stream)
        {
            return BitConverter.ToDouble(ReadBytes(stream, 8), 0);
        }

        /// <summary>
        /// Only the ticks are kept; the value reads back with Unspecified kind.
        /// </summary>
        public static void WriteDateTime(this Stream stream, DateTime value)
        {
            // Local and UTC times with the same ticks read back as equal values.
            stream.WriteInt64(value.Ticks);
        }

        public static DateTime ReadDateTime(this Stream stream)
        {
            return new DateTime(stream.ReadInt64());
        }

        public static void WriteGuid(this Stream stream, Guid value)
        {
            // ToByteArray and the byte-array Guid constructor use the same field order, so a Guid
            // reads back unchanged.
            stream.Write(value.ToByteArray(), 0, 16);
        }

        public static Guid ReadGuid(this Stream stream)
        {
            return new Guid(ReadBytes(stream, 16));
        }

        /// <summary>
        /// Characters outside ASCII are written as '?'; a null string throws.
        /// </summary>
        public static void WriteString(this Stream stream, string value)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(value);
            // The prefix counts bytes; ASCII has one byte per character, so it also counts
            // characters.
            stream.WriteInt32(bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static string ReadString(this Stream stream)
        {
            // One byte per character, so a prefix of 10 needs 10 bytes left.
            int length = ReadLength(stream, 1);
            return Encoding.ASCII.GetString(ReadBytes(stream, length));
        }

        public static void WriteByteArray(this Stream stream, byte[] value)
        {
            stream.WriteInt32(value.Length);
            stream.Write(value, 0, value.Length);
        }

        public static byte[] ReadByteArray(this Stream stream)
        {
            int length = ReadLength(stream, 1);
            return ReadBytes(stream, length);
        }

        public static void WriteDoubleArray(this Stream stream, double[] value)
        {
            stream.WriteInt32(value.Length);
            foreach (double item in value)
            {
                stream.WriteDouble(item);
            }
        }

        /// <summary>
        /// Writes only the first maxCount values (all of them when there are fewer).
        /// </summary>
        public static void WriteDoubleArray(this Stream stream, double[] value, int maxCount)
        {
            // For example, maxCount 3 over 5 values writes a prefix of 3 and 24 bytes of values.
            int count = Math.Min(maxCount, value.Length);
            stream.WriteInt32(count);
            for (int i = 0; i < count; i++)
            {
                stream.WriteDouble(value[i]);
            }
        }

        public static void WriteDoubleArray(this Stream stream, ICollection<double> values)
        {
            stream.WriteInt32(values.Count);
            foreach (double item in values)
            {
                stream.WriteDouble(item);
            }
        }

        public static double[] ReadDoubleArray(this Stream stream)
        {
            // 8 bytes per value, so a prefix of 1000 needs 8000 bytes left.
            int length = ReadLength(stream, 8);
            var result = new double[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = stream.ReadDouble();
            }

            return result;
        }

        public static void WriteLongArray(this Stream stream, long[] value)
        {
            stream.WriteInt32(value.Length);
            foreach (long item in value)
            {
                stream.WriteInt64(item);
            }
        }

        /// <summary>
        /// Writes only the first maxCount values (all of them when there are fewer).
        /// </summary>
        public static void WriteLongArray(this Stream stream, long[] value, int maxCount)
        {
            int count = Math.Min(maxCount, value.Length);
            stream.WriteInt32(count);
            for (int i = 0; i < count; i++)
            {
                stream.WriteInt64(value[i]);
            }
        }

        public static long[] ReadLongArray(this Stream stream)
        {
            int length = ReadLength(stream, 8);
            var result = new long[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = stream.ReadInt64();
            }

            return result;
        }

        public static void WriteStringList(this Stream stream, IList<string> value)
        {
            stream.WriteInt32(value.Count);
            foreach (string item in value)
            {
                stream.WriteString(item);
            }
        }

        public static List<string> ReadStringList(this Stream stream)
        {
            // Each string takes at least its own 4-byte prefix, so 4 is the smallest size an
            // element can have.
            int count = ReadLength(stream, 4);
            var result = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                result.Add(stream.ReadString());
            }

            return result;
        }

        public static void WriteUInt16List(this Stream stream, IList<ushort> value)
        {
            stream.WriteInt32(value.Count);
            foreach (ushort item in value)
            {
                stream.WriteUInt16(item);
            }
        }

        public static List<ushort> ReadUInt16List(this Stream stream)
        {
            int count = ReadLength(stream, 2);
            var result = new List<ushort>(count);
            for (int i = 0; i < count; i++)
            {
                result.Add(stream.ReadUInt16());
            }

            return result;
        }

        public static void WriteUInt32List(this Stream stream, IList<uint> value)
        {
            stream.WriteInt32(value.Count);
            foreach (uint item in value)
            {
                stream.WriteUInt32(item);
            }
        }

        public static List<uint> ReadUInt32List(this Stream stream)
        {
            int count = ReadLength(stream, 4);
            var result = new List<uint>(count);
            for (int i = 0; i < count; i++)
            {
                result.Add(stream.ReadUInt32());
            }

            return result;
        }

        public static void WriteStatus(this Stream stream, DataStatusType value)
        {
            stream.WriteByte((byte)value);
        }

        public static DataStatusType ReadStatus(this Stream stream)
        {
            // In an unchecked context, ReadByte's -1 at the end of the stream becomes 255 through
            // the byte cast instead of throwing.
            return (DataStatusType)(byte)stream.ReadByte();
        }

        public static void WriteStatusArray(this Stream stream, DataStatusType[] value)
        {
            stream.WriteInt32(value.Length);
            foreach (DataStatusType item in value)
            {
                stream.WriteByte((byte)item);
            }
        }

        /// <summary>
        /// Writes only the first maxCount values (all of them when there are fewer).
        /// </summary>
        public static void WriteStatusArray(this Stream stream, DataStatusType[] value, int maxCount)
        {
            int count = Math.Min(maxCount, value.Length);
            stream.WriteInt32(count);
            for (int i = 0; i < count; i++)
            {
                stream.WriteByte((byte)value[i]);
            }
        }

        public static DataStatusType[] ReadStatusArray(this Stream stream)
        {
            int length = ReadLength(stream, 1);
            var result = new DataStatusType[length];
            for (int i = 0; i < length; i++)
            {
                // At the end of the stream the same -1 becomes 255 here.
                result[i] = (DataStatusType)(byte)stream.ReadByte();
            }

            return result;
        }

        /// <summary>
        /// Reads a count prefix and rejects one that is negative or, on a seekable stream, larger
        /// than the bytes left for elements of the given size.
        /// </summary>
        private static int ReadLength(Stream stream, int elementSize)
        {
            int length = stream.ReadInt32();
            // Multiplied as long so that the size cannot wrap: 300,000,000 × 8 = 2,400,000,000 is
            // beyond int.MaxValue (2,147,483,647) and is rejected.
            long byteCount = (long)length * elementSize;
            // A stream that cannot seek gets only the sign and size checks; if it is too short,
            // ReadBytes throws instead.
            if (length < 0 || byteCount > int.MaxValue || (stream.CanSeek && byteCount > stream.Length - stream.Position))
            {
                throw new InvalidDataException("Length prefix exceeds the remaining stream data.");
            }

            return length;
        }

        /// <summary>
        /// Reads exactly count bytes; a stream that ends first throws EndOfStreamException.
        /// </summary>
        private static byte[] ReadBytes(Stream stream, int count)
        {
            // A count of 0 gives an empty array without reading.
            var buffer = new byte[count];
            // A single Read may return fewer bytes than asked, for example on a network stream;
            // ReadExactly keeps reading until count bytes have arrived.
            stream.ReadExactly(buffer, 0, count);
            return buffer;
        }
    }
}
