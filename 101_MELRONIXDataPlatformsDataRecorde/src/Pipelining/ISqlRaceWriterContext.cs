/*
 * Gathers in one object the collaborators a SqlRace writer needs. These are providers for
 * configuration, client sessions, session configs, the session manager, config processors, data
 * format info and config definition repositories. It also holds a logger, an end-session writer,
 * packet container retry buffers and a connection string and file path generator.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions.Buffers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining
{
    internal interface ISqlRaceWriterContext
    {
        ISqlRaceConfigurationProvider SqlRaceConfigurationProvider { get; }
        IWritingConfigProvider WritingConfigProvider { get; }
        IClientSessionWrapperProvider ClientSessionWrapperProvider { get; }
        ISqlRaceSessionConfigProvider SqlRaceSessionConfigProvider { get; }
        ISessionManagerProvider SessionManagerProvider { get; }
        IConfigProcessorProvider ConfigProcessorProvider { get; }
        IDataFormatInfoProvider DataFormatInfoProvider { get; }
        ILogger Logger { get; }
        IConfigDefinitionRepositoryProvider ConfigDefinitionRepositoryProvider { get; }
        IEndSessionSqlRaceWriter EndSessionSqlRaceWriter { get; }
        /// <summary>
        /// Each session key gets its own retry buffer from this provider, so one session's retries
        /// are kept apart from another's.
        /// </summary>
        IRetryBufferProvider<IPacketContainer> PacketContainerRetryBufferProvider { get; }
        IConnectionStringAndFilePathGenerator ConnectionStringAndFilePathGenerator { get; }
    }
}
