// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions
{
    public interface IStreamInfo
    {
        string DataSource { get; }
        string SessionKey { get; }
        string Stream { get; }
    }
}
