// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;
using MA.Streaming.OpenData;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule
{
    public class ReceivedPacketDto : IReceivedPacketDto
    {
        public ReceivedPacketDto(string dataSource, string sessionKey, Packet packet, DateTime submitTime, string stream)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            Packet = packet;
            SubmitTime = submitTime;
            Stream = stream;
        }

        public string DataSource { get; }
        public string SessionKey { get; }
        public Packet Packet { get; }
        public DateTime SubmitTime { get; }
        public string Stream { get; }
    }
}
