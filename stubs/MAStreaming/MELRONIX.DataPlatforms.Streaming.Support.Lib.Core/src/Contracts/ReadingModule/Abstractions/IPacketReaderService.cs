// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions
{
    /// <summary>
    /// Reads a session's packets and hands each to every added handler.
    /// </summary>
    public interface IPacketReaderService : IDisposable
    {
        event EventHandler<IStreamInfo> StreamReadingStarted;
        event EventHandler<IStreamInfo> StreamReadingCompleted;
        event EventHandler<ICoverageCursorInfo> CoverageCursorReceived;
        event EventHandler<ISessionInfo> SessionReadingCompleted;

        void AddHandler(IHandler<IReceivedPacketDto> handler);
        void RemoveHandler(IHandler<IReceivedPacketDto> handler);
        void Initialise();
        void Start();
        void Stop();
    }
}
