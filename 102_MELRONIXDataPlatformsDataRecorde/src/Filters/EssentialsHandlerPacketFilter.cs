/*
 * Sits in front of another packet handler and forwards every received packet except stream-started
 * and stream-stopped packets, which it drops without any notice.
 */
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Constants;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Filters;

internal class EssentialsHandlerPacketFilter : IHandler<IReceivedPacketDto>
{
    private readonly IHandler<IReceivedPacketDto> dataFeeder;

    public EssentialsHandlerPacketFilter(IHandler<IReceivedPacketDto> dataFeeder)
    {
        this.dataFeeder = dataFeeder;
    }

    public void Handle(IReceivedPacketDto obj)
    {
        // The check compares the packet type against the two constants. Any other type, including
        // types this filter has no rule for, is passed on.
        if (obj.Packet.Type == PacketTypeConstants.StreamStartedType || obj.Packet.Type == PacketTypeConstants.StreamStoppedType)
        {
            return;
        }

        dataFeeder.Handle(obj);
    }
}
