/*
 * Holds the three packet handlers given at construction and returns the same instances from
 * read-only properties. SessionPacketReaderContainer attaches the essentials filter to its
 * essentials reader and the main filter to its main reader.
 */
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Providers;

internal class PacketHandlerProvider(IHandler<IReceivedPacketDto> essentialsHandlerPacketFilter,
                                     IHandler<IReceivedPacketDto> mainHandlerPacketFilter,
                                     IHandler<IReceivedPacketDto> dataFeeder) : IPacketHandlerProvider
{
    public IHandler<IReceivedPacketDto> DataFeeder { get; } = dataFeeder;

    public IHandler<IReceivedPacketDto> EssentialsHandlerPacketFilter { get; } = essentialsHandlerPacketFilter;

    public IHandler<IReceivedPacketDto> MainHandlerPacketFilter { get; } = mainHandlerPacketFilter;
}
