namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    /// <summary>
    /// Whether an error is being raised or cleared.
    /// </summary>
    public enum ErrorStatus
    {
        Set,
        Cleared,
        // Names the stream reader (102) and the USB logger recorder (083) map their own values to.
        Active,
        Reset
    }
}
