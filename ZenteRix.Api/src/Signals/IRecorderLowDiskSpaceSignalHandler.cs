namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Handles <see cref="RecorderLowDiskSpace"/> from the time it is created.
    /// </summary>
    public interface IRecorderLowDiskSpaceSignalHandler
    {
    }
}
