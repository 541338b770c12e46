/*
 * Packs a window of double values into a byte buffer laid out for one sample data type.
 * ConvertDoubleArrayToByteArray first asks GetDataTypeAndSampleSizeInBytes for the sample width
 * and sizes the buffer from it. It then converts each value to the target numeric type and copies
 * that many bytes into consecutive slots. Any type outside the eight handled cases throws
 * ArgumentException.
 */
using PRIDETIX.SqlRace.Enumerators;
using System;

namespace PRIDETIX.SqlRace.Matlab.Extensions
{
    internal static class ArrayConversion
    {
        /// <summary>
        /// Reads doubleData[offset] through doubleData[offset + size - 1], so the source must hold
        /// offset + size values or indexing throws. A size of 0 returns an empty array.
        /// </summary>
        public static byte[] ConvertDoubleArrayToByteArray(this double[] doubleData, int size, DataType sqlRaceDataType, int offset = 0)
        {
            GetDataTypeAndSampleSizeInBytes(sqlRaceDataType, out var sampleSizeInBytes, out var dataType);

            // Output length is width times count; for example 3 Signed16Bit samples need 2 * 3 = 6
            // bytes.
            byte[] newDataArray = new byte[sampleSizeInBytes * size];
            // Write position in the output, advanced by one sample width after each copy.
            var timesCopied = 0;

            switch (sqlRaceDataType)
            {
                //double
                case DataType.Double64Bit:
                    for (var i = offset; i < offset + size; i++)
                    {
                        // BitConverter writes bytes in the machine's byte order, so the buffer
                        // follows that order.
                        Buffer.BlockCopy(BitConverter.GetBytes(doubleData[i]), 0, newDataArray, timesCopied, sampleSizeInBytes);

                        timesCopied = timesCopied + sampleSizeInBytes;
                    }
                    break;
                //float
                case DataType.FloatingPoint32Bit:
                    for (var i = offset; i < offset + size; i++)
                    {
                        Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToSingle(doubleData[i])), 0, newDataArray, timesCopied, sampleSizeInBytes);

                        timesCopied = timesCopied + sampleSizeInBytes;
                    }
                    break;
                //int
                case DataType.Signed32Bit:
                    for (var i = offset; i < offset + size; i++)
                    {
                        // Convert.ToInt32 rounds to the nearest integer with ties to even (2.5
                        // gives 2, 3.5 gives 4) and throws OverflowException when the value is out
                        // of range; the 16-bit and 8-bit cases behave the same way for their
                        // ranges.
                        Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToInt32(doubleData[i])), 0, newDataArray, timesCopied, sampleSizeInBytes);

                        timesCopied = timesCopied + sampleSizeInBytes;
                    }
                    break;
                //uint
                case DataType.Unsigned32Bit:
                    for (var i = offset; i < offset + size; i++)
                    {
                        // The absolute value is taken before converting, so -3.0 is stored as 3
                        // instead of throwing.
                        Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToUInt32(Math.Abs(doubleData[i]))), 0, newDataArray, timesCopied, sampleSizeInBytes);

                        timesCopied = timesCopied + sampleSizeInBytes;
                    }
                    break;
                //short
                case DataType.Signed16Bit:
                    for (var i = offset; i < offset + size; i++)
                    {
                        Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToInt16(doubleData[i])), 0, newDataArray, timesCopied, sampleSizeInBytes);

                        timesCopied = timesCopied + sampleSizeInBytes;
                    }
                    break;
                //ushort
                case DataType.Unsigned16Bit:
                    for (var i = offset; i < offset + size; i++)
                    {
                        Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToUInt16(Math.Abs(doubleData[i]))), 0, newDataArray, timesCopied, sampleSizeInBytes);

                        timesCopied = timesCopied + sampleSizeInBytes;
                    }
                    break;
                //sbyte
                case DataType.Signed8Bit:
                    for (var i = offset; i < offset + size; i++)
                    {
                        // The sbyte is widened to a 2-byte short, but only the first byte is
                        // copied. On a little-endian machine this is the low byte, so -1 becomes
                        // FF FF and FF is kept.
                        Buffer.BlockCopy(BitConverter.GetBytes((Int16)Convert.ToSByte(doubleData[i])), 0, newDataArray, timesCopied, sampleSizeInBytes);

                        timesCopied = timesCopied + sampleSizeInBytes;
                    }
                    break;
                //byte
                case DataType.Unsigned8Bit:
                    for (var i = offset; i < offset + size; i++)
                    {
                        // As with the signed case, two bytes are produced and only the first is
                        // copied.
                        Buffer.BlockCopy(BitConverter.GetBytes((UInt16)Convert.ToByte(Math.Abs(doubleData[i]))), 0, newDataArray, timesCopied, sampleSizeInBytes);

                        timesCopied = timesCopied + sampleSizeInBytes;
                    }
                    break;
                default:
                    throw new ArgumentException($"Unsupported DataType {sqlRaceDataType}", nameof(sqlRaceDataType));
            }

            return newDataArray;
        }

        /// <summary>
        /// Maps each handled data type to its width in bytes and its .NET type. An unhandled type
        /// throws here, before any output buffer is allocated.
        /// </summary>
        private static void GetDataTypeAndSampleSizeInBytes(DataType sqlRaceDataType, out int sampleSizeInBytes, out Type dataType)
        {
            switch (sqlRaceDataType)
            {
                case DataType.Double64Bit:
                    sampleSizeInBytes = 8;
                    dataType = typeof(double);
                    break;
                case DataType.FloatingPoint32Bit:
                    sampleSizeInBytes = 4;
                    dataType = typeof(float);
                    break;
                case DataType.Signed32Bit:
                    sampleSizeInBytes = 4;
                    dataType = typeof(int);
                    break;
                case DataType.Unsigned32Bit:
                    sampleSizeInBytes = 4;
                    dataType = typeof(uint);
                    break;
                case DataType.Signed16Bit:
                    sampleSizeInBytes = 2;
                    dataType = typeof(short);
                    break;
                case DataType.Unsigned16Bit:
                    sampleSizeInBytes = 2;
                    dataType = typeof(ushort);
                    break;
                case DataType.Signed8Bit:
                    sampleSizeInBytes = 1;
                    dataType = typeof(sbyte);
                    break;
                case DataType.Unsigned8Bit:
                    sampleSizeInBytes = 1;
                    dataType = typeof(byte);
                    break;
                default:
                    throw new ArgumentException($"Unsupported DataType {sqlRaceDataType}", nameof(sqlRaceDataType));
            }
        }
    }
}
