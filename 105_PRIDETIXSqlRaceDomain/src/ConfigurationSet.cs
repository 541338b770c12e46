using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A named set of parameters, channels, conversions, groups, event and error definitions that
    /// sessions log with. It is built up with the Add methods and stored once with Commit; a
    /// session then uses it by identifier.
    /// </summary>
    public class ConfigurationSet
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, ParameterBase> parameters = new Dictionary<string, ParameterBase>();
        private readonly Dictionary<uint, IChannel> channels = new Dictionary<uint, IChannel>();
        private readonly Dictionary<string, ConversionBase> conversions = new Dictionary<string, ConversionBase>();
        private readonly Dictionary<string, ApplicationGroup> applicationGroups = new Dictionary<string, ApplicationGroup>();
        private readonly Dictionary<string, ParameterGroup> parameterGroups = new Dictionary<string, ParameterGroup>();
        private readonly Dictionary<string, EventDefinition> eventDefinitions = new Dictionary<string, EventDefinition>();
        private readonly Dictionary<string, ErrorDefinition> errorDefinitions = new Dictionary<string, ErrorDefinition>();

        /// <param name="key">Key of the set (a session key for a session's own set).</param>
        /// <param name="identifier">Name the set is stored and used under.</param>
        /// <param name="description">Free text.</param>
        /// <param name="isNew">True for a set built here and not yet stored.</param>
        /// <param name="minimumVersionToRead">Schema version of the database the set is for.</param>
        /// <param name="session">The session a session-specific set belongs to; null for a shared set.</param>
        /// <param name="transient">True for a set that is only kept in memory.</param>
        internal ConfigurationSet(SessionKey key, string identifier, string description, bool isNew, string minimumVersionToRead, Session session = null, bool transient = false)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentException("Configuration set identifier cannot be null or empty.", nameof(identifier));
            }

            Key = key;
            Identifier = identifier;
            Description = description ?? string.Empty;
            IsNew = isNew;
            MinimumVersionToRead = minimumVersionToRead;
            Session = session;
            IsTransient = transient;
        }

        public SessionKey Key { get; }

        public string Identifier { get; }

        public string Description { get; }

        public string MinimumVersionToRead { get; }

        /// <summary>
        /// Application-specific owner of the set.
        /// </summary>
        public uint OwnerId { get; set; }

        public bool IsTransient { get; }

        /// <summary>
        /// True until the set has been committed (or when it was read back from a database: false).
        /// </summary>
        public bool IsNew { get; private set; }

        /// <summary>
        /// Offset last added to the channel ids of this set (see ApplyChannelOffset).
        /// </summary>
        public uint ChannelOffset { get; private set; }

        internal Session Session { get; }

        /// <summary>
        /// Stores the set; set by the configuration set manager for sets it creates.
        /// </summary>
        internal Action<ConfigurationSet, ParameterChannelGroupMapper> ConfigSetPersistFunc { get; set; }

        public IReadOnlyList<ParameterBase> Parameters => Snapshot(parameters.Values);

        public IReadOnlyList<IChannel> Channels => Snapshot(channels.Values);

        public IReadOnlyList<ConversionBase> Conversions => Snapshot(conversions.Values);

        public IReadOnlyList<ApplicationGroup> ApplicationGroups => Snapshot(applicationGroups.Values);

        public IReadOnlyList<ParameterGroup> ParameterGroups => Snapshot(parameterGroups.Values);

        /// <summary>
        /// Application groups and parameter groups together.
        /// </summary>
        public IReadOnlyList<ParameterGroup> AllParameterGroups => Snapshot(applicationGroups.Values.Cast<ParameterGroup>().Concat(parameterGroups.Values));

        public IReadOnlyList<EventDefinition> EventDefinitions => Snapshot(eventDefinitions.Values);

        public IReadOnlyList<ErrorDefinition> ErrorDefinitions => Snapshot(errorDefinitions.Values);

        /// <summary>
        /// True when the set has channels and all of them are periodic, i.e. the set describes
        /// logged data rather than rows.
        /// </summary>
        public bool IsPeriodicConfigSet
        {
            get
            {
                var all = Channels;
                return all.Count > 0 && all.All(x => x.DataSource == PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType.Periodic);
            }
        }

        public void AddParameter(ParameterBase parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            ThrowIfCommitted();

            lock (sync)
            {
                parameters[parameter.Identifier] = parameter;
            }
        }

        public void AddParameters(IEnumerable<ParameterBase> items)
        {
            foreach (var item in items)
            {
                AddParameter(item);
            }
        }

        public void AddChannel(IChannel channel)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }

            ThrowIfCommitted();

            lock (sync)
            {
                channels[channel.Id] = channel;
            }
        }

        public void AddChannels(IEnumerable<IChannel> items)
        {
            foreach (var item in items)
            {
                AddChannel(item);
            }
        }

        public void AddConversion(ConversionBase conversion)
        {
            if (conversion == null)
            {
                throw new ArgumentNullException(nameof(conversion));
            }

            ThrowIfCommitted();

            lock (sync)
            {
                conversions[conversion.Name] = conversion;
            }
        }

        public void AddConversions(IEnumerable<ConversionBase> items)
        {
            foreach (var item in items)
            {
                AddConversion(item);
            }
        }

        public void AddGroup(ApplicationGroup applicationGroup)
        {
            if (applicationGroup == null)
            {
                throw new ArgumentNullException(nameof(applicationGroup));
            }

            ThrowIfCommitted();

            lock (sync)
            {
                // One group may be given several times with different sub groups: they are merged.
                if (applicationGroups.TryGetValue(applicationGroup.Name, out var existing))
                {
                    existing.MergeSubGroupIdentifiers(applicationGroup.SubGroupIdentifiers);
                    return;
                }

                applicationGroups[applicationGroup.Name] = applicationGroup;
            }
        }

        public void AddGroups(IEnumerable<ApplicationGroup> items)
        {
            foreach (var item in items)
            {
                AddGroup(item);
            }
        }

        public void AddParameterGroup(ParameterGroup parameterGroup)
        {
            if (parameterGroup == null)
            {
                throw new ArgumentNullException(nameof(parameterGroup));
            }

            ThrowIfCommitted();

            lock (sync)
            {
                if (parameterGroups.TryGetValue(parameterGroup.Identifier, out var existing))
                {
                    existing.MergeSubGroupIdentifiers(parameterGroup.SubGroupIdentifiers);
                    return;
                }

                parameterGroups[parameterGroup.Identifier] = parameterGroup;
            }
        }

        public void AddParameterGroups(IEnumerable<ParameterGroup> items)
        {
            foreach (var item in items)
            {
                AddParameterGroup(item);
            }
        }

        public void AddEventDefinition(EventDefinition eventDefinition)
        {
            if (eventDefinition == null)
            {
                throw new ArgumentNullException(nameof(eventDefinition));
            }

            ThrowIfCommitted();

            lock (sync)
            {
                eventDefinitions[eventDefinition.Key] = eventDefinition;
            }
        }

        public void AddEventDefinitions(IEnumerable<EventDefinition> items)
        {
            foreach (var item in items)
            {
                AddEventDefinition(item);
            }
        }

        public void AddErrorDefinition(ErrorDefinition errorDefinition)
        {
            if (errorDefinition == null)
            {
                throw new ArgumentNullException(nameof(errorDefinition));
            }

            ThrowIfCommitted();

            lock (sync)
            {
                errorDefinitions[errorDefinition.ErrorDefinitionName] = errorDefinition;
            }
        }

        public void AddErrorDefinitions(IEnumerable<ErrorDefinition> items)
        {
            foreach (var item in items)
            {
                AddErrorDefinition(item);
            }
        }

        /// <summary>
        /// Replaces the error definitions with the given ones.
        /// </summary>
        internal void SetErrorDefinitions(IEnumerable<ErrorDefinition> items)
        {
            lock (sync)
            {
                errorDefinitions.Clear();
            }

            AddErrorDefinitions(items ?? Enumerable.Empty<ErrorDefinition>());
        }

        /// <summary>
        /// Checks the set before it is stored, with the same rules as a session's own
        /// configuration: the group tree is rooted on application groups, every logged parameter
        /// has at least one channel of this set (by id or by channel key) and gets those channels
        /// attached, and every conversion and parameter group that is named exists in the set.
        /// </summary>
        internal void Validate()
        {
            lock (sync)
            {
                SessionConfigurationBlock.ValidateAndBuildGroupStructure(applicationGroups.Values, parameterGroups);

                var channelsByKey = channels.Values.ToLookup(x => x.ParameterChannelKey);
                foreach (var parameter in parameters.Values.OfType<Parameter>())
                {
                    var parameterChannels = new List<IChannel>();
                    foreach (var channelId in parameter.ChannelIds)
                    {
                        if (!channels.TryGetValue(channelId, out var channel))
                        {
                            throw new ArgumentException($"The channel (in parameter {parameter.Identifier}) with identifier {channelId} has not been added to configuration set {Identifier}.");
                        }

                        parameterChannels.Add(channel);
                    }

                    if (!string.IsNullOrEmpty(parameter.ParameterChannelKey))
                    {
                        parameterChannels.AddRange(channelsByKey[parameter.ParameterChannelKey]);
                    }

                    if (parameterChannels.Count == 0)
                    {
                        throw new ArgumentException($"A parameter must contain at least one channel. Error for parameter: {parameter.Identifier}");
                    }

                    parameter.SetChannels(parameterChannels);
                }

                foreach (var parameter in parameters.Values)
                {
                    ValidateConversionExists(parameter.ConversionFunctionName);
                    foreach (var groupIdentifier in parameter.GroupIdentifiers ?? new List<string>())
                    {
                        if (!parameterGroups.ContainsKey(groupIdentifier))
                        {
                            throw new InvalidOperationException($"Parameter {parameter.Identifier} refers to a parameter group {groupIdentifier} which has not been added to configuration set {Identifier}.");
                        }
                    }
                }

                foreach (var eventDefinition in eventDefinitions.Values)
                {
                    foreach (var conversionName in eventDefinition.ConversionFunctionNames)
                    {
                        ValidateConversionExists(conversionName);
                    }
                }
            }
        }

        private void ValidateConversionExists(string name)
        {
            if (name == null || !conversions.ContainsKey(name))
            {
                throw new ArgumentException($"Conversion \"{name}\" does not exist. Ensure that the conversion has been added to configuration set {Identifier}.");
            }
        }

        public void Commit()
        {
            Commit(null);
        }

        /// <summary>
        /// Validates the set and stores it through the configuration set manager that created it.
        /// A set that no manager persists (created with commitToDatabase false) stays in memory.
        /// After a commit the set cannot be changed or committed again.
        /// </summary>
        public void Commit(ParameterChannelGroupMapper mapper)
        {
            ThrowIfCommitted();
            Validate();

            if (ConfigSetPersistFunc != null)
            {
                ConfigSetPersistFunc(this, mapper);
            }

            IsNew = false;
        }

        /// <summary>
        /// Moves every channel id, and the channel ids of the channel-based parameters, by the
        /// difference between channelOffset and the offset applied so far.
        /// </summary>
        internal void ApplyChannelOffset(uint channelOffset)
        {
            lock (sync)
            {
                uint delta = unchecked(channelOffset - ChannelOffset);
                if (delta == 0)
                {
                    return;
                }

                var moved = channels.Values.Select(x => x.CreateCopy(delta)).ToList();
                channels.Clear();
                foreach (var channel in moved)
                {
                    channels[channel.Id] = channel;
                }

                foreach (var parameter in parameters.Values.OfType<ChannelBasedParameter>())
                {
                    parameter.ApplyChannelOffset(delta);
                }

                ChannelOffset = channelOffset;
            }
        }

        /// <summary>
        /// A committed set is stored as it is and cannot change any more.
        /// </summary>
        private void ThrowIfCommitted()
        {
            if (!IsNew)
            {
                throw new ConfigurationCommittedException(Identifier);
            }
        }

        private IReadOnlyList<T> Snapshot<T>(IEnumerable<T> values)
        {
            lock (sync)
            {
                return values.ToList().AsReadOnly();
            }
        }

        public override string ToString()
        {
            return $"ConfigurationSet {Identifier}: {parameters.Count} parameters, {channels.Count} channels, {conversions.Count} conversions";
        }
    }
}
