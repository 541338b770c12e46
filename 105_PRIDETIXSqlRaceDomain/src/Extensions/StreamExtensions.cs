/*
 * Extension methods that write and read primitive values, strings, arrays, lists, GUIDs, endpoints
 * and status codes on a Stream as a flat binary layout, each Read method undoing its matching
 * Write. Numbers go through BitConverter in the machine's native byte order, so writer and reader
 * must share the same endianness. Each variable-length value carries an Int32 count prefix, and
 * every reader of such a value checks that prefix through ReadLength before allocating a buffer.
 * No type or field names are stored, so a reader must call the Read methods in exactly the order
 * the writer called the Write methods.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using System.Text;
	using Enumerators;
	using DataStatusType = SELNEVO.Core.DataStatusType;

	internal static class StreamExtensions
    {
        public static void WriteInt16(this Stream stream, short value)
        {
            byte[] array = BitConverter.GetBytes(value);
            stream.Write(array, 0, array.Length);
        }

        public static void WriteBoolean(this Stream stream, bool value)
        {
            // Writes 1 for true and 0 for false; ReadBoolean turns any nonzero byte into true.
            stream.WriteByte(Convert.ToByte(value));
        }

        public static void WriteDouble(this Stream stream, double value)
        {
            byte[] array = BitConverter.GetBytes(value);
            stream.Write(array, 0, array.Length);
        }

        public static void WriteDateTime(this Stream stream, DateTime value)
        {
            // Only Ticks are stored, so DateTimeKind is lost: ReadDateTime returns a value of
            // Unspecified kind.
            stream.WriteInt64(value.Ticks);
        }

        public static short ReadInt16(this Stream stream)
        {
            byte[] buffer = new byte[2];
            // ReadExactly keeps reading until all requested bytes arrive and throws
            // EndOfStreamException if the stream ends first; a single Read call could return fewer
            // bytes.
            stream.ReadExactly(buffer, 0, 2);
            return BitConverter.ToInt16(buffer, 0);
        }

        public static void WriteUInt16(this Stream stream, UInt16 value)
        {
            var intBuffer = BitConverter.GetBytes(value);
            stream.Write(intBuffer, 0, intBuffer.Length);
        }

        public static UInt16 ReadUInt16(this Stream stream)
        {
            byte[] intBuffer = new byte[2];
            stream.ReadExactly(intBuffer, 0, 2);
            return BitConverter.ToUInt16(intBuffer, 0);
        }

        public static void WriteUInt32(this Stream stream, UInt32 value)
        {
            var intBuffer = BitConverter.GetBytes(value);
            stream.Write(intBuffer, 0, intBuffer.Length);
        }

        public static UInt32 ReadUInt32(this Stream stream)
        {
            byte[] intBuffer = new byte[4];
            stream.ReadExactly(intBuffer, 0, 4);
            return BitConverter.ToUInt32(intBuffer, 0);
        }

        public static void WriteInt32(this Stream stream, Int32 value)
        {
            var intBuffer = BitConverter.GetBytes(value);
            stream.Write(intBuffer, 0, intBuffer.Length);
        }

        public static Int32 ReadInt32(this Stream stream)
        {
            byte[] intBuffer = new byte[4];
            stream.ReadExactly(intBuffer, 0, 4);
            return BitConverter.ToInt32(intBuffer, 0);
        }

        public static void WriteUInt64(this Stream stream, UInt64 value)
        {
            var intBuffer = BitConverter.GetBytes(value);
            stream.Write(intBuffer, 0, intBuffer.Length);
        }

        public static UInt64 ReadUInt64(this Stream stream)
        {
            byte[] intBuffer = new byte[8];
            stream.ReadExactly(intBuffer, 0, 8);
            return BitConverter.ToUInt64(intBuffer, 0);
        }

        public static void WriteInt64(this Stream stream, Int64 value)
        {
            byte[] data = BitConverter.GetBytes(value);
            // The count 8 is the size of a long and equals data.Length.
            stream.Write(data, 0, 8);
        }

        public static Int64 ReadInt64(this Stream stream)
        {
            byte[] data = new byte[8];
            stream.ReadExactly(data, 0, 8);
            return BitConverter.ToInt64(data, 0);
        }

        public static Double ReadDouble(this Stream stream)
        {
            byte[] buffer = new byte[8];
            stream.ReadExactly(buffer, 0, buffer.Length);
            return BitConverter.ToDouble(buffer, 0);
        }

        public static bool ReadBoolean(this Stream stream)
        {
            return Convert.ToBoolean((byte)stream.ReadByte());
        }

        public static DateTime ReadDateTime(this Stream stream)
        {
            long timestamp = stream.ReadInt64();
            return new DateTime(timestamp);
        }

        public static void WriteString(this Stream stream, string value)
        {
            // ASCIIEncoding writes each character outside 0-127 as '?', so the prefix, which is
            // the byte count, equals the character count; a null value makes GetBytes throw.
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] serialisedString = encoding.GetBytes(value);
            stream.WriteInt32(serialisedString.Length);
            stream.Write(serialisedString, 0, serialisedString.Length);
        }

        /// <summary>
        /// Reads an element count and rejects it before any allocation: for example, a count of
        /// 1000 with elementSize 8 claims 8000 bytes, and a seekable stream with only 5000 bytes
        /// left throws InvalidDataException.
        /// </summary>
        private static int ReadLength(this Stream stream, int elementSize)
        {
            int length = stream.ReadInt32();
            // Multiplying as long catches large prefixes: 300,000,000 × 8 = 2,400,000,000 exceeds
            // Int32.MaxValue and is rejected instead of wrapping to a negative int.
            long byteCount = (long)length * elementSize;
            // On a non-seekable stream the remaining-bytes test is skipped, so only the sign and
            // the Int32 range are checked and a short stream fails later in ReadExactly.
            if (length < 0 || byteCount > Int32.MaxValue ||
                (stream.CanSeek && byteCount > stream.Length - stream.Position))
            {
                throw new InvalidDataException("Length prefix exceeds the remaining stream data.");
            }
            return length;
        }

        public static string ReadString(this Stream stream)
        {
            int length = stream.ReadLength(1);
            byte[] serialisedString = new byte[length];
            ASCIIEncoding encoding = new ASCIIEncoding();
            stream.ReadExactly(serialisedString, 0, length);
            return encoding.GetString(serialisedString);
        }

        public static void WriteDoubleArray(this Stream stream, Double[] value)
        {
            stream.WriteInt32(value.Length);
            byte[] buffer = new byte[value.Length * 8];
            // Buffer.BlockCopy copies the doubles' raw memory, giving the same 8-byte native-order
            // layout as WriteDouble, so ReadDoubleArray reads the output of every overload.
            Buffer.BlockCopy(value, 0, buffer, 0, buffer.Length);
            stream.Write(buffer, 0, buffer.Length);
        }

        public static void WriteDoubleArray(this Stream stream, Double[] value, Int32 maxCount)
        {
            // With maxCount 3 and a 10-element array, count is 3: the prefix says 3 and only the
            // first 24 bytes are copied.
            Int32 count = Math.Min(maxCount, value.Length);
            stream.WriteInt32(count);
            byte[] buffer = new byte[count * 8];
            Buffer.BlockCopy(value, 0, buffer, 0, buffer.Length);
            stream.Write(buffer, 0, buffer.Length);
        }

        public static void WriteDoubleArray(this Stream stream, ICollection<double> values)
        {
            stream.WriteInt32(values.Count);
            // Each double is written separately, producing the same count-then-8-bytes layout as
            // the array overloads.
            values.ForEach(x =>
                {
                    stream.WriteDouble(x);
                });
        }

        public static double[] ReadDoubleArray(this Stream stream)
        {
            int length = stream.ReadLength(8);
            // length * 8 cannot overflow because ReadLength(8) has already limited the byte count
            // to Int32.MaxValue.
            byte[] buffer = new byte[length * 8];
            stream.ReadExactly(buffer, 0, buffer.Length);
            Double[] result = new Double[length];
            Buffer.BlockCopy(buffer, 0, result, 0, buffer.Length);
            return result;
        }

        public static void WriteLongArray(this Stream stream, Int64[] value)
        {
            stream.WriteInt32(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                stream.WriteInt64(value[i]);
            }
        }

        public static void WriteLongArray(this Stream stream, Int64[] value, Int32 maxCount)
        {
            // The prefix holds the clamped count, so readers see only the first count values.
            Int32 count = Math.Min(maxCount, value.Length);
            stream.WriteInt32(count);
            for (int i = 0; i < count; i++)
            {
                stream.WriteInt64(value[i]);
            }
        }

        public static Int64[] ReadLongArray(this Stream stream)
        {
            int length = stream.ReadLength(8);
            Int64[] result = new Int64[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = stream.ReadInt64();
            }
            return result;
        }

        public static void WriteUInt32List(this Stream stream, IList<uint> value)
        {
            stream.WriteInt32(value.Count);
            for (int i = 0; i < value.Count; i++)
            {
                stream.WriteUInt32(value[i]);
            }
        }

        public static List<uint> ReadUInt32List(this Stream stream)
        {
            int length = stream.ReadLength(4);
            var result = new uint[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = stream.ReadUInt32();
            }
            return new List<uint>(result);
        }

        public static void WriteByteArray(this Stream stream, byte[] value)
        {
            stream.WriteInt32(value.Length);
            stream.Write(value, 0, value.Length);
        }

        public static byte[] ReadByteArray(this Stream stream)
        {
            int length = stream.ReadLength(1);
            byte[] result = new byte[length];
            stream.ReadExactly(result, 0, length);
            return result;
        }

        public static void WriteStatusArray(this Stream stream, DataStatusType[] value)
        {
            stream.WriteInt32(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                stream.WriteByte((byte)value[i]);
            }
        }

        /// <summary>
        /// Unlike the maxCount overloads, count is not clamped: it must not exceed value.Length, or
        /// the loop throws IndexOutOfRangeException after the prefix is already written.
        /// </summary>
        public static void WriteStatusArray(this Stream stream, DataStatusType[] value, Int32 count)
        {
            stream.WriteInt32(count);
            for (int i = 0; i < count; i++)
            {
                stream.WriteByte((byte)value[i]);
            }
        }

        public static DataStatusType[] ReadStatusArray(this Stream stream)
        {
            int length = stream.ReadLength(1);
            DataStatusType[] result = new DataStatusType[length];
            for (int i = 0; i < length; i++)
            {
                // Each status takes one byte, cast back through byte as the inverse of the cast
                // used when writing.
                result[i] = (DataStatusType)(byte)stream.ReadByte();
            }
            return result;
        }

		public static void WriteStatus(this Stream stream, DataStatusType value)
		{
			stream.WriteByte((byte)value);
		}

		public static DataStatusType ReadStatus(this Stream stream)
		{
			return (DataStatusType)(byte)stream.ReadByte();
		}

        public static void WriteGuid(this Stream stream, Guid value)
        {
            // ToByteArray yields exactly 16 bytes, which ReadGuid passes back to the Guid(byte[])
            // constructor.
            byte[] buffer = value.ToByteArray();
            stream.Write(buffer, 0, buffer.Length);
        }

        public static Guid ReadGuid(this Stream stream)
        {
            byte[] buffer = new byte[16];
            stream.ReadExactly(buffer, 0, 16);
            return new Guid(buffer);
        }

        public static IPEndPoint ReadIPEndPoint(this Stream stream)
        {
            string ipAddress = stream.ReadString();
            // The port is read even when the address is empty, so the stream stays aligned with
            // what WriteIPEndPoint wrote.
            Int32 port = stream.ReadInt32();

            IPEndPoint endpoint = null;
            if (!string.IsNullOrEmpty(ipAddress))
            {
                // IPAddress.Parse throws FormatException for text that is not a valid address.
                var ip = IPAddress.Parse(ipAddress);
                endpoint = new IPEndPoint(ip, port);
            }
            return endpoint;
        }

        public static void WriteIPEndPoint(this Stream stream, IPEndPoint value)
        {
            if (value != null)
            {
                stream.WriteString(value.Address.ToString());
                stream.WriteInt32(value.Port);
            }
            else
            {
                // A null endpoint is encoded as an empty address and port 0; ReadIPEndPoint maps
                // the empty address back to null.
                stream.WriteString(string.Empty);
                stream.WriteInt32(0);
            }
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
            // Each string takes at least its own 4-byte length prefix, so 4 bytes per element is
            // the least a count can claim; a count of 1000 needs at least 4000 remaining bytes on
            // a seekable stream.
            int count = ReadLength(stream, 4);
            var result = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                result.Add(stream.ReadString());
            }

            return result;
        }

        /// <summary>
        /// A presence flag, then the value when there is one.
        /// </summary>
        public static void WriteNullableInt64(this Stream stream, long? value)
        {
            stream.WriteBoolean(value.HasValue);
            if (value.HasValue)
            {
                stream.WriteInt64(value.Value);
            }
        }

        public static long? ReadNullableInt64(this Stream stream)
        {
            // The Int64 is read only when the flag byte is nonzero, matching the writer's 1 byte
            // for null and 9 bytes otherwise.
            return stream.ReadBoolean() ? stream.ReadInt64() : null;
        }
    }
}
