using Google.Protobuf;

namespace SELNEVO.FFC
{
    /// <summary>
    /// Extra utility methods on <see cref="ByteString"/>.
    /// </summary>
    public static class ByteStringExtensions
    {
        /// <summary>
        /// Convert a byte string to a hex string.
        /// </summary>
        /// <param name="bytes">The byte string.</param>
        /// <returns>A hex representation of the byte string.</returns>
        public static string ToHex(this ByteString bytes)
        {
            // Two characters per byte; an empty ByteString gives an empty string.
            char[] nibbles = new char[bytes.Length * 2];
            for (int k = 0; k < bytes.Length; k++)
            {
                byte b = bytes[k];

                byte hh = (byte)(b >> 4);
                // Adding 87 maps nibble values 10 to 15 onto 'a' to 'f', giving lowercase hex.
                nibbles[k * 2] = hh > '\x9' ? (char)(hh + 87) : (char)(hh + '0');

                hh = (byte)(b & 0x0F);
                nibbles[k * 2 + 1] = hh > '\x9' ? (char)(hh + 87) : (char)(hh + '0');
            }

            return new string(nibbles);
        }
    }
}
