namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions
{
    /// <summary>
    /// Kinds of data a packet container carries; the names serve as container type names.
    /// </summary>
    public enum DataType
    {
        EventData,
        ErrorData,
        MarkerData,
        RawCanData
    }
}
