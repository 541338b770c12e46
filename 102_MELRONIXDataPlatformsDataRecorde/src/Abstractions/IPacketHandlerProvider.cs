using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

/// <summary>
/// The handlers packets go to: the data feeder, and the filters in front of it for the essentials
/// and main readers.
/// </summary>
internal interface IPacketHandlerProvider
{
    IHandler<IReceivedPacketDto> DataFeeder { get; }

    IHandler<IReceivedPacketDto> EssentialsHandlerPacketFilter { get; }

    IHandler<IReceivedPacketDto> MainHandlerPacketFilter { get; }
}
