/*
 * Builds and caches one config processor per session key. It assembles each processor from that
 * session's config, its client session, its definition repository and a data access object chosen
 * by the session's connection string. The session config and the client session must both be
 * registered for the key beforehand, or the first request throws. Once built, a processor is
 * reused until it is removed, and removing it leaves the other providers' per-session state
 * untouched.
 */
using System.Collections.Concurrent;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories;
using MELRONIX.DataPlatforms.Functions.Services.SECU;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

internal class ConfigProcessorProvider : IConfigProcessorProvider
{
    private readonly ISqlRaceSessionConfigProvider sqlRaceSessionConfigProvider;
    private readonly IClientSessionWrapperProvider clientSessionWrapperProvider;
    private readonly ILogger logger;
    private readonly IConfigDefinitionRepositoryProvider configDefinitionRepositoryProvider;
    private readonly IConfigurationDataAccessProvider configurationDataAccessProvider;
    /// <summary>
    /// Passed to the parameter and conversion factories and to the processor itself.
    /// </summary>
    private readonly bool recordVpsSessions;
    private readonly IExpressionJsonSerializer expressionJsonSerializer;
    private readonly ConcurrentDictionary<string, ConfigProcessor> configProcessors = new();

    public ConfigProcessorProvider(ISqlRaceSessionConfigProvider sqlRaceSessionConfigProvider, IClientSessionWrapperProvider clientSessionWrapperProvider, ILogger logger, IConfigDefinitionRepositoryProvider configDefinitionRepositoryProvider, IConfigurationDataAccessProvider configurationDataAccessProvider, bool recordVpsSessions, IExpressionJsonSerializer expressionJsonSerializer)
    {
        this.sqlRaceSessionConfigProvider = sqlRaceSessionConfigProvider;
        this.clientSessionWrapperProvider = clientSessionWrapperProvider;
        this.logger = logger;
        this.configDefinitionRepositoryProvider = configDefinitionRepositoryProvider;
        this.configurationDataAccessProvider = configurationDataAccessProvider;
        this.recordVpsSessions = recordVpsSessions;
        this.expressionJsonSerializer = expressionJsonSerializer;
    }
    
    public IConfigProcessor GetConfigProcessor(string sessionKey)
    {
        // GetOrAdd may run this factory more than once when two threads request a new key
        // together, though only one result is kept; a factory that throws caches nothing, so a
        // later call tries again.
        return configProcessors.GetOrAdd(sessionKey, x =>
        {
            // The null check covers a lookup that succeeds but yields null, which the nullable out
            // parameter allows.
            if (!sqlRaceSessionConfigProvider.TryGetSessionConfig(x, out var sqlRaceSessionConfig) || sqlRaceSessionConfig == null)
            {
                throw new InvalidOperationException("sqlRaceSessionConfig is not available!");
            }
            
            if (!clientSessionWrapperProvider.TryGetClientSession(x, out var clientSessionWrapper) || clientSessionWrapper == null)
            {
                throw new InvalidOperationException("No Client Session is available!");
            }
            
            var configDefinitionRepository = configDefinitionRepositoryProvider.GetRepository(x);

            // Data access is looked up by connection string, not by session key.
            var configurationDataAccess = configurationDataAccessProvider.GetConfigurationDataAccess(clientSessionWrapper.ConnectionString);
            
            // The channel ID counter is shared across all config files in the session, so we create it here and pass it to the factories. This allows us to maintain a single instance of the counter per session, which is important for avoiding conflicts in channel IDs across different config files.
            var channelIdCounter = new ChannelIdCounter();
            var channelIdFactory = new ChannelIdFactory(channelIdCounter); // This will create new channel IDs for each new channel we encounter in the config, using the shared channel ID counter.
            var parameterFactory = new ParameterFactory(recordVpsSessions, expressionJsonSerializer);
            var conversionFactory = new ConversionFactory(expressionJsonSerializer, recordVpsSessions);
            // The parameter and error factories each get their own ChannelFactory, but both wrap
            // the same ChannelIdFactory, so their channel IDs come from one sequence for the
            // session; the counter is also passed to the processor.
            return new ConfigProcessor(sqlRaceSessionConfig, new ParameterDefinitionFactory(new ChannelFactory(channelIdFactory), parameterFactory, conversionFactory),
                new ErrorDefinitionFactory(new ChannelFactory(channelIdFactory), parameterFactory),
                new EventDefinitionFactory(conversionFactory),
                new ApplicationGroupFactory(new ParameterGroupFactory()), clientSessionWrapper, logger,
                new GroupDefinitionProvider(configDefinitionRepository, logger), channelIdCounter, configurationDataAccess, recordVpsSessions);
        });
    }
    
    /// <summary>
    /// Drops only the cached processor; the session's repository, config and client session stay
    /// registered in their own providers.
    /// </summary>
    public void RemoveConfigProcessor(string sessionKey)
    {
        configProcessors.TryRemove(sessionKey, out _);
    }
    
    public void RemoveAll()
    {
        configProcessors.Clear();
    }
}
