using System;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Turns the stored bytes of one sample into the parameter's raw value: integer samples are
    /// masked with the parameter's data bit mask and shifted by its bit shift, and are in error when
    /// any bit of the error mask is set. Floating point samples are read as they are.
    /// The default byte order reads the bytes as the writers store them (BitConverter order); the
    /// other order reverses each sample's bytes first.
    /// </summary>
    internal sealed class BitMasker
    {
        private readonly uint dataBitMask;
        private readonly ByteOrderType byteOrder;
        private readonly short bitShift;

        public BitMasker(uint dataBitMask, ByteOrderType byteOrder, short bitShift)
        {
            this.dataBitMask = dataBitMask;
            this.byteOrder = byteOrder;
            this.bitShift = bitShift;
        }

        /// <summary>
        /// Decodes the sample that starts at offset.
        /// </summary>
        public (double value, bool inError) DecodeSample(DataType dataType, byte[] data, int offset, uint errorMask)
        {
            var sampleBytes = GetSampleBytes(dataType, data, offset);

            switch (dataType)
            {
                case DataType.FloatingPoint32Bit:
                case DataType.TripleFloatingPoint32Bit:
                    return (BitConverter.ToSingle(sampleBytes, 0), false);
                case DataType.Double64Bit:
                    return (BitConverter.ToDouble(sampleBytes, 0), false);
            }

            uint raw;
            bool signed;
            switch (dataType)
            {
                case DataType.Unsigned8Bit:
                    raw = sampleBytes[0];
                    signed = false;
                    break;
                case DataType.Signed8Bit:
                    raw = sampleBytes[0];
                    signed = true;
                    break;
                case DataType.Unsigned16Bit:
                    raw = BitConverter.ToUInt16(sampleBytes, 0);
                    signed = false;
                    break;
                case DataType.Signed16Bit:
                    raw = BitConverter.ToUInt16(sampleBytes, 0);
                    signed = true;
                    break;
                case DataType.Unsigned32Bit:
                    raw = BitConverter.ToUInt32(sampleBytes, 0);
                    signed = false;
                    break;
                case DataType.Signed32Bit:
                    raw = BitConverter.ToUInt32(sampleBytes, 0);
                    signed = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataType), dataType, "Data type not supported");
            }

            var inError = (raw & errorMask) != 0;
            var sizeInBits = sampleBytes.Length * 8;
            // A zero mask would drop every bit, so it stands for no mask.
            var mask = dataBitMask == 0 ? uint.MaxValue : dataBitMask;
            var masked = raw & mask;
            var shifted = bitShift >= 0 ? masked >> bitShift : masked << -bitShift;

            if (!signed)
            {
                return (shifted, inError);
            }

            // Signed samples keep the sign of their stored width.
            var signBit = 1u << (sizeInBits - 1);
            var widthMask = sizeInBits == 32 ? uint.MaxValue : (1u << sizeInBits) - 1;
            shifted &= widthMask;
            long value = (shifted & signBit) != 0 ? shifted - (1L << sizeInBits) : shifted;
            return (value, inError);
        }

        private byte[] GetSampleBytes(DataType dataType, byte[] data, int offset)
        {
            var size = dataType == DataType.TripleFloatingPoint32Bit ? 4 : Utilities.CalculateSampleSizeInBytesForDataType(dataType);
            var sampleBytes = new byte[size];
            Array.Copy(data, offset, sampleBytes, 0, size);
            if (byteOrder != default(ByteOrderType))
            {
                Array.Reverse(sampleBytes);
            }

            return sampleBytes;
        }
    }
}
