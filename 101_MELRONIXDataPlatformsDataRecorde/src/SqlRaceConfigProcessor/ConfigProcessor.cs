/*
 * Turns recorded configuration packets into SQL Race configuration results and registers them with
 * the client session. On the packet path, it looks up group definitions and filters out the "VIRT"
 * app outside virtual sessions. It then buckets parameters and events by app name and builds one
 * result per group, whose identifier includes a SHA-256 hash of the packet. On the error-item
 * path, it builds results only for error definitions not yet cached. Both paths end in
 * CommitConfigs, which commits new configuration sets and passes the identifiers of committed or
 * cached ones to the session under a shared lock.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;
using PRIDETIX.SqlRace.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using ConfigEventDefinition = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration.EventDefinition;
using EventDefinition = PRIDETIX.SqlRace.Domain.EventDefinition;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor
{
    internal class ConfigProcessor : IConfigProcessor
    {
        private readonly ISqlRaceSessionConfig sqlRaceSessionConfig;
        private readonly IParameterDefinitionFactory parameterDefinitionFactory;
        private readonly IErrorDefinitionFactory errorDefinitionFactory;
        private readonly IEventDefinitionFactory eventDefinitionFactory;
        private readonly IApplicationGroupFactory applicationGroupFactory;
        private readonly IClientSessionWrapper clientSessionWrapper;
        private readonly IGroupDefinitionProvider groupDefinitionProvider;
        private readonly ILogger logger;
        private readonly JsonSerializerOptions jsonSerializerOptions;
        private readonly IChannelIdCounter channelIdCounter;
        private readonly IConfigurationDataAccess configurationDataAccess;
        private readonly bool recordVpsSessions;
        /// <summary>
        /// Serialises UseConfigurationSet, so concurrent Process calls on the same instance hand
        /// their configuration sets to the client session one batch at a time.
        /// </summary>
        private readonly object configLock = new();

        public ConfigProcessor(ISqlRaceSessionConfig sqlRaceSessionConfig, IParameterDefinitionFactory parameterDefinitionFactory, IErrorDefinitionFactory errorDefinitionFactory, IEventDefinitionFactory eventDefinitionFactory, IApplicationGroupFactory applicationGroupFactory, IClientSessionWrapper clientSessionWrapper, ILogger logger, IGroupDefinitionProvider groupDefinitionProvider, IChannelIdCounter channelIdCounter, IConfigurationDataAccess configurationDataAccess, bool recordVpsSessions = false)
        {
            this.recordVpsSessions = recordVpsSessions;
            this.sqlRaceSessionConfig = sqlRaceSessionConfig;
            this.parameterDefinitionFactory = parameterDefinitionFactory;
            this.errorDefinitionFactory = errorDefinitionFactory;
            this.eventDefinitionFactory = eventDefinitionFactory;
            this.applicationGroupFactory = applicationGroupFactory;
            this.clientSessionWrapper = clientSessionWrapper;
            this.logger = logger;
            // IncludeFields makes System.Text.Json serialise public fields as well as properties,
            // so the packet hash below also changes when only a field value changes.
            jsonSerializerOptions = new JsonSerializerOptions() { IncludeFields = true };
            this.groupDefinitionProvider = groupDefinitionProvider;
            this.channelIdCounter = channelIdCounter;
            this.configurationDataAccess = configurationDataAccess;
        }
        public void ClearCache()
        {
            sqlRaceSessionConfig.ClearCache();
        }

        /// <summary>
        /// Builds one result per group definition. Parameters or events whose AppName has no
        /// matching group are never turned into results, while a group with no parameters or events
        /// still gets a result with empty lists.
        /// </summary>
        public IReadOnlyList<ConfigResult> Process(string dataSource, string sessionKey, ConfigurationData packet)
        {
            var results = new List<ConfigResult>();

            IReadOnlyList<GroupDefinition> groupDefinitions = groupDefinitionProvider.Provide(dataSource, sessionKey, packet);
            (List<ParameterDefinition> parameterDefinitions, List<ConfigEventDefinition> eventDefinitions, groupDefinitions) = GetFilteredConfig(packet, groupDefinitions);

            // Buckets by exact AppName using the default case-sensitive string comparison, so
            // "Chassis" and "chassis" land in separate lists.
            var parameterDefinitionsByGroup = new Dictionary<string, List<ParameterDefinition>>();
            foreach (var definition in parameterDefinitions)
            {
                if (!parameterDefinitionsByGroup.TryGetValue(definition.AppName, out var list))
                {
                    list = new List<ParameterDefinition>();
                    parameterDefinitionsByGroup[definition.AppName] = list;
                }

                list.Add(definition);
            }

            var eventDefinitionsByGroup = new Dictionary<string, List<ConfigEventDefinition>>();
            foreach (var definition in eventDefinitions)
            {
                if (!eventDefinitionsByGroup.TryGetValue(definition.AppName, out var list))
                {
                    list = new List<ConfigEventDefinition>();
                    eventDefinitionsByGroup[definition.AppName] = list;
                }

                list.Add(definition);

            }

            // If two group definitions share an AppName, the later one overwrites the earlier, so
            // only one result is built per name.
            var groupDefinitionsByNames = new Dictionary<string, GroupDefinition>();
            foreach (var group in groupDefinitions)
            {
                groupDefinitionsByNames[group.AppName] = group;
            }

            // Hashes the whole packet rather than one group, so every group identifier from one
            // packet shares the same suffix. The 32-byte digest becomes 64 uppercase hex
            // characters; for example, bytes 0A FF give "0A-FF" and then "0AFF" once the dashes
            // are removed.
            string hashString = BitConverter
                .ToString(SHA256.HashData(JsonSerializer.SerializeToUtf8Bytes(packet, jsonSerializerOptions)))
                .Replace("-", string.Empty);

            //Create actual db objects per app group and write them to the repo.
            foreach (var groupAppName in groupDefinitionsByNames.Keys)
            {
                //Reset the id counter for each application
                channelIdCounter.ResetId();

                // TryGetValue sets the reused variable to null when the name has no bucket, so an
                // empty list is put in its place before the result is built.
                if (!parameterDefinitionsByGroup.TryGetValue(groupAppName, out parameterDefinitions))
                {
                    parameterDefinitions = new List<ParameterDefinition>();
                }

                if (!eventDefinitionsByGroup.TryGetValue(groupAppName, out eventDefinitions))
                {
                    eventDefinitions = new List<ConfigEventDefinition>();
                }

                // The identifier layout is ConfigurationId;app name;session type;hash, for example
                // "cfg1;Chassis;VirtualSession;" followed by the 64-character hash. The same
                // packet, app and session type therefore yield the same identifier, which is what
                // CreateConfigResult checks for an existing set.
                string configurationId = $"{packet.ConfigurationId};{groupAppName};{clientSessionWrapper.SessionType};{hashString}";

                var result = CreateConfigResult(dataSource, sessionKey, parameterDefinitions, groupDefinitionsByNames[groupAppName], eventDefinitions, configurationId);
                results.Add(result);
            }

            // Results whose commit fails are left out of the set handed to the session, but they
            // are still returned to the caller.
            CommitConfigs(results, dataSource, sessionKey);
            return results;
        }

        /// <summary>
        /// Handles only items of type Error and skips every other item type. The id counter is
        /// reset once for the whole batch rather than once per group.
        /// </summary>
        public IReadOnlyList<ConfigResult> Process(IReadOnlyList<(ConfigItemNameInfo nameInfo, ConfigProcessingItem definition)> items)
        {
            channelIdCounter.ResetId();

            //The key is the app group name.
            var resultsDict = new Dictionary<string, ConfigResult>();
            // Both values start empty and take the data source and session key of the last error
            // item seen. If no error items arrive, they stay empty, the result list is empty and
            // UseConfigurationSet returns before touching the session.
            var dataSource = string.Empty;
            var sessionKey = string.Empty;
            foreach (var (nameInfo, item) in items)
            {
                if (item.Type == ValueItemType.Error)
                {
                    dataSource = item.DataSource;
                    sessionKey = item.SessionKey;
                    var key = (item.DataSource, item.SessionKey, item.Name);
                    // An error definition already cached for this data source, session key and
                    // name is skipped entirely, so repeated items create neither duplicate
                    // definitions nor extra results.
                    if (!sqlRaceSessionConfig.TryGetErrorDefinitionDto(key, out _))
                    {
                        var (applicationGroup, _) = applicationGroupFactory.Create(nameInfo, item);
                        if (!resultsDict.TryGetValue(applicationGroup.Name, out var configResult))
                        {
                            // Error-only results get a random GUID as their identifier, and no
                            // existence check against SQL Race is made for them on this path.
                            configResult = new ConfigResult(new List<Channel>(), applicationGroup, new List<ParameterBase>(), new List<EventDefinition>(), new List<Dto.ErrorDefinitionDto>(), new List<ParameterGroup>(), new List<ConversionBase>(), Guid.NewGuid().ToString());
                            resultsDict[applicationGroup.Name] = configResult;
                        }

                        var errorDefinition = errorDefinitionFactory.Create(item.DataSource, item.SessionKey, nameInfo, item);
                        // The DTO is cached before it is added to the result, so later items in
                        // the same batch with the same key are also skipped by the check above.
                        sqlRaceSessionConfig.SetErrorDefinitionDto(key, errorDefinition);
                        configResult.ErrorDefinitions.Add(errorDefinition);
                    }
                }
            }

            var results = resultsDict.Values.ToList();
            CommitConfigs(results, dataSource, sessionKey);

            return results;
        }

        /// <summary>
        /// Holds configLock for the whole call, including the empty check and the logging, so only
        /// one batch reaches the client session at a time.
        /// </summary>
        private void UseConfigurationSet(List<ConfigResult> configResults, string dataSource, string sessionKey)
        {
            lock (configLock)
            {
                try
                {
                    // An empty list returns here without calling the session, and returning still
                    // releases the lock.
                    if (configResults.Count == 0)
                    {
                        return;
                    }

                    var configurationIds = configResults
                        .Select((x) => x.ConfigurationId)
                        .ToList();

                    //Tell SQLRace about the configuration sets
                    clientSessionWrapper.UseConfigurationSets(configurationIds, new Dictionary<string, uint>());

                }
                catch (Exception e)
                {
                    // Failures are logged with the data source and session key and are not
                    // rethrown, so Process still returns its results when the session call throws.
                    logger.Error($"Failed to use configuration sets for DataSource: {dataSource}, SessionKey: {sessionKey}. Exception: {e}");
                }
            }
        }

        /// <summary>
        /// Results flagged to use the SQL Race cache are passed on without a commit attempt. All
        /// others are passed on only when TryCreateAndCommitConfigurationSet reports success.
        /// </summary>
        private void CommitConfigs(List<ConfigResult> configResults, string dataSource, string sessionKey)
        {
            var submittableResults = new List<ConfigResult>(configResults.Count);

            foreach (var result in configResults)
            {
                if (result.UseSQLRaceCache)
                {
                    // If the cache is still used, that means we have already commited them, so all of them
                    // are submittable
                    submittableResults.Add(result);
                    continue;
                }

                // A false return drops this configuration from the session hand-off, but not from
                // the list the caller gets back.
                if (configurationDataAccess.TryCreateAndCommitConfigurationSet(result))
                {
                    // Add them to the SetConfiguration List
                    submittableResults.Add(result);
                }
            }

            UseConfigurationSet(submittableResults, dataSource, sessionKey);
        }

        /// <summary>
        /// When SQL Race already holds a set with this identifier, the factories are skipped and
        /// the result carries only the identifier. No parameters, channels or events are built, and
        /// no event definitions are cached for this group.
        /// </summary>
        private ConfigResult CreateConfigResult(string dataSource, string sessionKey, IEnumerable<ParameterDefinition> parameterDefinitions, GroupDefinition groupDefinition, IEnumerable<ConfigEventDefinition> eventDefinitions, string configurationId)
        {
            if (configurationDataAccess.IsConfigurationSetExist(configurationId))
            {
                logger.Info($"Found {configurationId} in SQL Race! Using Existing Config.");
                return new ConfigResult(configurationId);
            }

            // Besides the application group, the factory supplies the parameter groups that end up
            // in the result.
            var (applicationGroup, paramsListGroups) = applicationGroupFactory.Create(groupDefinition);

            var paramsResults = CreateSqlParameters(parameterDefinitions);
            var sqlParameters = paramsResults.parameters;
            var conversions = paramsResults.conversions;
            var sqlChannels = paramsResults.channels;

            (List<EventDefinition> eventDefinitionsList, List<ConversionBase> conversionsList) = CreateSqlEvents(dataSource, sessionKey, eventDefinitions);

            //add the conversions
            conversions.AddRange(conversionsList);

            // Event conversions follow parameter conversions in one list, and the error definition
            // list is always empty on this path.
            return new ConfigResult(sqlChannels, applicationGroup, sqlParameters, eventDefinitionsList, new List<Dto.ErrorDefinitionDto>(), paramsListGroups.ToList(), conversions, configurationId);
        }

        /// <summary>
        /// Outside a virtual session the "VIRT" app is removed from parameters, events and groups,
        /// unless VPS sessions are recorded; in a virtual session all are kept.
        /// </summary>
        private (List<ParameterDefinition>, List<ConfigEventDefinition>, IReadOnlyList<GroupDefinition>) GetFilteredConfig(ConfigurationData packet, IReadOnlyList<GroupDefinition> groupDefinitions)
        {
            // Both lists start as copies of the packet's collections, so the filtering below and
            // the later bucketing never modify the packet itself.
            var (parameterDefinitions, eventDefinitions) = (packet.Parameters.ToList(), packet.Events.ToList());
            // We don't want to listen to VIRT calc results, they are only there to let us now if the session is virtual. This way we can have virtual data sources in
            // production continuing to run.
            if (!recordVpsSessions && clientSessionWrapper.SessionType != "VirtualSession")
            {
                // The match on "VIRT" is exact and case-sensitive. The group list is filtered too,
                // so no result is built for that app.
                parameterDefinitions = packet.Parameters.Where(x => x.AppName != "VIRT").ToList();
                eventDefinitions = packet.Events.Where(x => x.AppName != "VIRT").ToList();
                groupDefinitions = groupDefinitions.Where(x => x.AppName != "VIRT").ToList();
            }

            return new(parameterDefinitions, eventDefinitions, groupDefinitions);
        }

        /// <summary>
        /// Flattens the factory output. Every parameter is kept, all the channels it generates are
        /// appended in order, and a null conversion is skipped.
        /// </summary>
        private (List<ParameterBase> parameters, List<ConversionBase> conversions, List<Channel> channels) CreateSqlParameters(IEnumerable<ParameterDefinition> parameterDefinitions)
        {
            var sqlParameters = new List<ParameterBase>();
            var conversions = new List<ConversionBase>();
            var sqlChannels = new List<Channel>();
            foreach (var p in parameterDefinitions)
            {
                var (parameter, generatedChannels, conversion) = parameterDefinitionFactory.Create(p);

                sqlChannels.AddRange(generatedChannels);
                if (conversion != null)
                {
                    conversions.Add(conversion);
                }

                sqlParameters.Add(parameter);

            }

            return new(sqlParameters, conversions, sqlChannels);
        }

        /// <summary>
        /// Caches each event under (data source, session key, event name), so a later event with
        /// the same name overwrites the earlier entry, even one from another group of the same
        /// packet.
        /// </summary>
        private (List<EventDefinition> eventDefinitions, List<ConversionBase> conversions) CreateSqlEvents(string dataSource, string sessionKey, IEnumerable<ConfigEventDefinition> eventDefinitions)
        {
            var sqlEventDefinitions = new List<EventDefinition>();
            var conversionsList = new List<ConversionBase>();
            foreach (var evt in eventDefinitions)
            {
                // Every event is kept along with all of its conversions, which may be an empty
                // sequence.
                var (sqlEvent, conversions) = eventDefinitionFactory.Create(evt);

                sqlEventDefinitions.Add(sqlEvent);
                conversionsList.AddRange(conversions);

                //Add the Event Definitions to our repository for later use
                sqlRaceSessionConfig.SetEventDefinition((dataSource, sessionKey, evt.Name), sqlEvent);
            }

            return new(sqlEventDefinitions, conversionsList);
        }
    }
}
