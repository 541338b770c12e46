using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.Base.EngineeringConversion;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.EngineeringConversion.Core.Abstractions;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Handlers;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing;

/// <summary>
/// The decoding side of the recorder, as the reader module the SQL Race recorder is built on: it
/// consumes the buffers the file reader writes and hands them to the quad decoder, whose packets
/// reach the data feeder. A session's configuration is forgotten once all its processing units
/// have stopped. A failure that escapes the decoder asks for shutdown.
/// </summary>
public class ProcessingService : Service, IProcessingService, IReaderModule, IBufferConsumer<IReadOnlyList<DataBuffer>>
{
    private readonly ILogger logger;
    private readonly IDataBufferHandler dataBufferHandler;
    private readonly ISessionBasedEssentialsService sessionBasedEssentialsService;

    internal ProcessingService(
        string name,
        ILogger logger,
        ISessionStateChangeNotifier sessionStateChangeNotifier,
        IDataFormatInfoProvider dataFormatInfoProvider,
        IDataFeeder dataFeeder,
        ISessionInfoProvider sessionInfoProvider,
        IConfigPacketProcessor configPacketProcessor,
        IDataBufferHandler dataBufferHandler,
        ISessionStateNotifier sessionStateNotifier,
        PacketDtoHandler packetDtoHandler,
        ISessionBasedEssentialsService sessionBasedEssentialsService)
        : base(name, logger)
    {
        this.logger = logger;
        SessionStateChangeNotifier = sessionStateChangeNotifier;
        DataFormatInfoProvider = dataFormatInfoProvider;
        DataFeeder = dataFeeder;
        SessionInfoProvider = sessionInfoProvider;
        ConfigPacketProcessor = configPacketProcessor;
        this.dataBufferHandler = dataBufferHandler;
        this.sessionBasedEssentialsService = sessionBasedEssentialsService;

        sessionStateNotifier.SessionStarted += (_, e) => logger.Info($"Decoding of session {e.SessionKey} of {e.DataSource} started.");
        sessionStateNotifier.SessionStopped += (_, e) => logger.Info($"Decoding of session {e.SessionKey} of {e.DataSource} stopped.");
        packetDtoHandler.AllProcessingUnitOfSessionStopped += PacketDtoHandler_AllProcessingUnitOfSessionStopped;
    }

    public event EventHandler<ShutdownEventArgs>? ShutdownRequested;

    public event EventHandler<DateTime>? Initialised;

    public event EventHandler<DateTime>? Started;

    public event EventHandler<DateTime>? Stopped;

    public ISessionStateChangeNotifier SessionStateChangeNotifier { get; }

    public IDataFormatInfoProvider DataFormatInfoProvider { get; }

    public IDataFeeder DataFeeder { get; }

    public ISessionInfoProvider SessionInfoProvider { get; }

    public IConfigPacketProcessor ConfigPacketProcessor { get; }

    public bool IsInitialised => IsInitiated;

    /// <summary>
    /// The module lifecycle of the SQL Race recorder and the service lifecycle of the host run the
    /// same steps, so whichever comes second does nothing.
    /// </summary>
    public void Initialise() => Initiate();

    public Task InitialiseAsync(CancellationToken cancellationToken)
    {
        Initiate();
        return Task.CompletedTask;
    }

    public Task Consume(IReadOnlyList<DataBuffer> item)
    {
        try
        {
            dataBufferHandler.Handle(item);
        }
        catch (Exception exception)
        {
            logger.Error($"Decoding failed: {exception}");
            ShutdownRequested?.Invoke(this, new ShutdownEventArgs(exception.Message));
        }

        return Task.CompletedTask;
    }

    protected override void Initiating()
    {
        base.Initiating();
        Initialised?.Invoke(this, DateTime.UtcNow);
    }

    protected override void Starting()
    {
        base.Starting();
        Started?.Invoke(this, DateTime.UtcNow);
    }

    protected override void Stopping()
    {
        base.Stopping();
        Stopped?.Invoke(this, DateTime.UtcNow);
    }

    private void PacketDtoHandler_AllProcessingUnitOfSessionStopped(object? sender, (string DataSource, string SessionKey) e) =>
        sessionBasedEssentialsService.RemoveSession(e.SessionKey);
}
