/*
 * Builds the reader side of the data recorder and ties it to the module's lifecycle. The
 * constructor feeds received packets to a data feeder and a packet container converter through
 * shared packet handlers and filters. It then creates one support library API that the session,
 * data-format and catch-up components and the packet reader manager all use. Initialising only
 * initialises the support library. Starting starts it and then initialises the dependent
 * components, the packet reader manager before the session state notifier. Stopping stops them in
 * turn, with the support library last.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Configs;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Data;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Filters;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Providers;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.PromMetrics;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Factories;
using MA.Streaming.Abstraction;
using Module = MELRONIX.DataPlatforms.DataRecorder.Core.Module;
using ILogger = MELRONIX.DataPlatforms.Abstractions.Logging.ILogger;
using System.Diagnostics.CodeAnalysis;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

/// <summary>
///     Data recorder reader module.
/// </summary>

[ExcludeFromCodeCoverage]
public class ReaderModule : Module, IReaderModule
{
    private readonly DataFormatInfoProvider dataFormatInfoProvider;
    private readonly SessionStateChangeNotifier sessionStateNotifier;
    private readonly SessionInfoProvider sessionInfoProvider;
    private readonly ISupportLibApi supportLibApi;
    private readonly PacketReaderManager packetReaderManager;
    /// <summary>
    /// Stays null unless the reading mode is LiveWithCatchUp, which is why Starting and Stopping
    /// call it with ?.
    /// </summary>
    private readonly CatchUpPacketReaderFactory? catchUpPacketReaderFactory = null;
    private readonly ILogger logger;

    /// <summary>
    ///     Creates a new instance of <c>ReaderModule</c>.
    /// </summary>
    /// <param name="logger">Logger instance.</param>
    /// <param name="supportLibLogger">Support library logger instance.</param>
    /// <param name="streamingApiConfiguration">API config instance.</param>
    /// <param name="packetReadingConfiguration">Packet reading module config.</param>
    /// <param name="streamReadingConfig">Stream reading config.</param>
    public ReaderModule(ILogger logger, ISupportLibLogger supportLibLogger,
        IStreamingApiConfiguration streamingApiConfiguration,
        IPacketReadingConfiguration packetReadingConfiguration,
        IStreamReadingConfig streamReadingConfig) : base(logger, "ReaderModule")
    {
        // This metrics updater is handed only to the data feeder.
        IReadingModuleMetricsUpdater readingModuleMetrics = new ReadingModuleMetricsUpdater();

        var dataFeeder = new DataFeeder(logger, readingModuleMetrics);
        DataFeeder = dataFeeder;
        // The converter receives every packet the feeder does, for a recorder that takes
        // converted containers through its input pipeline (see StreamRecorder).
        var textConversionFactory = new TextConversionDefinitionFactory();
        // The converter takes the configured data source and one factory per kind of data. The
        // event and parameter definition factories share a single text conversion factory.
        var packetContainerConverter = new PacketContainerConverter(logger, packetReadingConfiguration.DataSource,
            new ErrorDataFactory(), new EventDataFactory(), new PeriodicDataFactory(), new RowDataFactory(), new SynchroDataFactory(),
            new MarkerDataFactory(),
            new ConfigurationDataFactory(new EventDefinitionFactory(textConversionFactory), new ParameterDefinitionFactory(textConversionFactory),
                new GroupDefinitionFactory()),
            new RawCanDataFactory());
        PacketContainerConverter = packetContainerConverter;
        // The feeder and converter go into one PacketHandlers instance. The essentials and main
        // filters wrap that same instance, and the provider exposes all three to the reader
        // manager and catch-up factory.
        var packetHandlers = new PacketHandlers(dataFeeder, packetContainerConverter);
        var essentialsPacketFilter = new EssentialsHandlerPacketFilter(packetHandlers);
        var mainHandlerPacketFilter = new MainHandlerPacketFilter(packetHandlers);
        var packetHandlerProvider = new PacketHandlerProvider(essentialsPacketFilter, mainHandlerPacketFilter, packetHandlers);

        // The support library API is built with a fixed retry policy: 10, a 5-second interval and
        // permanent mode.
        supportLibApi = new SupportLibApiFactory().Create(supportLibLogger, streamingApiConfiguration,
            new RetryPolicy(10, TimeSpan.FromSeconds(5), RetryMode.Permanent));
        sessionInfoProvider = new SessionInfoProvider(supportLibApi);
        // When catch-up is off, the manager receives null and builds containers with no catch-up
        // reader.
        catchUpPacketReaderFactory = streamReadingConfig.ReadingMode == ReadingMode.LiveWithCatchUp
            ? new CatchUpPacketReaderFactory(supportLibApi, packetHandlerProvider, logger)
            : null;
        // No wait time is passed, so configuration monitors use the manager's default of 20.
        packetReaderManager = new PacketReaderManager(packetHandlerProvider,
            supportLibApi, catchUpPacketReaderFactory, new ConfigurationPacketMonitorFactory());
        sessionStateNotifier = new SessionStateChangeNotifier(sessionInfoProvider, packetReadingConfiguration, packetReaderManager);
        dataFormatInfoProvider = new DataFormatInfoProvider(supportLibApi);
        this.logger = logger;
    }
    /// <inheritdoc />
    public ISessionStateChangeNotifier SessionStateChangeNotifier => sessionStateNotifier;

    /// <inheritdoc />
    public IDataFormatInfoProvider DataFormatInfoProvider => dataFormatInfoProvider;

    /// <inheritdoc />
    public IDataFeeder DataFeeder { get; }

    /// <inheritdoc />
    public ISessionInfoProvider SessionInfoProvider => sessionInfoProvider;

    /// <summary>
    ///     Raises the received packets converted into packet containers.
    /// </summary>
    public IPacketContainerConverter PacketContainerConverter { get; }

    /// <inheritdoc />
    protected override void Initialising()
    {
        // The failure is logged and rethrown, so the base Module still sees the initialisation
        // fail.
        try
        {
            supportLibApi.Initialise();
        }
        catch (InvalidOperationException e)
        {
            logger.Error($"Support Library failed to initialise due to {e}");
            throw;
        }
    }

    /// <inheritdoc />
    protected override async Task InitialisingAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Cancellation is logged as a warning and rethrown; only InvalidOperationException is
            // logged as an error.
            await supportLibApi.InitialiseAsync(cancellationToken);
        }
        catch (OperationCanceledException)
        {
            logger.Warning("Support Library initialisation cancelled.");
            throw;
        }
        catch (InvalidOperationException e)
        {
            logger.Error($"Support Library failed to initialise due to {e}");
            throw;
        }
    }

    /// <inheritdoc />
    protected override void Starting()
    {
        try
        {
            // The support library must start before the components below, because
            // packetReaderManager.Initialise fetches its module APIs from it and stays
            // uninitialised if they are null.
            supportLibApi.Start();
        }
        catch (InvalidOperationException e)
        {
            logger.Error($"Support Library failed to start due to {e}");
            throw;
        }

        sessionInfoProvider.Initialise();
        dataFormatInfoProvider.Initialise();
        catchUpPacketReaderFactory?.Initialise();
        packetReaderManager.Initialise();
        sessionStateNotifier.Initialise();
    }

    /// <inheritdoc />
    protected override void Stopping()
    {
        // Reader containers are stopped first, which closes their open streams and sends
        // stream-stopped packets while the support library is still running.
        packetReaderManager.Stop();
        catchUpPacketReaderFactory?.Stop();
        dataFormatInfoProvider.Stop();
        sessionStateNotifier.Stop();
        sessionInfoProvider.Stop();
        supportLibApi.Stop();
    }
}
