/*
 * Turns a lap packet into a marker record for the recorder, so each lap shows up as a named marker
 * in the session's packet container.
 */
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Factories;

internal sealed class LapDataPacketContainerFactory : IPacketContainerFactory<LapPacketDto>
{
    public IPacketContainer Create(LapPacketDto packet)
    {
        // The lap number fills both text labels, so lap 3 gives "Lap 3" twice. The trigger source
        // is stored through its ToString text, and the last argument is always 0.
        var lapData = new MarkerData(packet.TimeSinceEpoch, $"Lap {packet.Number}", "Lap Trigger", $"Lap {packet.Number}", packet.TriggerSource.ToString(), packet.Number, 0);
        return new PacketContainer<MarkerData>(packet.DataSource, packet.SessionKey, nameof(DataType.MarkerData), lapData, "USBLogger");
    }
}
