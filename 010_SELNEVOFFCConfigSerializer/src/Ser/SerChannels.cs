/*
 * Wraps each configured channel in a SerChannel and builds two views of them: one list of all
 * channels sorted by id, and a map from data source kind to the channels of that kind. Both views
 * hold the same SerChannel objects, so a RecordRef assigned through one view is visible through
 * the other. Only the full list is sorted; each per-kind list keeps the order in which GetChannels
 * returned the channels. Enumeration, Count and IsEmpty all read the full sorted list.
 */
using SELNEVO.Configuration;
using SELNEVO.FFC.Protobuf;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SELNEVO.FFC.ConfigSerializer.Ser
{
    internal sealed class SerChannel : IComparable<SerChannel>, ICommittedRecord
    {

        public SerChannel(Channel channel)
        {
            Channel = channel;
        }

        public uint Id => Channel.Id;
        public string Name => Channel.Name;
        public ChannelDataSource DataSource => Channel.DataSource;
        public Channel Channel { get; }
        /// <summary>
        /// The only mutable member; it stays null until something assigns it after construction.
        /// </summary>
        public RecordRef RecordRef { get; set; }

        /// <summary>
        /// Compares explicitly instead of subtracting because Id is a uint: 1 - 2 would wrap to a
        /// huge positive value and sort the wrong way.
        /// </summary>
        public int CompareTo(SerChannel other)
        {
            uint i = Id;
            uint j = other.Id;
            if (i < j)
            {
                return -1;
            }
            if (i > j)
            {
                return 1;
            }
            return 0;
        }
    }

    internal sealed class SerChannels : IEnumerable<SerChannel>
    {
        /// <summary>
        /// Sizes the bucket array so that every DataSource value from zero up to Timestamped has a
        /// slot. A channel whose DataSource is numerically larger would throw
        /// IndexOutOfRangeException at the bucketing step.
        /// </summary>
        private const ChannelDataSource LastChannelDataSourceType = ChannelDataSource.Timestamped;

        public SerChannels(SELNEVO.Configuration.Configuration configuration)
        {
            var allChannels = configuration.GetChannels();

            var channelsByDataSourceType = new List<SerChannel>[(int)LastChannelDataSourceType + 1];
            for (int i = 0; i < channelsByDataSourceType.Length; i++)
            {
                channelsByDataSourceType[i] = new List<SerChannel>();
            }

            var allChannelsList = new List<SerChannel>(allChannels.Count);
            foreach (var channel in allChannels)
            {
                var serChannel = new SerChannel(channel);
                allChannelsList.Add(serChannel);
                // Buckets are filled in GetChannels order and are not sorted afterwards.
                channelsByDataSourceType[(int)channel.DataSource].Add(serChannel);
            }

            // Sorts by SerChannel.CompareTo, which is ascending Id. List.Sort is not stable, so
            // channels with equal ids may come out in any order.
            allChannelsList.Sort();

            var sortedChannelsByDataSourceType = new Dictionary<ChannelDataSource, List<SerChannel>>();
            // Kinds with no channels are left out of the dictionary, so readers must expect
            // missing keys rather than empty lists.
            for (byte i = 0; i < channelsByDataSourceType.Length; ++i)
            {
                var channelsForType = channelsByDataSourceType[i];
                if (channelsForType.Count > 0)
                {
                    sortedChannelsByDataSourceType[(ChannelDataSource)i] = channelsForType;
                }
            }

            AllChannels = allChannelsList;
            ChannelsByDataSourceType = sortedChannelsByDataSourceType;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public IEnumerator<SerChannel> GetEnumerator() => AllChannels.GetEnumerator();

        public bool IsEmpty => AllChannels.Count == 0;

        public int Count => AllChannels.Count;

        public List<SerChannel> AllChannels { get; }

        public Dictionary<ChannelDataSource, List<SerChannel>> ChannelsByDataSourceType { get; }
    }
}
