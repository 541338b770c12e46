namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples
{
    /// <summary>
    /// Quality flag that each sample carries alongside its value.
    /// </summary>
    public enum DataStatus
    {
        Valid,
        Missing,
        Error,
        // Names the stream reader (102) and the USB logger recorder (083) map their own values to.
        Suspect,
        Invalid,
        Ok
    }
}
