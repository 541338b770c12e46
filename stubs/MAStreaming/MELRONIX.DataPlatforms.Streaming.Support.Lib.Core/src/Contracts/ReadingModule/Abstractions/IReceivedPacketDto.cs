// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions
{
    public interface IReceivedPacketDto
    {
        string DataSource { get; }
        string SessionKey { get; }
        Packet Packet { get; }
        DateTime SubmitTime { get; }
        string Stream { get; }
    }
}
