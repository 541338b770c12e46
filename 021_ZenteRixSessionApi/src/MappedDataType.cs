namespace ZenteRixSessionApi
{
    /// <summary>
    /// The possible mapped data types
    /// </summary>
    internal enum MappedDataType : int
    {
        /// <summary>
        /// Unsigned 8-bit integer data type ranges from 0 to 255
        /// </summary>
        Unsigned8Bit = 0,

        /// <summary>
        /// Signed 8-bit integer data type ranges from -128 to 127
        /// </summary>
        Signed8Bit = 1,

        /// <summary>
        /// Unsigned 16-bit integer data type ranges from 0 to 65,535
        /// </summary>
        Unsigned16Bit = 2,

        /// <summary>
        /// Signed 16-bit integer data type ranges from -32.768 to 32,767
        /// </summary>
        Signed16Bit = 3,

        /// <summary>
        /// Unsigned 32-bit integer data type from 0 to 4,294,967,295
        /// </summary>
        Unsigned32Bit = 4,

        /// <summary>
        /// Signed 32-bit integer data type ranges from -2,147,483,648 to 2,147,483,647
        /// </summary>
        Signed32Bit = 5,

        /// <summary>
        /// Floating point data type ranges from ±1.18 × 10-38 to ±3.4 × 1038 with at least 6 significant digits
        /// </summary>
        FloatingPoint32Bit = 6,

        /// <summary>
        /// Unknown 
        /// </summary>
        Unknown = 255
    }
}
