/*
 * Reads and writes numbers, strings and arrays on a Stream in the layout MetricsSerializer uses:
 * numbers as BitConverter bytes in the machine's byte order, and each string or array preceded by
 * an Int32 count. Reads go through ReadFromStream, which loops until the buffer is full or the
 * stream ends, leaving any unread bytes zero. Counts are read through ReadCount, which rejects
 * negative counts and counts whose elements cannot fit in the bytes left. It throws
 * InvalidDataException, which MetricsListener catches to drop a malformed datagram.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;


namespace PRIDETIX.OCS.Metrics
{
    static class StreamExtensions
    {
        // Helpers
        public static void WriteDouble(this Stream stream, double value)
        {
            // Eight bytes in the machine's byte order, matching what ReadDoubleArray's block copy
            // expects.
            var data = System.BitConverter.GetBytes(value);
            stream.Write(data, 0, data.Length);
        }

        public static void WriteInt32(this Stream stream, int value)
        {
            var data = System.BitConverter.GetBytes(value);
            stream.Write(data, 0, data.Length);
        }

        public static int ReadInt32(this Stream stream)
        {
            var buf = new byte[4];

            ReadFromStream(stream, buf);

            return System.BitConverter.ToInt32(buf, 0);
        }
        //-------------------------------------------------------
        public static void WriteInt64(this Stream stream, long value)
        {
            var data = System.BitConverter.GetBytes(value);
            stream.Write(data, 0, 8);
        }

        public static long ReadInt64(this Stream stream)
        {
            var buf = new byte[8];
            ReadFromStream(stream, buf);
            return System.BitConverter.ToInt64(buf, 0);
        }

        //-------------------------------------------------------
        public static void WriteString(this Stream stream, string value)
        {
            // ASCIIEncoding replaces characters outside ASCII with '?', and the prefix written is
            // the encoded byte count.
            var strdata = new ASCIIEncoding().GetBytes(value);
            WriteInt32(stream, strdata.Length);
            stream.Write(strdata, 0, strdata.Length);
        }

        public static string ReadString(this Stream stream)
        {
            // Element size 1, since each ASCII character is one byte.
            var data = new byte[ReadCount(stream, 1)];
            var encoding = new ASCIIEncoding();
            ReadFromStream(stream, data);
            return encoding.GetString(data);
        }

        //-------------------------------------------------------
        public static void WriteDoubleArray(this Stream stream, ICollection<double> values)
        {
            WriteInt32(stream, values.Count);
            foreach (var value in values)
            {
                WriteDouble(stream, value);
            }
        }

        public static ICollection<double> ReadDoubleArray(this Stream stream)
        {
            var number = ReadCount(stream, 8);
            // For example a count of 3 reads 24 bytes, and BlockCopy turns them into 3 doubles in
            // machine byte order.
            var doubleBytes = new byte[number * 8];
            ReadFromStream(stream, doubleBytes);
            var doubles = new double[number];
            System.Buffer.BlockCopy(doubleBytes, 0, doubles, 0, doubleBytes.Length);
            return doubles.ToList();
        }
        //-------------------------------------------------------
        public static void WriteLongArray(this Stream stream, ICollection<long> values)
        {
            WriteInt32(stream, values.Count);

            // As we have no idea which platforms we could be running on and whether the endianess for longs will be the same
            // we will go the slow route. See http://stackoverflow.com/questions/9439526/why-is-system-bitconverter-littleendian-always-true
            foreach (var value in values)
            {
                WriteInt64(stream, value);
            }
        }

        public static ICollection<long> ReadLongArray(this Stream stream)
        {
            // Each long takes 8 bytes, so the count is bounded by the remaining bytes divided by
            // 8.
            var number = ReadCount(stream, 8);
            var result = new long[number];
            for (int i = 0; i < number; i++)
            {
                result[i] = ReadInt64(stream);
            }
            return result.ToList();
        }
        //-------------------------------------------------------
        public static void WriteStringList(this Stream stream, IList<string> value)
        {
            WriteInt32(stream, value.Count);
            for (int i = 0; i < value.Count; i++)
            {
                WriteString(stream, value[i]);
            }
        }

        public static List<string> ReadStringList(this Stream stream)
        {
            // Each string takes at least its 4-byte length prefix, so the count is bounded by the
            // remaining bytes divided by 4.
            int count = ReadCount(stream, 4);
            var result = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                result.Add(ReadString(stream));
            }
            return result;
        }
        //-------------------------------------------------------
        public static void WriteByteArray(this Stream stream, byte[] value)
        {
            WriteInt32(stream, value.Length);
            stream.Write(value, 0, value.Length);
        }

        public static byte[] ReadByteArray(this Stream stream)
        {
            var result = new byte[ReadCount(stream, 1)];
            ReadFromStream(stream, result);
            return result;
        }
        //-------------------------------------------------------
        private static int ReadCount(Stream stream, int elementSize)
        {
            var count = ReadInt32(stream);
            // With 20 bytes left and element size 8, at most 2 elements are allowed and a count of
            // 3 throws. Length and Position require a stream that supports seeking, such as the
            // MemoryStream used here.
            if (count < 0 || count > (stream.Length - stream.Position) / elementSize)
                throw new InvalidDataException("Length prefix exceeds the remaining data.");
            return count;
        }
        //-------------------------------------------------------
        static void ReadFromStream(Stream stream, byte[] buffer)
        {
            int bufferPosition = 0;

            while (bufferPosition < buffer.Length)
            {
                int read = stream.Read(buffer, bufferPosition, buffer.Length - bufferPosition);
                // A zero read means the stream has ended; the rest of the buffer stays zero, so an
                // Int32 read with no bytes left returns 0.
                if (read == 0)
                    break;

                bufferPosition += read;
            }
        }
    }
}
