using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

/// <summary>
/// Reports each stream the first time one of its packets is handled.
/// </summary>
internal interface IStreamNotifier : IHandler<IReceivedPacketDto>
{
    event EventHandler<NewStreamEventArgs> NewStreamDetected;
}
