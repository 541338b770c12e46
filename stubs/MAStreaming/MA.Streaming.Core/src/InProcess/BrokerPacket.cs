// Stand-in part of the stream broker (MA.Streaming.Core): a packet as the in-process broker stores it.
using System;
using MA.Streaming.OpenData;

namespace MA.Streaming.Core.InProcess
{
    /// <summary>
    /// A packet published to a stream of a session, with the time the broker took it.
    /// </summary>
    public class BrokerPacket
    {
        public BrokerPacket(string dataSource, string sessionKey, string stream, Packet packet, DateTime submitTime)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            Stream = stream;
            Packet = packet;
            SubmitTime = submitTime;
        }

        public string DataSource { get; }
        public string SessionKey { get; }
        public string Stream { get; }
        public Packet Packet { get; }
        public DateTime SubmitTime { get; }
    }
}
