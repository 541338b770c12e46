namespace ZenteRix.Api.Core.Signals
{
    /// <summary>
    /// Handles the recorders' low disk space signal from the time it is created.
    /// </summary>
    public interface IRecorderLowDiskSpaceSignalHandler
    {
    }
}
