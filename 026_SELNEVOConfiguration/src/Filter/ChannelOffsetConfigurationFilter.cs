/*
 * Presents a wrapped configuration with every channel id raised by a fixed offset, while names,
 * identifiers and everything else pass through unchanged. Lookups by id subtract the offset before
 * asking the wrapped configuration and add it back to what comes out. Results that carry channel
 * ids are re-wrapped in private nested filters: channels get a shifted Id, parameters get shifted
 * ChannelIds, and applications and parameter groups re-wrap their children so the shift reaches
 * every level of the tree. Child lists and the top-level channel list are built lazily and cached
 * per wrapper, while the other top-level queries build fresh wrappers on each call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;

namespace SELNEVO.Configuration.Filter
{
    public class ChannelOffsetConfigurationFilter : ConfigurationFilter
    {
        /// <summary>
        /// Added to ids going out and subtracted from ids coming in; the same value is handed to
        /// every nested wrapper this filter creates, so all levels of the tree agree on the shift.
        /// </summary>
        private readonly uint channelIdOffset;

        /// <summary>
        /// Caches the shifted top-level channel list so GetChannels wraps the base channels once
        /// instead of on every call.
        /// </summary>
        private readonly Lazy<IReadOnlyCollection<Channel>> lazyOffsetChannels;

        public ChannelOffsetConfigurationFilter(Configuration config, uint channelIdOffset) : base(config)
        {
            this.channelIdOffset = channelIdOffset;

            // Calls base.GetChannels, not the overridden GetChannels, because the override reads
            // this very Lazy and would recurse into it; the factory runs on the first GetChannels
            // call, and the default Lazy mode runs it at most once even with concurrent first
            // callers.
            lazyOffsetChannels = new Lazy<IReadOnlyCollection<Channel>>(() => Offset(base.GetChannels()));
        }

        public override ChannelIdRange? ChannelIdRange
        {
            get
            {
                // The shifted range is the base range with both ends moved by the offset: a base
                // range of 0 to 9 with offset 1000 becomes 1000 to 1009.
                var range = base.ChannelIdRange;
                if (range == null)
                {
                    // No base range means there are no channels to shift, so the filter reports no
                    // range either.
                    return null;
                }
                else
                {
                    return new ChannelIdRange(range.Value.MinimumId + channelIdOffset, range.Value.MaximumId + channelIdOffset);
                }
            }
        }

        #region Offset Method Overrides

        public override Channel FindChannelById(uint id)
        {
            // Reads the range through the override, so the check below compares against shifted,
            // caller-side ids.
            var range = ChannelIdRange;
            if (range == null)
            {
                return null;
            }

            // Rejecting ids below the shifted minimum also keeps id - channelIdOffset from
            // dropping below zero, since that minimum is at least the offset; with offset 1000 and
            // range 1000 to 1009, id 1005 asks the base for 5 and the channel comes back wrapped
            // with Id 1005, while id 12 returns null without reaching the base.
            if (id < range.Value.MinimumId || id > range.Value.MaximumId)
            {
                return null;
            }
            else
            {
                // Offset passes a null from the base through as null, so an in-range id with no
                // channel behind it still yields null.
                return Offset(base.FindChannelById(id - channelIdOffset));
            }
        }

        public override IReadOnlyDictionary<uint, Channel> FindChannelsByIds(IEnumerable<uint> ids)
        {
            var range = ChannelIdRange;

            // Without a base range no id can match, so an empty dictionary is returned without
            // asking the base.
            if (range == null)
            {
                return ImmutableDictionary<uint, Channel>.Empty;
            }

            // Out-of-range ids are dropped and the rest are shifted down to base ids; the query is
            // deferred, so the filtering and subtraction run only when the base enumerates it.
            var adjusted = from id in ids
                           where id >= range.Value.MinimumId && id <= range.Value.MaximumId
                           select id - channelIdOffset;

            // The dictionary overload of Offset raises each key and wraps each value, so keys
            // equal the ids the caller asked for: asking for 1003 and 1050 with range 1000 to 1009
            // sends only 3 to the base and returns at most the key 1003.
            return Offset(base.FindChannelsByIds(adjusted));
        }

        /// <summary>
        /// Applications hold parameters and channels, so each returned application is wrapped to
        /// shift their ids; the single-application lookups below wrap their one result the same way
        /// and keep null as null.
        /// </summary>
        public override IReadOnlyCollection<Application> GetApplications()
        {
            return Offset(base.GetApplications());
        }

        public override Application GetApplicationByName(string name)
        {
            return Offset(base.GetApplicationByName(name));
        }

        public override Application FindApplicationByName(string name)
        {
            return Offset(base.FindApplicationByName(name));
        }

        public override Application FindApplicationById(ApplicationVersionId applicationId)
        {
            return Offset(base.FindApplicationById(applicationId));
        }

        public override Application GetApplicationById(ApplicationVersionId applicationId)
        {
            return Offset(base.GetApplicationById(applicationId));
        }

        /// <summary>
        /// Groups are wrapped so their nested groups and parameters shift channel ids too; the list
        /// of wrapped ParameterGroup objects is returned through the covariant IReadOnlyCollection
        /// interface.
        /// </summary>
        public override IReadOnlyCollection<IParameterTreeGroup> GetParameterGroups()
        {
            return Offset(base.GetParameterGroups());
        }

        /// <summary>
        /// The parameter queries below forward their arguments untouched, since names and
        /// identifiers are not shifted, and only wrap the parameters that come back so their
        /// ChannelIds are raised.
        /// </summary>
        public override IReadOnlyCollection<Parameter> GetParameters()
        {
            return Offset(base.GetParameters());
        }

        /// <summary>
        /// Returns the same cached list on every call, unlike the other collection queries here,
        /// which rebuild their wrappers each time.
        /// </summary>
        public override IReadOnlyCollection<Channel> GetChannels()
        {
            return lazyOffsetChannels.Value;
        }

        public override Parameter FindParameterByIdentifier(string identifier)
        {
            return Offset(base.FindParameterByIdentifier(identifier));
        }

        public override IReadOnlyCollection<Parameter> FindParametersByIdentifiers(IEnumerable<string> identifiers)
        {
            return Offset(base.FindParametersByIdentifiers(identifiers));
        }

        public override IReadOnlyCollection<Parameter> FindParametersByIdentifierWithoutApp(string identifierWithoutApp)
        {
            return Offset(base.FindParametersByIdentifierWithoutApp(identifierWithoutApp));
        }

        public override IReadOnlyCollection<Parameter> FindParametersByIdentifiersWithoutApp(IEnumerable<string> identifiersWithoutApp)
        {
            return Offset(base.FindParametersByIdentifiersWithoutApp(identifiersWithoutApp));
        }

        public override IReadOnlyCollection<Parameter> FindParametersByName(string name)
        {
            return Offset(base.FindParametersByName(name));
        }

        public override IReadOnlyCollection<Parameter> FindParametersByNames(IEnumerable<string> names)
        {
            return Offset(base.FindParametersByNames(names));
        }

        /// <summary>
        /// The type match is made by the base on unwrapped parameters, so wrapping afterwards never
        /// changes which parameters are returned.
        /// </summary>
        public override IReadOnlyCollection<Parameter> GetParametersOfType(params ParameterType[] types)
        {
            return Offset(base.GetParametersOfType(types));
        }

        #endregion Offset Method Overrides
        /// <summary>
        /// The single-item Offset overloads turn null into null so the Find methods keep their
        /// not-found result; the collection overloads below enumerate their argument directly and
        /// wrap each element in the same order.
        /// </summary>
        private Application Offset(Application applicationGroup)
        {
            if (applicationGroup == null)
            {
                return null;
            }
            else
            {
                return new ChannelOffsetApplication(applicationGroup, channelIdOffset);
            }
        }

        private Parameter Offset(Parameter parameter)
        {
            if (parameter == null)
            {
                return null;
            }
            else
            {
                return new ChannelOffsetParameter(parameter, channelIdOffset);
            }
        }

        private Channel Offset(Channel channel)
        {
            if (channel == null)
            {
                return null;
            }
            else
            {
                return new ChannelOffsetChannel(channel, channelIdOffset);
            }
        }

        private IReadOnlyCollection<Application> Offset(IReadOnlyCollection<Application> applications)
        {
            return (from a in applications select new ChannelOffsetApplication(a, channelIdOffset)).ToList().AsReadOnly();
        }

        private IReadOnlyCollection<ParameterGroup> Offset(IReadOnlyCollection<IParameterTreeGroup> parameterGroups)
        {
            return (from pg in parameterGroups select new ChannelOffsetParameterGroup(pg, channelIdOffset)).ToList().AsReadOnly();
        }

        private IReadOnlyCollection<Parameter> Offset(IReadOnlyCollection<Parameter> parameters)
        {
            return (from p in parameters select new ChannelOffsetParameter(p, channelIdOffset)).ToList().AsReadOnly();
        }

        private IReadOnlyDictionary<uint, Channel> Offset(IReadOnlyDictionary<uint, Channel> channels)
        {
            // Keys are raised to match the wrapped channels' ids, so base key 5 with offset 1000
            // becomes 1005; the cast to Channel makes the value type fit the dictionary's declared
            // type.
            return new ReadOnlyDictionary<uint, Channel>(channels.ToDictionary(kv => kv.Key + channelIdOffset, kv => (Channel)new ChannelOffsetChannel(kv.Value, channelIdOffset)));
        }

        private IReadOnlyCollection<Channel> Offset(IReadOnlyCollection<Channel> channels)
        {
            return (from c in channels select new ChannelOffsetChannel(c, channelIdOffset)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Wraps an application so every list it hands out holds offset wrappers; each list is
        /// built from the wrapped application on first request and then reused for the life of this
        /// wrapper.
        /// </summary>
        private sealed class ChannelOffsetApplication : ApplicationFilter
        {
            private readonly Lazy<IReadOnlyCollection<ParameterGroup>> lazyChildGroups;
            private readonly Lazy<IReadOnlyCollection<Parameter>> lazyChildParameters;
            private readonly Lazy<IReadOnlyCollection<Parameter>> lazyParameters;
            private readonly Lazy<IReadOnlyCollection<Channel>> lazyChannels;

            public ChannelOffsetApplication(Application application, uint channelIdOffset) : base(application)
            {
                // The lambdas capture the constructor arguments, so no extra fields are kept for
                // them; each group in the list wraps its own children only when those are asked
                // for, so a deep tree is shifted level by level as it is walked.
                lazyChildGroups = new Lazy<IReadOnlyCollection<ParameterGroup>>(() => (from pg in application.GetChildParameterGroups() select new ChannelOffsetParameterGroup(pg, channelIdOffset)).ToList().AsReadOnly());
                lazyChildParameters = new Lazy<IReadOnlyCollection<Parameter>>(() => (from p in application.GetChildParameters() select new ChannelOffsetParameter(p, channelIdOffset)).ToList().AsReadOnly());
                lazyParameters = new Lazy<IReadOnlyCollection<Parameter>>(() => (from p in application.GetParameters() select new ChannelOffsetParameter(p, channelIdOffset)).ToList().AsReadOnly());
                lazyChannels = new Lazy<IReadOnlyCollection<Channel>>(() => (from c in application.GetChannels() select new ChannelOffsetChannel(c, channelIdOffset)).ToList().AsReadOnly());
            }

            public override IReadOnlyCollection<ParameterGroup> GetChildParameterGroups()
            {
                return lazyChildGroups.Value;
            }

            public override IReadOnlyCollection<Parameter> GetChildParameters()
            {
                return lazyChildParameters.Value;
            }

            public override IReadOnlyCollection<Parameter> GetParameters()
            {
                return lazyParameters.Value;
            }

            public override IReadOnlyCollection<Channel> GetChannels()
            {
                return lazyChannels.Value;
            }
        }

        /// <summary>
        /// Applies the same pattern to one parameter group: child groups are wrapped recursively as
        /// ChannelOffsetParameterGroup and child parameters as ChannelOffsetParameter, each list
        /// cached after its first use.
        /// </summary>
        private sealed class ChannelOffsetParameterGroup : ParameterGroupFilter
        {
            private readonly Lazy<IReadOnlyCollection<ParameterGroup>> lazyChildGroups;
            private readonly Lazy<IReadOnlyCollection<Parameter>> lazyParameters;

            public ChannelOffsetParameterGroup(IParameterTreeGroup parameterGroup, uint channelIdOffset) : base(parameterGroup)
            {
                lazyChildGroups = new Lazy<IReadOnlyCollection<ParameterGroup>>(() => (from pg in parameterGroup.GetChildParameterGroups() select new ChannelOffsetParameterGroup(pg, channelIdOffset)).ToList().AsReadOnly());
                lazyParameters = new Lazy<IReadOnlyCollection<Parameter>>(() => (from p in parameterGroup.GetChildParameters() select new ChannelOffsetParameter(p, channelIdOffset)).ToList().AsReadOnly());
            }

            public override IReadOnlyCollection<ParameterGroup> GetChildParameterGroups()
            {
                return lazyChildGroups.Value;
            }

            public override IReadOnlyCollection<Parameter> GetChildParameters()
            {
                return lazyParameters.Value;
            }
        }

        // For an individual Parameter, account for the channel offset changing the channel Ids.
        private sealed class ChannelOffsetParameter : ParameterFilter
        {
            private readonly Lazy<IReadOnlyCollection<uint>> lazyChannelIds;

            public ChannelOffsetParameter(Parameter parameter, uint channelIdOffset) : base(parameter)
            {
                lazyChannelIds = new Lazy<IReadOnlyCollection<uint>>(() =>
                {
                    // Copies the wrapped ids in their original order, adding the offset to each:
                    // ids 3 and 7 with offset 100 become 103 and 107; the count and any repeated
                    // ids stay as they were.
                    var channelIds = parameter.ChannelIds;
                    // Sizing the list to Count up front avoids regrowth while the shifted ids are
                    // added.
                    var adjusted = new List<uint>(channelIds.Count);
                    foreach (var id in channelIds)
                    {
                        adjusted.Add(id + channelIdOffset);
                    }
                    return adjusted.AsReadOnly();
                });
            }

            public override IReadOnlyCollection<uint> ChannelIds
            {
                get
                {
                    return lazyChannelIds.Value;
                }
            }
        }

        // For a channel, adjust the id.
        private sealed class ChannelOffsetChannel : ChannelFilter
        {
            /// <summary>
            /// Kept as a field because the shift is applied on every read of Id rather than once at
            /// construction.
            /// </summary>
            private readonly uint channelIdOffset;

            public ChannelOffsetChannel(Channel channel, uint channelIdOffset) : base(channel)
            {
                this.channelIdOffset = channelIdOffset;
            }

            public override uint Id
            {
                get
                {
                    // Computed on each read from the id the base filter reports, so this wrapper
                    // holds no copy of the id.
                    return base.Id + channelIdOffset;
                }
            }
        }
    }
}
