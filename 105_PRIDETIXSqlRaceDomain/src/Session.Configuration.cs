using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SELNEVO.Core;
using SELNEVO.RDA.Serialization.PulDeserialization;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;
using PRIDETIX.SqlRace.Domain.Repositories.RDA;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The session's configuration: what the configuration sets it uses define, merged into one
    /// view (parameters by identifier, channels by id, conversions by name, ...).
    /// </summary>
    public partial class Session
    {
        /// <summary>
        /// One lock guards every dictionary below, the pending block and the id counters. Every
        /// view returns a copy taken under it, so callers can enumerate while another thread merges
        /// a configuration set.
        /// </summary>
        private readonly object configurationSync = new object();
        private readonly Dictionary<string, ParameterBase> parameters = new Dictionary<string, ParameterBase>();
        private readonly Dictionary<uint, IChannel> channels = new Dictionary<uint, IChannel>();
        private readonly Dictionary<string, ConversionBase> conversions = new Dictionary<string, ConversionBase>();
        private readonly Dictionary<string, EventDefinition> eventDefinitions = new Dictionary<string, EventDefinition>();
        private readonly Dictionary<string, ErrorDefinition> errorDefinitions = new Dictionary<string, ErrorDefinition>();
        private readonly Dictionary<string, ApplicationGroup> applicationGroups = new Dictionary<string, ApplicationGroup>();
        private readonly Dictionary<string, ParameterGroup> parameterGroups = new Dictionary<string, ParameterGroup>();
        private readonly Dictionary<string, ConfigurationSetMetaData> usedConfigSets = new Dictionary<string, ConfigurationSetMetaData>();
        private SessionConfigurationBlock pendingConfiguration;
        private int sessionConfigurationCount;
        /// <summary>
        /// Generated event ids are handed out from here downwards, skipping ids already defined.
        /// </summary>
        private int nextGeneratedEventId = int.MaxValue;
        /// <summary>
        /// In-memory function channel ids are handed out from here downwards, skipping ids already
        /// used.
        /// </summary>
        private uint nextInMemoryFunctionChannelId = uint.MaxValue;
        /// <summary>
        /// For each parameter id, the next counter suffix to try in GetNextUniqueFunctionId.
        /// </summary>
        private readonly Dictionary<string, int> functionIdCounters = new Dictionary<string, int>();

        #region Views

        /// <summary>
        /// Each read builds a new list, so the result does not follow later merges.
        /// </summary>
        public override ReadOnlyCollection<ApplicationGroup> ApplicationGroups => Snapshot(applicationGroups.Values);

        public override ReadOnlyCollection<ConversionBase> Conversions => Snapshot(conversions.Values);

        public override ReadOnlyCollection<ErrorDefinition> ErrorDefinitions => Snapshot(errorDefinitions.Values);

        public override ReadOnlyCollection<EventDefinition> EventDefinitions => Snapshot(eventDefinitions.Values);

        public override ReadOnlyCollection<ParameterBase> Parameters => Snapshot(parameters.Values);

        /// <summary>
        /// These internal views go through the public snapshots, so they are copies too.
        /// </summary>
        internal IEnumerable<ApplicationGroup> ApplicationGroupsInternal => ApplicationGroups;

        internal IEnumerable<ParameterBase> ParametersInternal => Parameters;

        internal IEnumerable<ConversionBase> ConversionsInternal => Conversions;

        internal IEnumerable<ErrorDefinition> ErrorDefinitionsInternal => ErrorDefinitions;

        internal IEnumerable<EventDefinition> EventDefinitionsInternal => EventDefinitions;

        /// <summary>
        /// The names are copied into a list, so later merges do not show in it.
        /// </summary>
        internal IEnumerable<string> ApplicationGroupNames => ApplicationGroups.Select(x => x.Name).ToList();

        /// <summary>
        /// The parameters by identifier.
        /// </summary>
        internal IDictionary<string, ParameterBase> SessionParameters
        {
            get
            {
                lock (configurationSync)
                {
                    return new Dictionary<string, ParameterBase>(parameters);
                }
            }
        }

        /// <summary>
        /// The parameters that restricted data access leaves visible, by identifier.
        /// </summary>
        internal IDictionary<string, ParameterBase> ParametersFilteredByRda
        {
            get
            {
                lock (configurationSync)
                {
                    // Rda true marks a parameter as restricted, so only those with Rda false are
                    // kept.
                    return parameters.Where(x => !x.Value.Rda).ToDictionary(x => x.Key, x => x.Value);
                }
            }
        }

        /// <summary>
        /// The channels of the session's configuration.
        /// </summary>
        public IEnumerable<IChannel> Channels => UniqueChannels.Values;

        internal IDictionary<uint, IChannel> UniqueChannels
        {
            get
            {
                lock (configurationSync)
                {
                    return new Dictionary<uint, IChannel>(channels);
                }
            }
        }

        internal Dictionary<uint, Channel> UniqueChannelsLookup
        {
            get
            {
                lock (configurationSync)
                {
                    // Only Channel instances are kept; other IChannel implementations are left
                    // out. Ids cannot repeat, because channels is keyed by channel id.
                    return channels.Values.OfType<Channel>().ToDictionary(x => x.Id);
                }
            }
        }

        internal Dictionary<string, ConversionBase> UniqueConversions
        {
            get
            {
                lock (configurationSync)
                {
                    return new Dictionary<string, ConversionBase>(conversions);
                }
            }
        }

        internal Dictionary<string, EventDefinition> UniqueEventDefinitions
        {
            get
            {
                lock (configurationSync)
                {
                    return new Dictionary<string, EventDefinition>(eventDefinitions);
                }
            }
        }

        /// <summary>
        /// The configuration sets the session uses, by identifier, with the channel offset each
        /// was merged at.
        /// </summary>
        internal IDictionary<string, ConfigurationSetMetaData> UsedConfigSets
        {
            get
            {
                lock (configurationSync)
                {
                    return new Dictionary<string, ConfigurationSetMetaData>(usedConfigSets);
                }
            }
        }

        /// <summary>
        /// The configuration sets the session uses; null while it uses none yet.
        /// </summary>
        internal IDictionary<string, ConfigurationSetMetaData> SessionConfiguration
        {
            get
            {
                lock (configurationSync)
                {
                    // Null, not an empty dictionary, while no set is used, so callers can test for
                    // null.
                    return usedConfigSets.Count == 0 ? null : new Dictionary<string, ConfigurationSetMetaData>(usedConfigSets);
                }
            }
        }

        /// <summary>
        /// The live Values collection is copied inside the lock. Enumerating it outside the lock
        /// could race with a merge.
        /// </summary>
        private ReadOnlyCollection<T> Snapshot<T>(IEnumerable<T> values)
        {
            lock (configurationSync)
            {
                return values.ToList().AsReadOnly();
            }
        }

        #endregion

        #region Lookups

        public override ParameterBase GetParameter(string parameterIdentifier)
        {
            var parameter = GetParameterOrDefault(parameterIdentifier);
            if (parameter == null)
            {
                // Unlike GetParameterOrDefault, a missing parameter is an error here.
                throw new KeyNotFoundException($"Parameter {parameterIdentifier} is not in session {Identifier}");
            }

            return parameter;
        }

        public override ParameterBase GetParameterOrDefault(string parameterIdentifier)
        {
            return GetParameterInSession(parameterIdentifier);
        }

        public override bool ContainsParameter(string parameterIdentifier)
        {
            return ContainsParameterInSession(parameterIdentifier);
        }

        /// <summary>
        /// This session's own parameter, whatever other sessions are combined with it.
        /// </summary>
        internal ParameterBase GetParameterInSession(string parameterIdentifier)
        {
            // A null identifier gives null rather than reaching the dictionary, which would throw
            // ArgumentNullException.
            if (parameterIdentifier == null)
            {
                return null;
            }

            lock (configurationSync)
            {
                parameters.TryGetValue(parameterIdentifier, out var parameter);
                return parameter;
            }
        }

        internal bool ContainsParameterInSession(string parameterIdentifier)
        {
            return GetParameterInSession(parameterIdentifier) != null;
        }

        /// <summary>
        /// A session on its own has no combined sessions: its own parameter.
        /// </summary>
        internal ParameterBase GetParameterInCombinedSessions(string parameterIdentifier)
        {
            return GetParameterInSession(parameterIdentifier);
        }

        /// <summary>
        /// The parameters that belong to the parameter group or application group of that name.
        /// </summary>
        public override IReadOnlyList<ParameterBase> GetParametersForGroup(string group)
        {
            lock (configurationSync)
            {
                // A parameter matches by group identifier or by application name. One with null
                // GroupIdentifiers can still match by its application name.
                return parameters.Values
                    .Where(x => (x.GroupIdentifiers != null && x.GroupIdentifiers.Contains(group)) || x.ApplicationName == group)
                    .ToList()
                    .AsReadOnly();
            }
        }

        public override ConversionBase GetConversion(string conversionName)
        {
            lock (configurationSync)
            {
                // Unlike GetParameterInSession, a null name reaches the dictionary and throws
                // ArgumentNullException.
                conversions.TryGetValue(conversionName, out var conversion);
                return conversion;
            }
        }

        public override EventDefinition GetEventDefinition(string key)
        {
            lock (configurationSync)
            {
                eventDefinitions.TryGetValue(key, out var eventDefinition);
                return eventDefinition;
            }
        }

        /// <summary>
        /// The error definition whose current or logged error parameter this is, or null.
        /// </summary>
        internal ErrorDefinition GetErrorDefinitionForParameter(string parameterIdentifier)
        {
            lock (configurationSync)
            {
                // A linear scan. If several definitions name this parameter, the first in
                // dictionary order is returned.
                return errorDefinitions.Values.FirstOrDefault(x => x.CurrentErrorIdentifier == parameterIdentifier || x.LoggedErrorIdentifier == parameterIdentifier);
            }
        }

        /// <summary>
        /// Throws when a conversion that an item refers to is not in the session.
        /// </summary>
        internal void ValidateThatConversionsAlreadyExistOnSession(IEnumerable<string> conversionNames)
        {
            lock (configurationSync)
            {
                // Stops at the first missing name; no conversion is added.
                foreach (var name in conversionNames)
                {
                    if (!conversions.ContainsKey(name))
                    {
                        throw new ArgumentException($"Conversion \"{name}\" does not exist. Ensure that the conversion has been added to the session.");
                    }
                }
            }
        }

        #endregion

        #region Configuration sets

        /// <summary>
        /// A configuration set of this session's own, stored in the session when committed.
        /// </summary>
        public override ConfigurationSet CreateConfiguration()
        {
            ThrowIfDisposed();
            // The identifier comes from the session's counter, for example "{Key}_3" for the third
            // set.
            var configurationSet = new ConfigurationSet(Key, NextSessionConfigurationIdentifier(), Identifier, true, MinimumVersionToRead, this);
            // Commit goes through CommitSessionConfiguration: stored first, then merged.
            configurationSet.ConfigSetPersistFunc = CommitSessionConfiguration;
            return configurationSet;
        }

        /// <summary>
        /// A configuration set of this session's own that is only merged into the session, never
        /// stored (generated events and function outputs).
        /// </summary>
        internal ConfigurationSet CreateTransientConfiguration()
        {
            ThrowIfDisposed();
            var configurationSet = new ConfigurationSet(Key, NextSessionConfigurationIdentifier(), Identifier, true, MinimumVersionToRead, this, true);
            // The mapper is ignored and nothing is stored. The set is only merged, at offset 0.
            configurationSet.ConfigSetPersistFunc = (set, mapper) => MergeConfigurationSet(set, 0);
            return configurationSet;
        }

        /// <summary>
        /// Merges the configuration of a mounted session into this session, as a configuration
        /// set of its own that is never stored.
        /// </summary>
        internal void UseMountedConfiguration(SELNEVO.Configuration.Configuration configuration)
        {
            var configurationSet = CreateTransientConfiguration();
            MountedSessions.MountedConfigurationSetBuilder.AddTo(configurationSet, configuration);
            // Commit runs the transient persist function, so the mounted configuration is merged
            // but not stored.
            configurationSet.Commit();
        }

        private string NextSessionConfigurationIdentifier()
        {
            lock (configurationSync)
            {
                // The counter only rises, so identifiers from this session object never repeat.
                sessionConfigurationCount++;
                return $"{Key}_{sessionConfigurationCount}";
            }
        }

        private void CommitSessionConfiguration(ConfigurationSet configurationSet, ParameterChannelGroupMapper mapper)
        {
            // The mapper is built from the parameters the session holds before this set is merged.
            mapper ??= new ParameterChannelGroupMapper(ParametersInternal, configurationSet.Parameters);
            // Stored before the merge. If the repository throws, the session's dictionaries are
            // unchanged.
            ServiceLocator.GetInstance<ISessionConfigurationRepository>(SessionContext).CommitConfiguration(configurationSet, Id, mapper);
            MergeConfigurationSet(configurationSet, 0);
        }

        /// <summary>
        /// Uses a stored logging configuration set (by identifier) for this session, with its
        /// channel ids as they are.
        /// </summary>
        public void UseLoggingConfigurationSet(string configSetIdentifier)
        {
            UseLoggingConfigurationSet(configSetIdentifier, 0);
        }

        /// <summary>
        /// Uses a stored logging configuration set for this session, with channelOffset added to
        /// its channel ids. The session configuration repository loads the set into the session;
        /// the use is recorded so that a later load of the session uses the set again.
        /// </summary>
        public void UseLoggingConfigurationSet(string configSetIdentifier, uint channelOffset)
        {
            // An empty identifier is rejected before the disposed check and before any repository
            // call.
            if (string.IsNullOrEmpty(configSetIdentifier))
            {
                throw new ArgumentException("Configuration set identifier cannot be null or empty.", nameof(configSetIdentifier));
            }

            ThrowIfDisposed();
            var repository = ServiceLocator.GetInstance<ISessionConfigurationRepository>(SessionContext);
            var metaData = repository.LoadLoggingConfigurationSet(this, configSetIdentifier, channelOffset);
            if (metaData == null)
            {
                // The repository returns null when no set has this identifier.
                throw new ArgumentException($"Configuration set {configSetIdentifier} was not found", nameof(configSetIdentifier));
            }

            lock (configurationSync)
            {
                // Keyed by set identifier, so using the same set again replaces its entry and its
                // offset.
                usedConfigSets[metaData.Identifier] = metaData;
            }

            // The mapping is stored after the in-memory record, and only for a set that was found.
            repository.PersistSessionConfigurationSetMappings(Id, metaData);
        }

        /// <summary>
        /// Loads the configuration sets the session was recorded with.
        /// </summary>
        public override void LoadConfiguration()
        {
            ThrowIfDisposed();
            ServiceLocator.GetInstance<ISessionConfigurationRepository>(SessionContext).LoadLoggingConfigurationSets(this, true);
        }

        [Obsolete("LoadParameters(IEnumerable<string>) is not implemented and will be removed in a future version")]
        public override void LoadParameters(IEnumerable<string> parameterIdentifiers)
        {
            throw new NotSupportedException("LoadParameters is not supported; the whole configuration is loaded with the session.");
        }

        [Obsolete("LoadRemainingParameters() is not implemented and will be removed in a future version")]
        public override void LoadRemainingParameters()
        {
            throw new NotSupportedException("LoadRemainingParameters is not supported; the whole configuration is loaded with the session.");
        }

        /// <summary>
        /// Adds what a configuration set defines to the session: its channel ids (and those of its
        /// parameters) moved by channelOffset, channels made known to the data stores, and the
        /// configuration events raised.
        /// </summary>
        internal void MergeConfigurationSet(ConfigurationSet configurationSet, uint channelOffset)
        {
            // Applied to the set before any of its contents are read, so every dictionary below
            // receives the moved ids.
            configurationSet.ApplyChannelOffset(channelOffset);

            // New channels are collected under the lock and announced to the channel context after
            // it is released.
            var newChannels = new List<IChannel>();
            lock (configurationSync)
            {
                foreach (var group in configurationSet.ApplicationGroups)
                {
                    // An existing group object is kept and only gains the new sub-group
                    // identifiers.
                    if (applicationGroups.TryGetValue(group.Name, out var existing))
                    {
                        existing.MergeSubGroupIdentifiers(group.SubGroupIdentifiers);
                    }
                    else
                    {
                        applicationGroups[group.Name] = group;
                    }
                }

                foreach (var group in configurationSet.ParameterGroups)
                {
                    if (parameterGroups.TryGetValue(group.Identifier, out var existing))
                    {
                        existing.MergeSubGroupIdentifiers(group.SubGroupIdentifiers);
                    }
                    else
                    {
                        parameterGroups[group.Identifier] = group;
                    }
                }

                foreach (var conversion in configurationSet.Conversions)
                {
                    // Conversions, event definitions and error definitions with a name already
                    // present are replaced by the newer one.
                    conversions[conversion.Name] = conversion;
                }

                foreach (var channel in configurationSet.Channels)
                {
                    // Channels keep the first definition. An id already present is neither
                    // replaced nor announced again.
                    if (!channels.ContainsKey(channel.Id))
                    {
                        channels[channel.Id] = channel;
                        newChannels.Add(channel);
                    }
                }

                foreach (var parameter in configurationSet.Parameters)
                {
                    // Merges only when both the held and the new parameter are channel-based. Then
                    // the channels are added to the existing object. In every other case the new
                    // parameter replaces the old one.
                    if (parameters.TryGetValue(parameter.Identifier, out var existing) && existing is ChannelBasedParameter existingChannelBased && parameter is ChannelBasedParameter channelBased)
                    {
                        existingChannelBased.MergeChannelIds(channelBased.ChannelIds);
                        existingChannelBased.MergeChannels(channelBased.Channels);
                    }
                    else
                    {
                        parameters[parameter.Identifier] = parameter;
                    }
                }

                foreach (var eventDefinition in configurationSet.EventDefinitions)
                {
                    eventDefinitions[eventDefinition.Key] = eventDefinition;
                }

                foreach (var errorDefinition in configurationSet.ErrorDefinitions)
                {
                    // Each error definition is stamped with this session's key before it is
                    // stored.
                    errorDefinition.SessionKey = Key;
                    errorDefinitions[errorDefinition.ErrorDefinitionName] = errorDefinition;
                }

                // Every merged set is recorded with the offset it was merged at, transient sets
                // included.
                usedConfigSets[configurationSet.Identifier] = new ConfigurationSetMetaData(configurationSet.Identifier, channelOffset, configurationSet.IsPeriodicConfigSet);
            }

            // Without a channel context, the channels are still in the dictionary but no data
            // store is told about them.
            if (SessionChannelContext != null)
            {
                foreach (var channel in newChannels)
                {
                    // In-memory channels are registered as function channels; all others as logged
                    // channels.
                    if (channel.InMemory)
                    {
                        SessionChannelContext.AddFunctionChannel(channel);
                    }
                    else
                    {
                        SessionChannelContext.AddChannel(channel);
                    }
                }
            }

            // Rebuilt after the channels are known, so error channel ids can resolve to their
            // parameters.
            errorProcessor?.PrepareErrorChannelIdToParameterIdTable();

            // Events are raised last and outside the lock, so handlers see the whole set merged
            // and can read the views without blocking.
            var events = new Dictionary<SessionEventType, SessionEventInformation>();
            BuildEventListToFire(events, configurationSet);
            foreach (var information in events.Values)
            {
                information.RaiseConfigurationEvent();
            }
        }

        /// <summary>
        /// Adds to events the session events that a configuration set brings (parameters,
        /// channels, conversions, ... added, and one configuration processed), merging counts into
        /// events already listed, so that several sets raise each event once.
        /// </summary>
        internal void BuildEventListToFire(Dictionary<SessionEventType, SessionEventInformation> events, ConfigurationSet configurationSet)
        {
            void Add(SessionEventType eventType, EventHandler<SessionEventArgs> handler, bool hasItems)
            {
                // ConfigurationProcessed is always listed. The other events are listed only when
                // the set brings items of that kind.
                if (!hasItems && eventType != SessionEventType.ConfigurationProcessed)
                {
                    return;
                }

                // Merging into an entry already listed makes several sets raise each event once.
                if (events.TryGetValue(eventType, out var information))
                {
                    information.Merge(configurationSet);
                }
                else
                {
                    events[eventType] = new SessionEventInformation(Key, handler, eventType, configurationSet);
                }
            }

            Add(SessionEventType.ApplicationGroupsAdded, ApplicationGroupsAdded, configurationSet.ApplicationGroups.Count > 0);
            Add(SessionEventType.ConversionsAdded, ConversionsAdded, configurationSet.Conversions.Count > 0);
            Add(SessionEventType.ChannelsAdded, ChannelsAdded, configurationSet.Channels.Count > 0);
            Add(SessionEventType.ParametersAdded, ParametersAdded, configurationSet.Parameters.Count > 0);
            Add(SessionEventType.EventDefinitionsAdded, EventDefinitionsAdded, configurationSet.EventDefinitions.Count > 0);
            Add(SessionEventType.ErrorDefinitionAdded, ErrorDefinitionsAdded, configurationSet.ErrorDefinitions.Count > 0);
            Add(SessionEventType.ConfigurationProcessed, ConfigurationProcessed, true);
        }

        /// <summary>
        /// Raises the session event of a configuration change, for changes that arrive whole
        /// (a server's configuration message, a combined session's child).
        /// </summary>
        internal void RaiseConfigurationEvent(SessionEventType eventType)
        {
            // Nothing is raised when no one subscribes or the type has no handler.
            ConfigurationEventHandler(eventType)?.Invoke(this, new SessionEventArgs(eventType, Key));
        }

        internal void RaiseConfigurationEvent(SessionEventType eventType, MessageBase message)
        {
            // A null message gives an empty text, never null.
            ConfigurationEventHandler(eventType)?.Invoke(this, new SessionEventArgs(eventType, Key, message?.ToString() ?? string.Empty));
        }

        private EventHandler<SessionEventArgs> ConfigurationEventHandler(SessionEventType eventType)
        {
            switch (eventType)
            {
                case SessionEventType.ApplicationGroupsAdded:
                    return ApplicationGroupsAdded;
                case SessionEventType.ChannelsAdded:
                    return ChannelsAdded;
                case SessionEventType.ConfigurationProcessed:
                    return ConfigurationProcessed;
                case SessionEventType.ConversionsAdded:
                    return ConversionsAdded;
                case SessionEventType.ErrorDefinitionAdded:
                // Removal of an error definition is raised through the same handler as addition.
                case SessionEventType.ErrorDefinitionRemoved:
                    return ErrorDefinitionsAdded;
                case SessionEventType.EventDefinitionsAdded:
                    return EventDefinitionsAdded;
                case SessionEventType.ParametersAdded:
                    return ParametersAdded;
                case SessionEventType.FunctionParametersAdded:
                    return FunctionParametersAdded;
                case SessionEventType.FunctionParametersRemoved:
                    return FunctionParametersRemoved;
                case SessionEventType.RdaParametersAdded:
                // RDA additions and removals share one handler; the event type in the arguments
                // tells them apart.
                case SessionEventType.RdaParametersRemoved:
                    return RdaParametersChanged;
                case SessionEventType.RdaEventsDefinitionsChanged:
                    return RdaEventDefinitionsChanged;
                default:
                    return null;
            }
        }

        /// <summary>
        /// What the session holds, for the summary view (deprecated).
        /// </summary>
        [Obsolete("SessionSummaryInformation is deprecated and will be removed in future releases")]
        internal SessionSummaryInformation SummaryInformation => new SessionSummaryInformation(this, Parameters, ApplicationGroups, EventDefinitions, Events, Conversions);

        #endregion

        #region Session-level configuration (BeginConfiguration ... EndConfiguration)

        /// <summary>
        /// Starts collecting groups, conversions, channels, parameters and event definitions that
        /// EndConfiguration validates and adds to the session in one go.
        /// </summary>
        public void BeginConfiguration()
        {
            ThrowIfDisposed();
            lock (configurationSync)
            {
                // Calling this again discards whatever was collected since the last call.
                pendingConfiguration = new SessionConfigurationBlock((Guid)Key);
            }
        }

        private SessionConfigurationBlock PendingConfiguration
        {
            get
            {
                lock (configurationSync)
                {
                    // Adding without BeginConfiguration starts a block on first use. The block is
                    // used outside the lock.
                    return pendingConfiguration ??= new SessionConfigurationBlock((Guid)Key);
                }
            }
        }

        public void AddGroup(ApplicationGroup applicationGroup)
        {
            PendingConfiguration.AddGroup(applicationGroup);
        }

        public void AddParameterGroup(ParameterGroup parameterGroup)
        {
            PendingConfiguration.AddParameterGroup(parameterGroup);
        }

        public void AddConversion(ConversionBase conversion)
        {
            PendingConfiguration.AddConversions(new[] { conversion });
        }

        public void AddChannel(Channel channel)
        {
            PendingConfiguration.AddChannel(channel);
        }

        public void AddParameter(ParameterBase parameter)
        {
            PendingConfiguration.AddParameters(new[] { parameter });
        }

        public void AddEventDefinition(EventDefinition eventDefinition)
        {
            PendingConfiguration.AddEventDefinitions(new[] { eventDefinition });
        }

        /// <summary>
        /// Adds an error definition read for this session (for example from an imported file),
        /// under its name, as the configuration sets' error definitions are.
        /// </summary>
        internal void AddErrorDefinition(ErrorDefinition errorDefinition)
        {
            lock (configurationSync)
            {
                // Replaces any error definition of the same name. No event is raised and no set is
                // recorded.
                errorDefinition.SessionKey = Key;
                errorDefinitions[errorDefinition.ErrorDefinitionName] = errorDefinition;
            }
        }

        /// <summary>
        /// Validates what was collected since BeginConfiguration against the session and stores
        /// it as one of the session's own configuration sets.
        /// </summary>
        public void EndConfiguration()
        {
            SessionConfigurationBlock block;
            lock (configurationSync)
            {
                // The block is taken and cleared in one step, so a second EndConfiguration throws.
                // The collected items are gone even if validation below fails.
                block = pendingConfiguration;
                pendingConfiguration = null;
            }

            if (block == null)
            {
                throw new InvalidOperationException("EndConfiguration called without BeginConfiguration");
            }

            // Validation runs before a set is built. If it throws, nothing is stored or merged.
            block.ValidateAndBuild(this);

            var configurationSet = new ConfigurationSet(Key, NextSessionConfigurationIdentifier(), Identifier, true, MinimumVersionToRead, this);
            configurationSet.AddGroups(block.ApplicationGroups);
            configurationSet.AddParameterGroups(block.ParameterGroups);
            configurationSet.AddConversions(block.Conversions);
            // Only channels that the session does not already hold as Channel instances are added.
            configurationSet.AddChannels(block.GetNewChannels(UniqueChannelsLookup).Values);
            configurationSet.AddParameters(block.Parameters);
            configurationSet.AddEventDefinitions(block.EventDefinitions);

            // The mapper is built from the session's parameters before this block is merged.
            var mapper = new ParameterChannelGroupMapper(ParametersInternal, block.Parameters);
            // With a transient context the set is only merged; otherwise it is stored, then
            // merged.
            if (IsTransientContext)
            {
                MergeConfigurationSet(configurationSet, 0);
            }
            else
            {
                CommitSessionConfiguration(configurationSet, mapper);
            }
        }

        /// <summary>
        /// No connection context at all counts as transient.
        /// </summary>
        private bool IsTransientContext => SessionContext?.ConnectionContext == null || SessionContext.ConnectionContext.DataPersistence == DataPersistence.Transient;

        #endregion

        #region Configuration given whole (remote sessions, imports)

        internal void SetParameters(IEnumerable<ParameterBase> items, IDictionary<uint, Channel> channelsById)
        {
            lock (configurationSync)
            {
                // The Set methods replace the whole content. They raise no events and record no
                // used set. A repeated identifier keeps the last item.
                parameters.Clear();
                foreach (var parameter in items)
                {
                    parameters[parameter.Identifier] = parameter;
                }

                // Channels are replaced along with parameters, so the two stay consistent with
                // each other.
                channels.Clear();
                foreach (var channel in channelsById.Values)
                {
                    channels[channel.Id] = channel;
                }
            }
        }

        internal void SetConversions(IEnumerable<ConversionBase> items)
        {
            lock (configurationSync)
            {
                conversions.Clear();
                foreach (var conversion in items)
                {
                    conversions[conversion.Name] = conversion;
                }
            }
        }

        internal void SetApplicationGroups(IEnumerable<ApplicationGroup> items)
        {
            lock (configurationSync)
            {
                applicationGroups.Clear();
                foreach (var group in items)
                {
                    applicationGroups[group.Name] = group;
                }
            }
        }

        internal void SetEventDefinitions(IEnumerable<EventDefinition> items)
        {
            lock (configurationSync)
            {
                eventDefinitions.Clear();
                foreach (var eventDefinition in items)
                {
                    eventDefinitions[eventDefinition.Key] = eventDefinition;
                }
            }
        }

        #endregion

        #region Restricted data access

        /// <summary>
        /// Makes the listed parameters of an application visible (not restricted) and tells
        /// subscribers.
        /// </summary>
        internal void UpdateRdaParameters(string applicationName, IEnumerable<string> unrestrictedIdentifiers)
        {
            // Only clears restriction: parameters not listed keep their current Rda value. The
            // event is raised even when nothing matched.
            var unrestricted = new HashSet<string>(unrestrictedIdentifiers);
            lock (configurationSync)
            {
                foreach (var parameter in parameters.Values.Where(x => x.ApplicationName == applicationName && unrestricted.Contains(x.Identifier)))
                {
                    parameter.Rda = false;
                }
            }

            RdaParametersChanged?.Invoke(this, new SessionEventArgs(SessionEventType.RdaParametersAdded, Key));
        }

        /// <summary>
        /// Applies an application's RDA setting to its parameters: all visible, all restricted, or
        /// the listed ones visible and the others restricted.
        /// </summary>
        internal override void UpdateRdaSettings(uint applicationId, RdaSettings rdaSettings)
        {
            lock (configurationSync)
            {
                // Parameters are matched by application name: every group with this application
                // id, plus the name carried in the settings.
                var applicationNames = new HashSet<string>(applicationGroups.Values.Where(x => x.ApplicationId == applicationId).Select(x => x.Name));
                applicationNames.Add(rdaSettings.ApplicationName);
                // A null list counts as empty. Under a listing setting, every parameter of the
                // application then becomes restricted.
                var listed = new HashSet<string>(rdaSettings.ListParameters ?? new List<string>());

                foreach (var parameter in parameters.Values.Where(x => applicationNames.Contains(x.ApplicationName)))
                {
                    switch (rdaSettings.RdaSetting)
                    {
                        case RdaSetting.AllParametersAreUnrestricted:
                            parameter.Rda = false;
                            break;
                        case RdaSetting.AllParametersAreRestricted:
                            parameter.Rda = true;
                            break;
                        // Any setting other than the two "all" settings means the listed
                        // parameters are visible and the rest restricted.
                        default:
                            parameter.Rda = !listed.Contains(parameter.Identifier);
                            break;
                    }
                }
            }

            // Both events are raised outside the lock, whatever changed.
            RdaParametersChanged?.Invoke(this, new SessionEventArgs(SessionEventType.RdaParametersAdded, Key));
            RdaEventDefinitionsChanged?.Invoke(this, new SessionEventArgs(SessionEventType.RdaEventsDefinitionsChanged, Key));
        }

        internal void AddUnlockList(IParameterUnlockList unlockList)
        {
            ServiceLocator.GetInstance<ISessionConfigurationRepository>(SessionContext).AddUnlockList(unlockList);
        }

        internal void AddUnlockList(string checksum, uint applicationId)
        {
            ServiceLocator.GetInstance<ISessionConfigurationRepository>(SessionContext).AddUnlockList(checksum, applicationId);
        }

        internal UnlockListDalResult GetUnlockListForSerializer()
        {
            return ServiceLocator.GetInstance<ISessionConfigurationRepository>(SessionContext).GetUnlockListForSerializer();
        }

        #endregion

        #region Identifiers handed out

        /// <summary>
        /// A function id not used yet in this session: the parameter id, then the parameter id
        /// with a counter.
        /// </summary>
        public override string GetNextUniqueFunctionId(string parameterId)
        {
            lock (configurationSync)
            {
                // An id seen for the first time starts at 0, so the first candidate is the bare
                // id.
                functionIdCounters.TryGetValue(parameterId, out var count);
                string candidate;
                // Example: with "P" and "P_1" present, 0 and 1 are skipped and "P_2" is returned;
                // 3 is kept for the next call. The candidate is not added to the parameters, so
                // only the stored counter keeps it from being handed out twice.
                do
                {
                    candidate = count == 0 ? parameterId : $"{parameterId}_{count}";
                    count++;
                }
                while (parameters.ContainsKey(candidate));

                functionIdCounters[parameterId] = count;
                return candidate;
            }
        }

        /// <summary>
        /// Channel ids for in-memory function channels are taken from the top of the range
        /// downwards, away from logged channel ids.
        /// </summary>
        internal uint GetNextChannelIdForInMemoryFunctionChannel()
        {
            lock (configurationSync)
            {
                // Ids already held by channels are skipped.
                while (channels.ContainsKey(nextInMemoryFunctionChannelId))
                {
                    nextInMemoryFunctionChannelId--;
                }

                // The returned id is consumed even before its channel is added, so two calls never
                // get the same id. For example, the first call returns uint.MaxValue and the next
                // uint.MaxValue - 1.
                return nextInMemoryFunctionChannelId--;
            }
        }

        /// <summary>
        /// Event definition ids for generated events are taken from the top of the range
        /// downwards, away from logged definitions.
        /// </summary>
        internal int GetNextEventIdForGeneratedEvents()
        {
            lock (configurationSync)
            {
                // A linear scan over all definitions for each candidate id.
                while (eventDefinitions.Values.Any(x => x.EventDefinitionId == nextGeneratedEventId))
                {
                    nextGeneratedEventId--;
                }

                // The returned id is consumed, as for channel ids: int.MaxValue first, then
                // int.MaxValue - 1.
                return nextGeneratedEventId--;
            }
        }

        #endregion
    }
}
