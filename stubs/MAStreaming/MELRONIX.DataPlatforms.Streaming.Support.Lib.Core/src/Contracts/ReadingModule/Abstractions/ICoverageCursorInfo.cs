// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions
{
    /// <summary>
    /// Time up to which the session's data has been read.
    /// </summary>
    public interface ICoverageCursorInfo
    {
        ulong CoverageCursorTime { get; }
        string SessionKey { get; }
        string DataSource { get; }
    }
}
