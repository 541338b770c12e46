/*
 * Contract for a handler of received packets that can be started and stopped. It raises events,
 * naming the data source and session key, when catch-up begins and when it finishes.
 */
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

internal interface ICatchUpPacketReader : IHandler<IReceivedPacketDto>
{
    event EventHandler<CatchUpInfoEventArgs> CatchUpCompleted;
    event EventHandler<CatchUpInfoEventArgs> CatchUpStarted;

    bool IsStarted { get; }
    void Start();
    void Stop();
}
