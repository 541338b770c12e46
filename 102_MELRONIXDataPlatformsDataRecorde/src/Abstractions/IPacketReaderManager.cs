/*
 * Contract for a service that creates, starts and stops packet readers by data source, session key
 * and session type. It reports stream starts, stream completions and coverage cursor updates
 * through events.
 */
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

internal interface IPacketReaderManager : IStreamApiReaderModuleService
{
    event EventHandler<IStreamInfo> StreamReadingStarted;
    event EventHandler<IStreamInfo> StreamReadingCompleted;
    event EventHandler<ICoverageCursorInfo> CoverageCursorUpdated;

    bool CheckAllStreamsAreClosed(string sessionKey);

    void CreatePacketReader(string dataSource, string sessionKey, string sessionType);

    bool TryStartPacketReader(string dataSource, string sessionKey, string sessionType);

    void StopPacketReader(string dataSource, string sessionKey, string sessionType);
}
