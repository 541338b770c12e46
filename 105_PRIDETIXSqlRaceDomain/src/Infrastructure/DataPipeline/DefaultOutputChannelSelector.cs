/*
 * Picks which channels drive output by data source, using a fixed precedence. Periodic and Synchro
 * channels are chosen if any exist, otherwise RowData channels, otherwise ScalarData channels.
 * Channels of any other source type are never returned.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    internal class DefaultOutputChannelSelector : IOutputChannelSelector
    {
        public List<ICacheChannel> SelectChannels(List<ICacheChannel> allChannels, long sampleTime)
        {
            var count = allChannels.Count;
            var channels = new List<ICacheChannel>(count); // We'll usually need close to this but probably not more.

            // Add Periodic & Synchro Samples
            for (var i = 0; i < count; i++)
            {
                var channel = allChannels[i];
                if (channel.DataSource == ChannelDataSourceType.Periodic ||
                    channel.DataSource == ChannelDataSourceType.Synchro)
                {
                    channels.Add(channel);
                }
            }

            // As soon as a higher-precedence group is non-empty, lower groups are not considered,
            // even if they hold channels.
            if (channels.Count > 0)
            {
                return channels;
            }

            // Otherwise, add Row Samples.
            channels.Clear();
            for (var i = 0; i < count; i++)
            {
                var channel = allChannels[i];
                if (channel.DataSource == ChannelDataSourceType.RowData)
                {
                    channels.Add(channel);
                }
            }

            if (channels.Count > 0)
            {
                return channels;
            }

            // Otherwise add Scalar Samples.
            for (var i = 0; i < count; i++)
            {
                var channel = allChannels[i];
                if (channel.DataSource == ChannelDataSourceType.ScalarData)
                {
                    channels.Add(channel);
                }
            }
            // This may be empty when no channel has one of the three handled source types.
            return channels;
        }
    }
}
