namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    /// <summary>
    /// Whether an error is current or only logged.
    /// </summary>
    public enum ErrorType
    {
        Current,
        Logged,
        // Names the stream reader (102) and the USB logger recorder (083) map their own values to.
        Information,
        Critical,
        Yellow,
        Red
    }
}
