using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A parameter whose samples are read from one or more channels. ChannelIds names them; the
    /// channel objects are attached once the configuration holding them is known.
    /// </summary>
    public abstract class ChannelBasedParameter : ParameterBase, IChannelBasedParameter
    {
        private readonly object sync = new object();
        private List<IChannel> channels = new List<IChannel>();

        protected ChannelBasedParameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, string conversionFunctionName, uint dataBitMask, uint errorBitmask, string applicationName, List<string> groupIdentifiers, List<uint> channelIds)
            : base(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitmask, applicationName, groupIdentifiers)
        {
            ChannelIds = channelIds ?? new List<uint>();
        }

        protected ChannelBasedParameter(Func<string, string> decryptionFunc, string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, string conversionFunctionName, uint dataBitMask, uint errorBitmask, string applicationName, List<string> groupIdentifiers, List<uint> channelIds)
            : base(decryptionFunc, identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitmask, applicationName, groupIdentifiers)
        {
            ChannelIds = channelIds ?? new List<uint>();
        }

        /// <summary>
        /// Ids of the channels the parameter reads, in the order given.
        /// </summary>
        public List<uint> ChannelIds { get; private set; }

        /// <summary>
        /// Key that ties the parameter to channels defined elsewhere when no ids are given.
        /// </summary>
        public string ParameterChannelKey { get; internal set; }

        /// <summary>
        /// True when the parameter's channels are in-memory (function output) channels.
        /// </summary>
        public bool InMemory
        {
            get
            {
                var attached = Channels;
                return attached.Count > 0 && attached.All(x => x.InMemory);
            }
        }

        public IReadOnlyList<IChannel> Channels
        {
            get
            {
                lock (sync)
                {
                    return channels.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Attaches a channel, adding its id when it is not listed yet.
        /// </summary>
        public void AddChannel(IChannel channel)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }

            lock (sync)
            {
                if (channels.All(x => x.Id != channel.Id))
                {
                    channels.Add(channel);
                }

                if (!ChannelIds.Contains(channel.Id))
                {
                    ChannelIds.Add(channel.Id);
                }
            }
        }

        /// <summary>
        /// Replaces the attached channels.
        /// </summary>
        public void SetChannels(IReadOnlyCollection<IChannel> newChannels)
        {
            lock (sync)
            {
                channels = newChannels.ToList();
            }
        }

        /// <summary>
        /// Attaches the channels that are not attached yet.
        /// </summary>
        public void MergeChannels(IReadOnlyCollection<IChannel> channelsToMerge)
        {
            foreach (var channel in channelsToMerge)
            {
                AddChannel(channel);
            }
        }

        /// <summary>
        /// Adds the ids that are not listed yet.
        /// </summary>
        public void MergeChannelIds(IReadOnlyCollection<uint> items)
        {
            lock (sync)
            {
                foreach (var id in items.Where(x => !ChannelIds.Contains(x)).ToList())
                {
                    ChannelIds.Add(id);
                }
            }
        }

        /// <summary>
        /// Moves the channel ids (and the attached channels) up by channelOffset, for a
        /// configuration set used at an offset in a session.
        /// </summary>
        public void ApplyChannelOffset(uint channelOffset)
        {
            if (channelOffset == 0)
            {
                return;
            }

            lock (sync)
            {
                ChannelIds = ChannelIds.Select(x => x + channelOffset).ToList();
                channels = channels.Select(x => x.CreateCopy(channelOffset)).ToList();
            }
        }
    }
}
