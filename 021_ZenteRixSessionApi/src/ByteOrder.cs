namespace ZenteRixSessionApi
{
    /// <summary>
    /// The possible byte order of a parameter 
    /// </summary>
    public enum ByteOrder : int
    {
        /// <summary>
        /// Byte order: big endian
        /// </summary>
        BigEndian = 0,

        /// <summary>
        /// Byte order: little endian
        /// </summary>
        LittleEndian = 1 // default
    }
}
