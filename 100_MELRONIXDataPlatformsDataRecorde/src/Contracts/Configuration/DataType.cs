namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration
{
    /// <summary>
    /// Numeric storage types of a parameter, plus String.
    /// </summary>
    public enum DataType
    {
        Double,
        Float,
        UInt32,
        Int32,
        UInt16,
        Int16,
        UInt8,
        Int8,
        String,
        // Names the stream reader (102) and the USB logger recorder (083) map their own values to.
        Bit,
        Char,
        Short,
        Long,
        LongLong,
        UnsignedChar,
        UnsignedShort,
        UnsignedLong,
        DateTime
    }
}
