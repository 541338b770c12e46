/*
 * Builds one writer context from the given configs, creating every provider fresh on each Build
 * call. The client session wrapper provider, writing config provider, session config provider,
 * definition repository provider and file system service are each created once. Every consumer
 * that needs one of them holds that same instance.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement;
using MELRONIX.DataPlatforms.Functions.Services.SECU;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining;

internal class SqlRaceWriterContextBuilder
{
    private readonly ILogger logger;
    private readonly SqlRaceConfiguration sqlRaceConfiguration;
    private readonly WritingConfig writingConfig;
    private readonly IDataFormatInfoProvider dataFormatInfoProvider;

    public SqlRaceWriterContextBuilder(ILogger logger, SqlRaceConfiguration sqlRaceConfiguration, WritingConfig writingConfig, IDataFormatInfoProvider dataFormatInfoProvider)
    {
        this.logger = logger;
        this.sqlRaceConfiguration = sqlRaceConfiguration;
        this.writingConfig = writingConfig;
        this.dataFormatInfoProvider = dataFormatInfoProvider;
    }

    public ISqlRaceWriterContext Build()
    {
        // Shared by the config processor provider and the end-session writer.
        var clientSessionWrapperProvider = new ClientSessionWrapperProvider();
        var writingConfigProvider = new WritingConfigProvider(writingConfig);
        // Also exposed on the context, so the pipeline builder's per-session removal acts on the
        // instance the config processor provider holds.
        var configDefinitionRepositoryProvider = new ConfigDefinitionRepositoryProvider();
        var sqlRaceSessionsConfigProvider = new SqlRaceSessionConfigProvider();
        var sqlRaceConfigurationProvider = new SqlRaceConfigurationProvider(sqlRaceConfiguration);
        var expressionSerializer = new ExpressionJsonSerializer();

        // One file system service serves both the end-session writer and the path generator.
        var fileSystemService = new FileSystemService(logger);
        return new SqlRaceWriterContext(sqlRaceConfigurationProvider,
            writingConfigProvider,
            clientSessionWrapperProvider, sqlRaceSessionsConfigProvider,
            new SessionManagerProvider(), dataFormatInfoProvider,
            logger,
            new ConfigProcessorProvider(sqlRaceSessionsConfigProvider, clientSessionWrapperProvider, logger, configDefinitionRepositoryProvider,
                new ConfigurationDataAccessProvider(logger), writingConfig.RecordVpsSessions, expressionSerializer),
            configDefinitionRepositoryProvider,
            new EndSessionSqlRaceWriter(clientSessionWrapperProvider, writingConfigProvider, logger, fileSystemService),
            new RetryBufferProvider<IPacketContainer>(), new ConnectionStringAndFilePathGenerator(sqlRaceConfigurationProvider, writingConfigProvider, fileSystemService));
    }
}
