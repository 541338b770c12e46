/*
 * Builds a complete USB logger recorder for one set of configs. It creates an empty service
 * provider, a service repository, a cancellation token provider and a ServiceHost over them. It
 * asks the processing builder for a processing service and a file reader, and has the SQL Race
 * factory make a recorder fed by that processing service. The SQL Race service, processing service
 * and file reader are then added to the repository, and all of it is returned wrapped in a
 * UsbLoggerRecorder. If the builder yields nothing, Create returns null instead.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.EngineeringConversion.PrometheusMetrics;
using MELRONIX.DataPlatforms.MessageValidator.PrometheusMetrics;
using MELRONIX.DataPlatforms.QuadDecoder.PrometheusMetrics;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Core;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Utilities;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Recorder;
using Microsoft.Extensions.DependencyInjection;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder;

public class UsbLoggerRecorderFactory : IUsbLoggerRecorderFactory
{
    private readonly ILogger logger;
    private readonly ISqlRaceRecorderFactory sqlRaceRecorderFactory;
    private readonly IProcessingServiceBuilder processingServiceBuilder;
    private readonly IProgressUpdater? progressUpdater;

    public UsbLoggerRecorderFactory(
        ILogger logger,
        ISqlRaceRecorderFactory sqlRaceRecorderFactory,
        IProcessingServiceBuilder processingServiceBuilder,
        IProgressUpdater? progressUpdater = null)
    {
        this.logger = logger;
        this.sqlRaceRecorderFactory = sqlRaceRecorderFactory;
        this.processingServiceBuilder = processingServiceBuilder;
        this.progressUpdater = progressUpdater;
    }

    public IUsbLoggerRecorder Create(
        UsbLoggerReaderConfig readerConfig,
        ProcessingConfig processingConfig,
        RdaConfig rdaConfig,
        EssentialsConfig essentialsConfig,
        WritingConfig writingConfig,
        bool initializeSqlRace)
    {
        // The collection has no registrations, so this provider resolves nothing of its own.
        ServiceProvider serviceProvider = new ServiceCollection()
            .BuildServiceProvider();
        ServiceRepository serviceRepository = new ServiceRepository();

        CancellationTokenProvider cancellationTokenProvider = new CancellationTokenProvider();
        // The host is built over the same repository object that the services are added to further
        // down.
        ServiceHost usbLoggerRecorderService
            = new ServiceHost(logger, cancellationTokenProvider, serviceRepository, serviceProvider);

        // One TimestampUtilities instance is handed to the builder for everything it creates.
        var timestampUtilities = new TimestampUtilities();

        // Every Create call gets new metric updaters and helper utilities, so separate recorders
        // share none of them.
        var serviceParts = processingServiceBuilder.Build("ProcessingService",
                                                          logger,
                                                          processingConfig,
                                                          rdaConfig,
                                                          essentialsConfig,
                                                          readerConfig,
                                                          writingConfig,
                                                          new LoggingDirectoryProvider(),
                                                          timestampUtilities,
                                                          new ConfigUtilities(new RegistryUtilities()),
                                                          new BufferMetricUpdaterFactory(),
                                                          new QuadDecoderMetricUpdater(),
                                                          new MessageValidatorMetricUpdater(),
                                                          new EngineeringConversionMetricUpdater(),
                                                          progressUpdater);
        // Callers must check the result for null, since this is how a failed build is reported.
        if (serviceParts == null)
        {
            return null;
        }

        (ProcessingService processingService, var fileReader) = serviceParts.Value;

        // Set on the shared details dictionary before the SQL Race recorder is created. The reader
        // later adds the file name to the same dictionary.
        writingConfig.SessionDetails["Unit Data Source"] = "USB Logger";

        ISqlRaceRecorder sqlRaceRecorder =
            sqlRaceRecorderFactory.Create(processingService, writingConfig, initializeSqlRace);

        SqlRaceRecorderService sqlRaceRecorderService
            = new SqlRaceRecorderService(sqlRaceRecorder, logger);

        // All three services are added after the host exists; it was built over this repository.
        serviceRepository.Add(sqlRaceRecorderService);
        serviceRepository.Add(processingService);
        serviceRepository.Add(fileReader);

        // The processing service's config packet processor is passed so the recorder can re-raise
        // its CFG and PGV failures.
        return new UsbLoggerRecorder(
            usbLoggerRecorderService,
            sqlRaceRecorder,
            fileReader,
            logger,
            processingService.ConfigPacketProcessor,
            progressUpdater);
    }
}
