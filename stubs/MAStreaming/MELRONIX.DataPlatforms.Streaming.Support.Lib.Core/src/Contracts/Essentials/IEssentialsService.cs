// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.Essentials
{
    /// <summary>
    /// Reads the essential packets of a session (configuration, markers), from its start.
    /// </summary>
    public interface IEssentialsService : IDisposable
    {
        void AddHandler(IHandler<IReceivedPacketDto> handler);
        void RemoveHandler(IHandler<IReceivedPacketDto> handler);
        void Initialise();
        void Start();
        void Stop();
    }
}
