/*
 * Finds the highest or lowest frequency across a list of cache channels, where each channel's
 * frequency is 1,000,000,000 divided by its Interval.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Extension methods for ICacheChannel and/or collections thereof.
    /// </summary>
    internal static class CacheChannelExtensions
    {
        /// <summary>
        /// Channels with Interval 0 are skipped, and if all channels are skipped, or the list is
        /// empty, the result is null. For example, intervals of 1,000,000 and 500,000 give 1000 and
        /// 2000, so the result is 2000.
        /// </summary>
        public static double? GetMaximumFrequency(this IList<ICacheChannel> channels)
        {
            var count = channels.Count;
            double? frequency = null;
            for (var i = 0; i < count; i++)
            {
                var channel = channels[i];
                if (channel.Interval == 0)
                {
                    continue;
                }

                var channelFrequency = 1000000000L / channel.Interval;
                // The first channel with a non-zero interval seeds the result, and the comparison
                // that follows then leaves it unchanged.
                if (frequency is null)
                {
                    frequency = channelFrequency;
                }
                if (channelFrequency > frequency)
                {
                    frequency = channelFrequency;
                }
            }
            return frequency;
        }

        /// <summary>
        /// Mirror of GetMaximumFrequency that keeps the smallest value. Intervals of 1,000,000 and
        /// 500,000 give 1000.
        /// </summary>
        public static double? GetMinimumFrequency(this IList<ICacheChannel> channels)
        {
            var count = channels.Count;
            double? frequency = null;
            for (var i = 0; i < count; i++)
            {
                var channel = channels[i];
                if (channel.Interval == 0)
                {
                    continue;
                }

                var channelFrequency = 1000000000L / channel.Interval;
                if (frequency is null)
                {
                    frequency = channelFrequency;
                }
                if (channelFrequency < frequency)
                {
                    frequency = channelFrequency;
                }
            }
            return frequency;
        }

    }
}
