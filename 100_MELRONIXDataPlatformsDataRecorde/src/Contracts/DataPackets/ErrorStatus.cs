namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    /// <summary>
    /// Whether an error is being raised or cleared.
    /// </summary>
    public enum ErrorStatus
    {
        Set,
        Cleared
    }
}
