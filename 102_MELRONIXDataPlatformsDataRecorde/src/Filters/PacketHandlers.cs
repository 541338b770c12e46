using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Filters;

/// <summary>
/// Hands each packet to each of its handlers, in the order given.
/// </summary>
internal class PacketHandlers : IHandler<IReceivedPacketDto>
{
    private readonly IHandler<IReceivedPacketDto>[] handlers;

    public PacketHandlers(params IHandler<IReceivedPacketDto>[] handlers)
    {
        this.handlers = handlers;
    }

    public void Handle(IReceivedPacketDto obj)
    {
        foreach (var handler in handlers)
        {
            handler.Handle(obj);
        }
    }
}
