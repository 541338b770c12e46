namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples
{
    /// <summary>
    /// Quality flag that each sample carries alongside its value.
    /// </summary>
    public enum DataStatus
    {
        Valid,
        Missing,
        Error
    }
}
