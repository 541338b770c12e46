/*
 * Sits in front of another packet handler and forwards every received packet except configuration
 * and marker packets, which it drops without any notice.
 */
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Constants;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Filters;

internal class MainHandlerPacketFilter : IHandler<IReceivedPacketDto>
{

    private readonly IHandler<IReceivedPacketDto> dataFeeder;

    public MainHandlerPacketFilter(IHandler<IReceivedPacketDto> dataFeeder)
    {
        this.dataFeeder = dataFeeder;
    }

    public void Handle(IReceivedPacketDto obj)
    {
        // The check compares the packet type against the two constants. Any other type is passed
        // on unchanged.
        if (obj.Packet.Type == PacketTypeConstants.ConfigurationType || obj.Packet.Type == PacketTypeConstants.MarkerType)
        {
            return;
        }

        dataFeeder.Handle(obj);
    }
}
