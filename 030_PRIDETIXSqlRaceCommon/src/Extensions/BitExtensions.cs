namespace PRIDETIX.SqlRace.Common.Extensions
{
    internal static class BitExtensions
    {
        /// <summary>
        /// Selects the bits from a field by specifying the length of those bits and the offset (valueing from the 
        /// start of the field). This maybe be used to select all of the bits of interest.
        /// </summary>
        public static ushort Bits(this ushort value, int bitLength, int startBit)
        {
            // Example: value 0xB6 (1011 0110), bitLength 3, startBit 2 gives (0xB6 >> 2) & 0b111 =
            // 0b101 = 5.
            int mask = (1 << bitLength) - 1;
            return (ushort) ((value >> startBit) & mask);
        }

        /// <summary>
        /// An overload of the Bits method which select a number of bits starting from the 0 bit. This may be used
        /// to get the "mode" and "command" fields of headers.
        /// </summary>
        public static ushort Bits(this ushort value, int bitLength)
        {
            // Same as Bits(value, bitLength, 0); for example, 0xB6 with bitLength 4 gives 6.
            int mask = (1 << bitLength) - 1;
            return (ushort) (value & mask);
        }
    }
}
