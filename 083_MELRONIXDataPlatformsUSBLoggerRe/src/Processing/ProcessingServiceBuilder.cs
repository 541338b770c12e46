using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.MessageValidator;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.EngineeringConversion.Core;
using MELRONIX.DataPlatforms.EngineeringConversion.Core.Abstractions;
using MELRONIX.DataPlatforms.MessageValidator.Component;
using MELRONIX.DataPlatforms.MessageValidator.Component.Abstraction;
using MELRONIX.DataPlatforms.QuadDecoder.Core;
using MELRONIX.DataPlatforms.QuadDecoder.Core.Abstractions.Utility;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Buffers;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Factories;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Factories;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Feeder;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Handlers;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Notifiers;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Readers;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing;

/// <summary>
/// Wires the pipeline: file reader, disk-backed buffer, quad decoder, validator, engineering
/// conversion (one worker, or NumberProcessingUnit workers side by side, configurations loaded
/// before the blocks are spread over them), packet handler with
/// NumberWritingUnit writer buffers, data feeder. The configuration folders come from the
/// essentials settings or the registry; without them no pipeline is built.
/// </summary>
public class ProcessingServiceBuilder : IProcessingServiceBuilder
{
    /// <summary>
    /// Returns null when the configuration folders cannot be resolved, so the caller gets both the
    /// service and the reader or nothing at all.
    /// </summary>
    public (ProcessingService, IUsbLogFileReader)? Build(
        string name,
        ILogger logger,
        ProcessingConfig processingConfig,
        RdaConfig rdaConfig,
        EssentialsConfig essentialsConfig,
        UsbLoggerReaderConfig usbLoggerReaderConfig,
        WritingConfig writingConfig,
        ILoggingDirectoryProvider loggingDirectoryProvider,
        ITimestampUtilities timestampUtilities,
        IConfigUtilities configUtilities,
        IBufferMetricUpdaterFactory bufferMetricUpdaterFactory,
        IQuadDecoderMetricsUpdater quadDecoderMetricsUpdater,
        IMessageValidatorMetricUpdater messageValidatorMetricUpdater,
        IEngineeringConversionMetricUpdater engineeringConversionMetricUpdater,
        IProgressUpdater progressUpdater)
    {
        string[] cfgDirectoryPaths;
        string[] pgvDirectoryPaths;
        try
        {
            // Both lookups share one try, so a failure on either set of paths ends the build
            // before any component is created.
            cfgDirectoryPaths = configUtilities.GetCfgDirectoryPaths(essentialsConfig);
            pgvDirectoryPaths = configUtilities.GetPgvDirectoryPaths(essentialsConfig);
        }
        catch (BusinessException exception)
        {
            logger.Error($"{name} is not built: {exception.Message}");
            return null;
        }

        var dataSource = usbLoggerReaderConfig.DataSource;
        var essentialsService = new SessionBasedEssentialsService(logger, cfgDirectoryPaths, pgvDirectoryPaths);
        var dataFormatManager = new DataFormatManagerServiceClient(new KeyGeneratorService());
        var textConversionFactory = new TextConversionFactory();
        var configurationProcessor = new ConfigurationProcessor(new EventDefinitionFactory(textConversionFactory),
            new ParameterDefinitionFactory(textConversionFactory), new GroupDefinitionFactory(), essentialsService, dataSource);
        var dataFeeder = new DataFeeder(logger, configurationProcessor);
        // The same NumberProcessingUnit goes to the packet handler here and to the validated
        // handler below, so both see one worker count.
        var packetDtoHandler = new PacketDtoHandler(logger, processingConfig.NumberWritingUnit, new PacketDtoConsumerFactory(dataFeeder),
            processingConfig.NumberProcessingUnit, configurationProcessor);

        // Only a count above 1 takes the concurrent path, wrapped so configurations are loaded
        // before blocks are spread; 1, 0 or less takes the single handler.
        IValidatedMessageBlockInfoHandler validatedHandler = processingConfig.NumberProcessingUnit > 1
            ? new ConfigFirstValidatedMessageBlockInfoHandler(essentialsService,
                new ProcessingConcurrentValidatedMessageBlockInfoHandler(logger, essentialsService, packetDtoHandler, dataFormatManager,
                    processingConfig.NumberProcessingUnit, engineeringConversionMetricUpdater, bufferMetricUpdaterFactory))
            : new ProcessingSingleValidatedMessageBlockInfoHandler(logger, essentialsService, packetDtoHandler, dataFormatManager,
                engineeringConversionMetricUpdater);
        var validatorService = new ValidatorService(logger, validatedHandler, messageValidatorMetricUpdater);
        var sessionStateNotifier = new UsbLoggerSessionStateNotifier();
        var quadDecoder = new QuadBlockDecoder(logger, new ProcessingMessageBlockInfoHandler(logger, validatorService),
            sessionStateNotifier, processingConfig.BatchingLevel, quadDecoderMetricsUpdater);

        // The buffer the reader writes is consumed by the service, which needs the reader's session
        // events, so the buffer's consumer is set once the service is built.
        var dataBufferName = $"{name}_data_buffer";
        // A new Guid folder under the logging directory gives each build its own buffer cache, so
        // two builders never share one folder.
        var dataBuffer = new DiskBackedBufferDecorator<IReadOnlyList<DataBuffer>>(
            new AutoStartBuffer<IReadOnlyList<DataBuffer>>(logger, dataBufferName,
                bufferMetricUpdaterFactory?.Create(new BufferMetricUpdaterCreationOption(dataBufferName)), null),
            logger, usbLoggerReaderConfig.QuadBufferLength,
            Path.Combine(loggingDirectoryProvider.Provide(), "buffer-cache", Guid.NewGuid().ToString()));
        var fileReader = new BufferedUsbLogFileReader(logger, usbLoggerReaderConfig, timestampUtilities, writingConfig, dataBuffer, progressUpdater);
        var sessionInfoProvider = new UsbSessionInfoProvider(fileReader);
        // essentialsService fills two separate parameters of the service.
        var processingService = new ProcessingService(name, logger, new UsbLoggerSessionStateChangeNotifier(sessionInfoProvider),
            dataFormatManager, dataFeeder, sessionInfoProvider, essentialsService, quadDecoder, sessionStateNotifier, packetDtoHandler,
            essentialsService);
        dataBuffer.SetConsumer(processingService);

        return (processingService, fileReader);
    }
}
