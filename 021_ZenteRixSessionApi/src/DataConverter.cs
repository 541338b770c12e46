/*
 * Packs numeric values into raw bytes laid out as one configured DataType and ByteOrder. Each
 * typed ConvertValues overload hands its array to BitArrayToBytes, which calls ConvertValue for
 * each element. ConvertValue converts the value to the configured width through BitConverter, then
 * reverses the bytes when the requested order differs from the host's. The element width is fixed
 * at construction by DataOctets and sets both the output size and the stride.
 */
using System;

namespace ZenteRixSessionApi
{
    internal sealed class DataConverter
    {
        private readonly DataType dataType;
        private readonly ByteOrder byteOrder;
        private readonly int octets;

        public DataConverter(DataType dataType, ByteOrder byteOrder)
        {
            this.dataType = dataType;
            this.byteOrder = byteOrder;
            // Computing the width here makes an unsupported DataType throw at construction rather
            // than at the first conversion.
            this.octets = DataOctets(dataType);
        }

        public byte[] ConvertValues(sbyte[] values, int length)
        {
            // The lambda casts the boxed element back to its array type, so dynamic dispatch in
            // ConvertValue sees an sbyte rather than an object. The configured DataType, not the
            // array's element type, decides the output width.
            return BitArrayToBytes(values, length, x => this.ConvertValue((sbyte)x));
        }

        public byte[] ConvertValues(byte[] values, int length)
        {
            return BitArrayToBytes(values, length, x => this.ConvertValue((byte)x));
        }

        public byte[] ConvertValues(short[] values, int length)
        {
            return BitArrayToBytes(values, length, x => this.ConvertValue((short)x));
        }

        public byte[] ConvertValues(ushort[] values, int length)
        {
            return BitArrayToBytes(values, length, x => this.ConvertValue((ushort)x));
        }

        public byte[] ConvertValues(int[] values, int length)
        {
            return BitArrayToBytes(values, length, x => this.ConvertValue((int)x));
        }

        public byte[] ConvertValues(uint[] values, int length)
        {
            return BitArrayToBytes(values, length, x => this.ConvertValue((uint)x));
        }

        public byte[] ConvertValues(float[] values, int length)
        {
            return BitArrayToBytes(values, length, x => this.ConvertValue((float)x));
        }

        public byte[] ConvertValue(dynamic value)
        {
            // BitConvert returns a new array, so reversing it in place in ApplyByteOrder changes
            // exactly the array that is returned.
            dynamic bit_value = BitConvert(value);
            ApplyByteOrder(bit_value);
            return bit_value;
        }

        private byte[] BitConvert(dynamic value)
        {
            switch (dataType)
            {
                case DataType.Signed8Bit:
                    // Casting through sbyte keeps the two's-complement bit pattern, so -1 becomes
                    // 0xFF.
                    return new byte[] { (byte)(sbyte)value };
                case DataType.Unsigned8Bit:
                    return new byte[] { (byte)value };
                case DataType.Signed16Bit:
                    return BitConverter.GetBytes((short)value);
                case DataType.Unsigned16Bit:
                    return BitConverter.GetBytes((ushort)value);
                case DataType.Signed32Bit:
                    return BitConverter.GetBytes((int)value);
                case DataType.Unsigned32Bit:
                    return BitConverter.GetBytes((uint)value);
                case DataType.FloatingPoint32Bit:
                    return BitConverter.GetBytes((float)value);
                default:
                    throw new InvalidOperationException("Cannot convert data type to bytes: " + dataType.ToString());
            }
        }

        private void ApplyByteOrder(byte[] bytes)
        {
            // == binds tighter than ^, so the bytes are reversed only when the requested order and
            // the host order differ. Asking for BigEndian on a little-endian host gives false ^
            // true, which reverses.
            if (byteOrder == ByteOrder.LittleEndian ^ BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
        }

        public int Octets { get { return octets; } }

        private static int DataOctets(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Signed8Bit:
                case DataType.Unsigned8Bit:
                    return 1;
                case DataType.Signed16Bit:
                case DataType.Unsigned16Bit:
                    return 2;
                case DataType.Signed32Bit:
                case DataType.Unsigned32Bit:
                case DataType.FloatingPoint32Bit:
                    return 4;
                default:
                    throw new InvalidOperationException("Cannot convert data type to bytes: " + dataType.ToString());
            }
        }

        /// <summary>
        /// Converts the first <paramref name="length"/> values of an array into a packed array of bytes,
        /// taking <see cref="Octets"/> bytes per value.
        /// </summary>
        private byte[] BitArrayToBytes(Array array, int length, Func<dynamic, byte[]> bitConverter)
        {
            byte[] armor;
            int i;
            int baseIndex;
            byte[] value;
            // The output holds length elements of octets bytes each: with length 3 and a 16-bit
            // type it is 6 bytes, and element 1 lands at bytes 2 and 3. length must not exceed the
            // array's size, since GetValue throws past its end.
            armor = new byte[length * octets];
            baseIndex = 0; // Where are we in armor?
            for (i = 0; i < length; i++)
            {
                value = bitConverter(array.GetValue(i));
                // Blit it in.
                Array.Copy(value, 0, armor, baseIndex, octets);
                baseIndex += octets;
            }
            return armor;
        }
    }
}
