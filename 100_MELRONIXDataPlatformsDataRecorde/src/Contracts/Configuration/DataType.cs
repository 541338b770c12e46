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
        String
    }
}
