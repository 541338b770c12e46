/*
 * Contract for the processing service: besides the service lifetime, it raises a shutdown request
 * event and exposes components for session state changes, data format info, data feeding, session
 * info and config packet processing.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Services;
using MELRONIX.DataPlatforms.Contracts.Base;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

internal interface IProcessingService : IService
{
    event EventHandler<ShutdownEventArgs> ShutdownRequested;

    ISessionStateChangeNotifier SessionStateChangeNotifier { get; }
    IDataFormatInfoProvider DataFormatInfoProvider { get; }

    IDataFeeder DataFeeder { get; }

    ISessionInfoProvider SessionInfoProvider { get; }

    IConfigPacketProcessor ConfigPacketProcessor { get; }
}
