/*
 * Maps each controller byte and row address to an IChannel through a two-level concurrent
 * dictionary. The map is filled by AddMapping directly or by merging another mapping set with
 * Append. Lookups report whether a PacketKey is mapped and list the channels or the flattened
 * mappings. They also group the channels inside a packet's address span into contiguous
 * ChannelAddressBlocks.
 */
using PRIDETIX.SqlRace.Common;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class RowChannelMappings
    {
        /// <summary>
        /// The outer key is the controller and the inner key the row address. Each inner dictionary
        /// is created on first use by AddMapping.
        /// </summary>
        private readonly ConcurrentDictionary<byte, ConcurrentDictionary<uint, IChannel>> controllerLookup;

        public RowChannelMappings()
        {
            controllerLookup = new ConcurrentDictionary<byte, ConcurrentDictionary<uint, IChannel>>();
        }

        public uint Count
        {
            // Total row mappings across all controllers, summed as uint.
            get { return controllerLookup.Values.Aggregate(0u, (current, lookup) => current + (uint)lookup.Count); }
        }

        public void AddMapping(byte controller, uint rowAddress, IChannel channel)
        {
            ConcurrentDictionary<uint, IChannel> rowLookup;
            if (!controllerLookup.TryGetValue(controller, out rowLookup))
            {
                rowLookup = new ConcurrentDictionary<uint, IChannel>();
                controllerLookup[controller] = rowLookup;
            }

            // A repeated address replaces the earlier channel, so the last mapping wins. A debug
            // message is logged only when the two channels' data types differ.
            if (Log.IsDebugEnabled() && rowLookup.ContainsKey(rowAddress) && rowLookup[rowAddress].DataType != channel.DataType)
            {
                Log.Debug("Duplicate mapping for address {0}, data types {1},{2}", rowAddress, rowLookup[rowAddress].DataType, channel.DataType);
            }

            rowLookup[rowAddress] = channel;
        }

        /// <summary>
        /// Entries from the other set overwrite any existing mapping at the same controller and
        /// address.
        /// </summary>
        public void Append(RowChannelMappings mappings)
        {
            //Update addresses from new log
            foreach (var lookup in mappings.controllerLookup)
            {
                foreach (var keyValuePair in lookup.Value)
                {
                    AddMapping(lookup.Key, keyValuePair.Key, keyValuePair.Value);
                }
            }
        }

        /// <summary>
        /// Like Append, but each channel is stored as a copy made with the offset.
        /// </summary>
        public void Append(RowChannelMappings mappings, uint offset)
        {
            //Update addresses from new log
            foreach (var lookup in mappings.controllerLookup)
            {
                foreach (var keyValuePair in lookup.Value)
                {
                    // Copy to channel so that begin stream time is not altered across the entire database
                    var channel = keyValuePair.Value.CreateCopy(offset);
                    AddMapping(lookup.Key, keyValuePair.Key, channel);
                }
            }
        }

        public List<IChannel> GetChannels()
        {
            var channels = new List<IChannel>();
            foreach (var lookup in controllerLookup.Values)
            {
                channels.AddRange(lookup.Values);
            }
            return channels;
        }

        public List<KeyValuePair<PacketKey, IChannel>> GetMappings()
        {
            // Flattens to one PacketKey per controller and address pair.
            return controllerLookup.SelectMany(lookup => lookup.Value, (lookup, keyValuePair) => new KeyValuePair<PacketKey, IChannel>(new PacketKey(lookup.Key, keyValuePair.Key), keyValuePair.Value)).ToList();
        }

        public bool Contains(PacketKey identifier)
        {
            ConcurrentDictionary<uint, IChannel> rowLookup;
            if (controllerLookup.TryGetValue(identifier.ControllerId, out rowLookup))
            {
                return rowLookup.ContainsKey(identifier.Address);
            }

            return false;
        }

        /// <summary>
        /// Scans every address from packetBaseAddress up to, but excluding,
        /// packetBaseAddress+blockLength. Mapped channels are grouped into blocks whose start
        /// offset is relative to the packet base. A new block starts when the distance from the
        /// previous channel's address exceeds that channel's sample size. Returns null when the
        /// controller is unknown or no address in the span is mapped.
        /// </summary>
        public List<ChannelAddressBlock> GetChannelAddressBlocks(byte controllerId, uint packetBaseAddress, uint blockLength)
        {
            ConcurrentDictionary<uint, IChannel> rowLookup;
            if (controllerLookup.TryGetValue(controllerId, out rowLookup))
            {
                var channelAddressBlocks = new List<ChannelAddressBlock>();
                var currentBlock = new ChannelAddressBlock(0);
                var lastAddress = packetBaseAddress;
                int lastSampleSize = 0;
                // With base 100 and channels at 100 (4 bytes), 104 (2 bytes) and 110, there are
                // two blocks. 104-100=4 is not over 4, so 104 joins the first block, but 110-104=6
                // is over 2, so a block at offset 10 begins.
                for (uint i = packetBaseAddress; i < packetBaseAddress + blockLength; i++)
                {
                    IChannel channel;
                    if (rowLookup.TryGetValue(i, out channel))
                    {
                        // The sample size is narrowed to a byte before it is compared and stored.
                        var sampleSizeInBytes = (byte) channel.SampleSizeInBytes;
                        // lastSampleSize starts at 0, so a channel at the base address joins the
                        // initial offset-0 block. If the first mapped address lies later, a new
                        // block starts there and the empty initial block is dropped.
                        if ((i - lastAddress) > lastSampleSize)
                        {
                            //gap dector to detect the end of this ChannelAddressBlock
                            if (currentBlock.ChannelIds.Count > 0) channelAddressBlocks.Add(currentBlock);
                            currentBlock = new ChannelAddressBlock(i - packetBaseAddress);
                        }

                        currentBlock.Add(channel.Id, sampleSizeInBytes);

                        lastAddress = i;
                        lastSampleSize = sampleSizeInBytes;
                    }
                }

                if (currentBlock.ChannelIds.Count > 0)
                {
                    channelAddressBlocks.Add(currentBlock);
                }

                return channelAddressBlocks.Count > 0 ? channelAddressBlocks : null;
            }

            return null;
        }

        public override string ToString()
        {
            return string.Format("Controller count: {0}, row count: {1}", controllerLookup.Count, Count);
        }

        internal void PrintDebugInfo()
        {
            // Lists each controller's rows ordered by address, printing the address as eight hex
            // digits.
            if (Log.IsDebugEnabled())
            {
                foreach (var row in controllerLookup)
                {
                    Log.Debug("Controller: {0}", row.Key);
                    row.Value.OrderBy(x => x.Key)
                        .ForEach(
                            x => Log.Debug
                                     ("{0}, {1}", x.Key.ToString("X8"), x.Value)
                        );
                }
            }
        }
    }
}
