namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using PRIDETIX.SqlRace.Domain.Extensions;

    /// <summary>
    /// A block of configuration that can be committed to the database.
    /// </summary>
    internal class SessionConfigurationBlock
    {
        private readonly Dictionary<string, ConversionBase> uncommittedConversions;
        private readonly Dictionary<uint, Channel> uncommittedChannels;
        private readonly List<ParameterBase> uncommittedParameters;
        private readonly Dictionary<string, ApplicationGroup> uncommittedGroups;
        private readonly List<EventDefinition> uncommittedEventDefinitions;
        private readonly Dictionary<string, ParameterGroup> uncommittedParameterGroups;

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionConfigurationBlock"/> class.
        /// </summary>
        /// <param name="sessionKey">The session key.</param>
        public SessionConfigurationBlock(Guid sessionKey)
        {
            this.SessionKey = sessionKey;
            this.uncommittedConversions = new Dictionary<string, ConversionBase>();
            this.uncommittedParameters = new List<ParameterBase>();
            this.uncommittedGroups = new Dictionary<string, ApplicationGroup>();
            this.uncommittedEventDefinitions = new List<EventDefinition>();
            this.uncommittedParameterGroups = new Dictionary<string, ParameterGroup>();
            this.uncommittedChannels = new Dictionary<uint, Channel>();
        }

        #region Properties

        /// <summary>
        /// Gets the unprocessed parameters.
        /// </summary>
        public List<ParameterBase> Parameters
        {
            get
            {
                return this.uncommittedParameters;
            }
        }

        /// <summary>
        /// Gets the unprocessed channels.
        /// </summary>
        public List<Channel> Channels
        {
            get
            {
                // Each call builds a new list, so changes to the returned list do not affect the
                // block. Parameters and EventDefinitions, by contrast, return the live internal
                // lists.
                return this.uncommittedChannels.Values.ToList();
            }
        }

        /// <summary>
        /// Gets the unprocessed conversions.
        /// </summary>
        public List<ConversionBase> Conversions
        {
            get
            {
                return this.uncommittedConversions.Values.ToList();
            }
        }

        /// <summary>
        /// Gets the event definitions that have been configured.
        /// </summary>
        public List<EventDefinition> EventDefinitions
        {
            get
            {
                return this.uncommittedEventDefinitions;
            }
        }

        /// <summary>
        /// Gets the application groups that have been configured.
        /// </summary>
        /// <value>The application groups.</value>
        public List<ApplicationGroup> ApplicationGroups
        {
            get
            {
                return this.uncommittedGroups.Values.ToList();
            }
        }

        /// <summary>
        /// Gets the configured parameter groups.
        /// </summary>
        /// <value>The parameter groups.</value>
        public List<ParameterGroup> ParameterGroups
        {
            get
            {
                return this.uncommittedParameterGroups.Values.ToList();
            }
        }

        /// <summary>
        /// Gets the session key.
        /// </summary>
        /// <value>The session key.</value>
        public Guid SessionKey
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// Adds the group.
        /// </summary>
        /// <param name="applicationGroup">The application group.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="applicationGroup"/> is <see langword="null"/>.</exception>
        public void AddGroup(ApplicationGroup applicationGroup)
        {
            if (applicationGroup == null)
            {
                throw new ArgumentNullException("applicationGroup");
            }

            ApplicationGroup existingGroup;

            // we can have multiple categorisations of the same channel
            // therefore, check if it's already been added
            if (this.uncommittedGroups.TryGetValue(applicationGroup.Name, out existingGroup))
            {
                existingGroup.MergeSubGroupIdentifiers(applicationGroup.SubGroupIdentifiers);
                return;
            }

            applicationGroup.MergeSubGroupIdentifiers(applicationGroup.SubGroupIdentifiers);
            this.uncommittedGroups[applicationGroup.Name] = applicationGroup;
        }

        /// <summary>
        /// Adds the parameter group.
        /// </summary>
        /// <param name="parameterGroup">The parameter group.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="parameterGroup"/>is <see langword="null"/></exception>
        public void AddParameterGroup(ParameterGroup parameterGroup)
        {
            if (parameterGroup == null)
            {
                throw new ArgumentNullException("parameterGroup");
            }

            ParameterGroup existingParameterGroup;

            // we can have multiple categorisations of the same channel
            // therefore, check if it's already been added
            if (this.uncommittedParameterGroups.TryGetValue(parameterGroup.Identifier, out existingParameterGroup))
            {
                existingParameterGroup.MergeSubGroupIdentifiers(parameterGroup.SubGroupIdentifiers);
            }
            else
            {
                this.uncommittedParameterGroups[parameterGroup.Identifier] = parameterGroup;
            }
        }

        /// <summary>
        /// Adds the event definition.
        /// </summary>
        /// <param name="eventDefinitions">The event definitions.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="eventDefinitions"/> is <see langword="null"/>.</exception>
        public void AddEventDefinitions(IEnumerable<EventDefinition> eventDefinitions)
        {
            if (eventDefinitions == null)
            {
                throw new ArgumentNullException("eventDefinitions");
            }

            foreach (var eventDefinition in eventDefinitions)
            {
                this.uncommittedEventDefinitions.Add(eventDefinition);
            }
        }

        /// <summary>
        /// Adds the unprocessed channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="channel"/> is <see langword="null"/>.</exception>
        public void AddChannel(Channel channel)
        {
            if (channel == null)
            {
                throw new ArgumentNullException("channel");
            }

            // A channel with an id already held here replaces the earlier one silently. Duplicate
            // ids within the block are never reported.
            this.uncommittedChannels[channel.Id] = channel;

        }

        /// <summary>
        /// Adds the unprocessed channels.
        /// </summary>
        /// <param name="channels">The channels.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="channels"/> is <see langword="null"/>.</exception>
        public void AddChannels(IEnumerable<Channel> channels)
        {
            if (channels == null)
            {
                throw new ArgumentNullException("channels");
            }

            foreach (var channel in channels)
            {
                // Null elements are not checked, so a null channel throws NullReferenceException
                // on reading its Id.
                this.uncommittedChannels[channel.Id] = channel;
            }
        }

        /// <summary>
        /// Adds the unprocessed parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="parameters"/> is <see langword="null"/>.</exception>
        public void AddParameters(IEnumerable<ParameterBase> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            foreach (var parameter in parameters)
            {
                // Parameters are kept in a list, so duplicates are allowed at this point. They are
                // rejected only later, by CheckForDuplicates in ValidateAndBuild.
                this.uncommittedParameters.Add(parameter);
            }
        }

        /// <summary>
        /// Adds the unprocessed conversions.
        /// </summary>
        /// <param name="conversions">The conversions.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="conversions"/> is <see langword="null"/>.</exception>
        public void AddConversions(IEnumerable<ConversionBase> conversions)
        {
            if (conversions == null)
            {
                throw new ArgumentNullException("conversions");
            }

            foreach (var conversion in conversions)
            {
                // Conversions are keyed by Name, and the last one added under a name wins.
                this.uncommittedConversions[conversion.Name] = conversion;
            }
        }

        #region Validation
        /// <summary>
        /// Only the first duplicate identifier is reported, and the whole collection is enumerated
        /// with nothing committed.
        /// </summary>
        private static void CheckForDuplicates(IEnumerable<ParameterBase> parameters)
        {
            var duplicates =
                parameters.GroupBy((p => p.Identifier)).Where(g => g.Count() > 1);

            var firstDuplicate = duplicates.FirstOrDefault();
            if (firstDuplicate != null)
            {
                throw new ArgumentException(
                    string.Format(
                        "Collection of parameters must not contain duplicates. First duplicate identifier is {0}",
                        firstDuplicate.Key), "parameters");
            }

        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format(
                "{0} app groups, {1} param groups, {2} conversions, {3} parameters, {4} channels, {5} event defs",
                this.uncommittedGroups.Count,
                this.uncommittedParameterGroups.Count,
                this.uncommittedConversions.Count,
                this.uncommittedParameters.Count,
                this.uncommittedChannels.Count,
                this.uncommittedEventDefinitions.Count);
        }

        internal static void ValidateAndBuildGroupStructure(
       IEnumerable<ApplicationGroup> groups,
       Dictionary<string, ParameterGroup> parameterGroups)
        {
            // This code builds the in-memory group structure 
            // so that hierarchy traversals on the groups work. 
            foreach (var group in groups)
            {
                group.ConstructTreeStructure(parameterGroups);
            }

            foreach (var group in parameterGroups.Values)
            {
                group.ConstructTreeStructure(parameterGroups);
            }

            // We need to find any groups that are not contained within the hierarchy
            // and throw an error if we find some. 
            CheckForGroupsNotContainedWithinAnApplicationGroupTree(groups, parameterGroups.Values);           
        }

        private static void CheckForGroupsNotContainedWithinAnApplicationGroupTree(IEnumerable<ApplicationGroup> groups,
            IEnumerable<ParameterGroup> parameterGroups)
        {
            var rootedGroups = new List<string>();
            foreach (var applicationGroup in groups)
            {
                rootedGroups.AddRange(applicationGroup.GetAllGroupIdentifiers());
            }

            var groupIdentifiers = parameterGroups.Select(x => x.Identifier);
            // Except also removes duplicates, so each unrooted identifier is reported once. With
            // no application groups, every parameter group counts as unrooted, and any non-empty
            // set of parameter groups throws.
            var unrootedGroups = groupIdentifiers.Except(rootedGroups).ToList();
            if (unrootedGroups.Count > 0)
            {
                var unrootedGroupsList = new StringBuilder();
                unrootedGroups.ForEach(x => unrootedGroupsList.Append(x + " "));

                throw new ArgumentException(
                    string.Format(
                        "The following groups are not parented on an application group: {0}",
                        unrootedGroupsList));
            }
        }

        private static List<Channel> GetChannelsForParameter(Parameter parameter, IDictionary<uint, Channel> channelsLookup, ILookup<string, Channel> lookupByKey)
        {
            var channels = new List<Channel>();
            foreach (var channelId in parameter.ChannelIds)
            {
                Channel channel;
                // Ids are looked up only among the channels collected in this block. A channel
                // that exists only in the session but was not added here still throws.
                if (channelsLookup.TryGetValue(channelId, out channel))
                {
                    channels.Add(channel);
                }
                else
                {
                    throw new ArgumentException(
                        string.Format("The channel (in parameter {0}) with identifier {1} has not been added to the session.", parameter.Identifier, channelId));
                }
            }

            // Key-matched channels are added after the explicitly listed ids. A channel that is
            // both listed by id and matched by key appears twice, and the duplicate checks that
            // follow may then reject it.
            if (!string.IsNullOrEmpty(parameter.ParameterChannelKey))
            {
                var matching = lookupByKey[parameter.ParameterChannelKey];

                if (matching.Count() > 0)
                {
                    channels.AddRange(matching);
                }
            }

            return channels;
        }

        private void ValidateAndBuildParameters(
            Dictionary<uint, Channel> existingChannels,
            IEnumerable<ParameterBase> parameters, 
            IDictionary<uint, Channel> channelsLookup)
        {
            // Channels are grouped by ParameterChannelKey, so a parameter with a key picks up
            // every uncommitted channel carrying that same key. For example, three channels keyed
            // "A" all attach to a parameter whose key is "A".
            var channelsForFixedParameters = channelsLookup.Values.ToLookup(x => x.ParameterChannelKey);

            // Only Parameter instances are linked to channels here. Other ParameterBase types skip
            // the channel checks entirely.
            foreach (var parameter in parameters.Where(x => x is Parameter).Select(x => x as Parameter))
            {
                var channels = GetChannelsForParameter(parameter, channelsLookup, channelsForFixedParameters);
                if (channels.Count == 0)
                {
                    throw new ArgumentException(string.Format("A parameter must contain at least one channel. Error for parameter: {0}", parameter.Identifier));
                }

                // check for 2 or more of the same channels
                channels.CheckForDuplicatePeriodicChannelsByIdAndInterval(parameter.Identifier);
                channels.CheckForOnlyOneRowDataChannel(parameter.Identifier);
                channels.CheckForOnlyOneSynchroChannel(parameter.Identifier);

                // recover any existing channels, otherwise set them with the local version
                // so that the parameter object is aware of all the channels being set
                for (int i = 0; i < channels.Count; i++)
                {
                    Channel exisitingChannel;
                    if (existingChannels.TryGetValue(channels[i].Id, out exisitingChannel))
                    {
                        channels[i] = exisitingChannel;
                    }
                }
                     
                parameter.SetChannels(channels);                
            }
        }

        private static void ApplyRda(
            List<ParameterBase> parameters, IDictionary<string, ApplicationGroup> groups)
        {
            parameters.ForEach(
               x =>
               {
                   ApplicationGroup group;
                   // A parameter whose ApplicationName matches no group in this block keeps its
                   // current RDA value.
                   if (groups.TryGetValue(x.ApplicationName, out group))
                   {
                       x.RDA = group.SupportsRda;
                   }
               });
        }

        private void ValidateThatGroupsExist(IDictionary<string, ParameterGroup> groups, ParameterBase parameter)
        {
            if (parameter.GroupIdentifiers != null)
            {
                foreach (var groupIdentifier in parameter.GroupIdentifiers)
                {
                    if (!groups.ContainsKey(groupIdentifier))
                    {
                        throw new InvalidOperationException(
                            string.Format("Parameter {0} refers to a parameter group {1} which has not been added to the session. Use method Session.AddParameterGroup to add parameter groups before calling Session.EndConfiguration.",
                            parameter.Identifier, 
                            groupIdentifier));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the new channels.
        /// </summary>
        /// <param name="existingChannels">The existing channels.</param>
        /// <returns>The new channels.</returns>
        /// <exception cref="System.ArgumentException">It is not permitted to add another channel with the same identifier as an existing channel (unless it is the same channel).</exception>
        public Dictionary<uint, Channel> GetNewChannels(Dictionary<uint, Channel> existingChannels)
        {
            var processedChannels = this.uncommittedChannels;

            var newChannels = new Dictionary<uint, Channel>();

            // A channel whose id is already in the session is dropped from the result when its
            // Interval, DataSource, DataType and Name all match. It throws if any of the four
            // differs, and other properties are not compared.
            foreach (var channel in processedChannels.Values)
            {
                Channel existingChannel;
                if (!existingChannels.TryGetValue(channel.Id, out existingChannel))
                {
                    newChannels.Add(channel.Id, channel);
                }
                else
                {
                    if (existingChannel.Interval != channel.Interval
                        || existingChannel.DataSource != channel.DataSource
                        || existingChannel.DataType != channel.DataType
                        || existingChannel.Name != channel.Name)
                    {
                        throw new ArgumentException(
                            string.Format(
                                "It is not permitted to add another channel with the same id {0} as an existing channel (unless it is the same channel).",
                                existingChannel.Id));
                    }
                }
            }

            return newChannels;
        }

        private static void ValidateConversionFunctionExists(IDictionary<string, ConversionBase> conversions, string name)
        {
            if (!conversions.ContainsKey(name))
            {
                throw new ArgumentException(string.Format("Conversion \"{0}\" does not exist. Ensure that the conversion has been added using Session.AddConversion().", name));
            }
        }

        /// <summary>
        /// Validation runs in a fixed order, and each step throws ArgumentException or
        /// InvalidOperationException on the first problem it finds. The steps change objects as
        /// they go, so parameters may already be linked to channels when a later check throws.
        /// </summary>
        public void ValidateAndBuild(Session session)
        {
            CheckForDuplicates(this.uncommittedParameters);
            ValidateAndBuildGroupStructure(this.uncommittedGroups.Values, this.uncommittedParameterGroups);
            // Parameters are linked to channels only after the group tree is built and checked, so
            // a block with an unrooted group fails before any parameter is changed. Channels
            // already in the session take precedence over the copies collected here.
            ValidateAndBuildParameters(session.UniqueChannelsLookup, this.uncommittedParameters, this.uncommittedChannels);
            // This runs after the channel linking, so a parameter whose channels fail to resolve
            // never has its RDA flag set.
            ApplyRda(this.uncommittedParameters, this.uncommittedGroups);

            // Every parameter must name a conversion collected in this block, so a null name
            // throws from the dictionary lookup. Its group identifiers must also be parameter
            // groups in this block, not only groups already stored for the session.
            this.uncommittedParameters.ForEach(
                x =>
                {
                    ValidateConversionFunctionExists(this.uncommittedConversions, x.ConversionFunctionName);
                    this.ValidateThatGroupsExist(this.uncommittedParameterGroups, x);                    
                });

            // Each event definition is checked against this block's conversions only.
            this.uncommittedEventDefinitions.ForEach(
                x =>
                {
                    x.ConversionFunctionNames.ForEach(y => ValidateConversionFunctionExists(this.uncommittedConversions, y));
                });         
        }

        /// <summary>
        /// Determines the parameter changes.
        /// </summary>
        /// <param name="existingParameters">The existing parameters.</param>
        /// <param name="newParameters">The new parameters.</param>
        /// <param name="modifiedParameters">The modified parameters.</param>
        /// <param name="newChannelMappings">any new channel mappings</param>
        /// <param name="newGroupMappings">any new group mappings.</param>
        public void DetermineParameterChanges(Dictionary<string, ParameterBase> existingParameters, List<ParameterBase> newParameters,
            List<ParameterBase> modifiedParameters, List<KeyValuePair<string, uint>> newChannelMappings,
            List<KeyValuePair<string, string>> newGroupMappings)
        {
            // A parameter is counted as modified when its identifier already exists. Only the
            // channel and group mappings that are missing from the existing parameter are added,
            // while a new parameter contributes all of its mappings. The output lists are appended
            // to and never cleared.
            foreach (var parameter in this.Parameters)
            {
                ParameterBase existing;
                if (existingParameters.TryGetValue(parameter.Identifier, out existing))
                {
                    modifiedParameters.Add(parameter);

                    // get any new channels or groups associated with the modified parameters
                    newChannelMappings.AddRange(parameter.GetAdditionalChannelMappings(existing));
                    newGroupMappings.AddRange(parameter.GetAdditionalGroupMappings(existing));
                }
                else
                {
                    newParameters.Add(parameter);

                    // add the channels or groups associated with the new parameters
                    newChannelMappings.AddRange(parameter.GetChannelMappings());
                    newGroupMappings.AddRange(parameter.GetGroupMappings());
                }
            }
        }
        #endregion
    }
}
