/*
 * Maps a session start DTO to a SessionStartMessage that carries only its data source and session
 * key plus the fixed origin string; no other DTO fields are read.
 */
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Factories;

using DataPlatforms.DataRecorder.Core.Contracts;

internal class SessionStartPacketContainerFactory : IPacketContainerFactory<SessionStartDto>
{
    public IPacketContainer Create(SessionStartDto sessionStart)
    {
        return new SessionStartMessage(sessionStart.DataSource, sessionStart.SessionKey,
            "USBLogger");
    }
}
