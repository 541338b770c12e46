namespace SELNEVO.Configuration
{
    /// <summary>
    /// Defines the these different ways to order a byte oriented data value.
    /// </summary>
    public enum ByteOrder : byte
    {
        /// <summary>
        /// The big-endian byte order. For bit IO, the first bit is taken from the left side
        /// of the value.
        /// </summary>
        BigEndian = 0,

        /// <summary>
        /// The little-endian byte order. For bit IO, the first bit is taken from the right side
        /// of the value.
        /// </summary>
        LittleEndian = 1
    }
}
