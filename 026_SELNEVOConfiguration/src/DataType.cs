namespace SELNEVO.Configuration
{
    /// <summary>
    /// Defines the different data types that can be read from or written to a channel.
    /// </summary>
    /// <remarks>
    /// Additional information: This is a 'flat' structure, so if there being handed one complex
    /// block of data, the dynamic access object can be though of as a structure that has a series
    /// of fields, each of which are one of those types. Currently, these fields must end on
    /// byte boundaries within the structure.
    /// </remarks>
    public enum DataType : byte
    {
        /// <summary>
        /// Defines this as an unsigned 8 bit integer.
        /// </summary>
        Unsigned8Bit = 0,

        /// <summary>
        /// Defines this as a signed 8 bit integer.
        /// </summary>
        Signed8Bit = 1,

        /// <summary>
        /// Defines this as an unsigned 16 bit integer.
        /// </summary>
        Unsigned16Bit = 2,

        /// <summary>
        /// Defines this as a signed 16 bit integer.
        /// </summary>
        Signed16Bit = 3,

        /// <summary>
        /// Defines this as an unsigned 32 bit integer.
        /// </summary>
        Unsigned32Bit = 4,

        /// <summary>
        /// Defines this as a signed 32 bit integer.
        /// </summary>
        Signed32Bit = 5,

        /// <summary>
        /// Defines this as a 32 bit floating point value.
        /// </summary>
        FloatingPoint32Bit = 6,

        /// <summary>
        /// Defines this as a 96 bit floating point value. While this does not represent a physical type
        /// when a field access object is used, this is representative of an attitude quaternion data type
        /// or an x, y, z vector type that is commonly used for creating Conversions and Conditions.
        /// Note: The Configuration Editor only supports this on the FDL# and CSharp script or function types.
        /// </summary>
        TripleFloatingPoint32Bit = 7,

        /// <summary>
        /// Defines this as a 64 bit floating point value. While this does not represent a physical type
        /// when a field access object is used this is representative of an angular rate data type that
        /// is commonly used with Conversions and Conditions.
        /// </summary>
        Double64Bit = 8
    }
}
