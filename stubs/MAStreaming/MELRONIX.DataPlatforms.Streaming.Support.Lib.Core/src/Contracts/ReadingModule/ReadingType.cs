// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule
{
    /// <summary>
    /// Auto reads what the session holds and then follows it live.
    /// </summary>
    public enum ReadingType
    {
        Auto
    }
}
