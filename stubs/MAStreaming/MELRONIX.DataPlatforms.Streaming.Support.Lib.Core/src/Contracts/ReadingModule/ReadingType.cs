// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule
{
    /// <summary>
    /// Auto reads what the session holds and then live; Live only what arrives from now on.
    /// </summary>
    public enum ReadingType
    {
        Auto,
        Live
    }
}
