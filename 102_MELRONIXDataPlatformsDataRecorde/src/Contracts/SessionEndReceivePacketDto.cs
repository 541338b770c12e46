/*
 * Received-packet DTO marking the end of a session. It carries an empty Packet, the current UTC
 * time and an empty stream name.
 */
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;

public class SessionEndReceivePacketDto : ReceivedPacketDto
{
    public SessionEndReceivePacketDto(string dataSource, string sessionKey) : base(dataSource, sessionKey, new Packet(), DateTime.UtcNow, string.Empty)
    {
    }
}
