/*
 * Received-packet DTO marking the start of a session on the given stream. It carries an empty
 * Packet stamped with the current UTC time.
 */
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;

public class SessionStartReceivePacketDto : ReceivedPacketDto
{
    public SessionStartReceivePacketDto(string dataSource, string sessionKey, string stream) : base(dataSource, sessionKey, new Packet(), DateTime.UtcNow, stream)
    {
    }
}
