namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    /// <summary>
    /// Whether an error is current or only logged.
    /// </summary>
    public enum ErrorType
    {
        Current,
        Logged
    }
}
