/*
 * Carries the shared providers and services of one SQL Race writer as read-only properties. The
 * constructor sets them once without checks, so every node built from one context sees the same
 * instances.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining;

internal class SqlRaceWriterContext : ISqlRaceWriterContext
{
    public SqlRaceWriterContext(ISqlRaceConfigurationProvider sqlRaceConfigurationProvider,
        IWritingConfigProvider writingConfigProvider,
        IClientSessionWrapperProvider clientSessionWrapperProvider,
        ISqlRaceSessionConfigProvider sqlRaceSessionConfigProvider,
        ISessionManagerProvider sessionManagerProvider,
        IDataFormatInfoProvider dataFormatInfoProvider,
        ILogger logger,
        IConfigProcessorProvider configProcessorProvider,
        IConfigDefinitionRepositoryProvider configDefinitionRepositoryProvider,
        IEndSessionSqlRaceWriter endSessionSqlRaceWriter,
        IRetryBufferProvider<IPacketContainer> packetContainerRetryBufferProvider,
        IConnectionStringAndFilePathGenerator connectionStringAndFilePathGenerator)
    {
        SqlRaceConfigurationProvider = sqlRaceConfigurationProvider;
        WritingConfigProvider = writingConfigProvider;
        ClientSessionWrapperProvider = clientSessionWrapperProvider;
        SqlRaceSessionConfigProvider = sqlRaceSessionConfigProvider;
        SessionManagerProvider = sessionManagerProvider;
        DataFormatInfoProvider = dataFormatInfoProvider;
        Logger = logger;
        ConfigProcessorProvider = configProcessorProvider;
        ConfigDefinitionRepositoryProvider = configDefinitionRepositoryProvider;
        EndSessionSqlRaceWriter = endSessionSqlRaceWriter;
        PacketContainerRetryBufferProvider = packetContainerRetryBufferProvider;
        ConnectionStringAndFilePathGenerator = connectionStringAndFilePathGenerator;
    }

    /// <summary>
    /// The pipeline builder reads BufferCapacity from this each time Create runs.
    /// </summary>
    public ISqlRaceConfigurationProvider SqlRaceConfigurationProvider { get; }
    public IWritingConfigProvider WritingConfigProvider { get; }
    public IClientSessionWrapperProvider ClientSessionWrapperProvider { get; }
    /// <summary>
    /// The pipeline builder removes the per-session entries of this provider, the config processor
    /// provider and the config definition repository provider when writing of a session stops.
    /// </summary>
    public ISqlRaceSessionConfigProvider SqlRaceSessionConfigProvider { get; }
    public ISessionManagerProvider SessionManagerProvider { get; }
    public IConfigProcessorProvider ConfigProcessorProvider { get; }
    public IDataFormatInfoProvider DataFormatInfoProvider { get; }
    /// <summary>
    /// Also given to the buffer factories and to the session completion monitor.
    /// </summary>
    public ILogger Logger { get; }
    public IConfigDefinitionRepositoryProvider ConfigDefinitionRepositoryProvider { get; }
    /// <summary>
    /// Passed to the SessionCompletionMonitor, which calls EndSession once all streams of a session
    /// have stopped.
    /// </summary>
    public IEndSessionSqlRaceWriter EndSessionSqlRaceWriter { get; }
    /// <summary>
    /// Its per-session retry buffer is removed along with the other per-session state when writing
    /// stops.
    /// </summary>
    public IRetryBufferProvider<IPacketContainer> PacketContainerRetryBufferProvider { get; }
    /// <summary>
    /// Builds per-session connection strings and file paths. With the Database format it returns
    /// the configured connection string.
    /// </summary>
    public IConnectionStringAndFilePathGenerator ConnectionStringAndFilePathGenerator { get; }
}
