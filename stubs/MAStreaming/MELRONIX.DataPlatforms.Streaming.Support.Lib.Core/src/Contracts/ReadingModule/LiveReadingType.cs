// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule
{
    /// <summary>
    /// ReadingModeLive follows the session as it is written; PeriodicCatchup replays it from the
    /// start.
    /// </summary>
    public enum LiveReadingType
    {
        ReadingModeLive,
        PeriodicCatchup
    }
}
