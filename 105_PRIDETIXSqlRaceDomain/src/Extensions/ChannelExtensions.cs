/*
 * Holds extension helpers over channels. One maps a channel's declared data type to its sample
 * width in bytes. The others scan a list of cache channels for a periodic entry and return its
 * index, or the channel itself, with -1 or null when none is periodic. The lowest-frequency search
 * returns the last periodic entry by position and the highest-frequency search returns the first.
 * The result therefore tracks frequency only through the order of the list, which nothing here
 * checks.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    public static class ChannelExtensions
    {
        /// <summary>
        /// Maps DataType to bytes per sample: for example, Double64Bit gives 8 and Signed16Bit
        /// gives 2. Any type not listed falls to the default and yields 0, so a size computed by
        /// multiplying by it comes out as zero.
        /// </summary>
        internal static int GetSizeOfChannel(this IChannel self)
        {
            switch (self.DataType)
            {
                case SqlRace.Enumerators.DataType.Double64Bit:
                    return 8;

                case SqlRace.Enumerators.DataType.FloatingPoint32Bit:
                case SqlRace.Enumerators.DataType.Unsigned32Bit:
                case SqlRace.Enumerators.DataType.Signed32Bit:
                    return 4;

                case SqlRace.Enumerators.DataType.Unsigned16Bit:
                case SqlRace.Enumerators.DataType.Signed16Bit:
                    return 2;

                case SqlRace.Enumerators.DataType.Unsigned8Bit:
                case SqlRace.Enumerators.DataType.Signed8Bit:
                    return 1;

                default:
                    return 0;
            }
        }

        internal static int FindLowestFrequencyChannelIndex(this IList<ICacheChannel> channels)
        {
            var i = channels.Count;
            // The condition tests i and then decrements it, so the body sees indices Count-1 down
            // to 0. An empty list never enters the loop and returns -1.
            while (i-- > 0)
            {
                if (channels[i].DataSource.IsPeriodic())
                {
                    return i;
                }
            }

            return -1;
        }

        internal static ICacheChannel FindLowestFrequencyChannel(this IList<ICacheChannel> channels)
        {
            var channelIndex = channels.FindLowestFrequencyChannelIndex();
            // -1 is the not-found value from the index search, turned into null here.
            return channelIndex != -1 ? channels[channelIndex] : null;
        }

        internal static int FindHighestFrequencyChannelIndex(this IList<ICacheChannel> channels)
        {
            var count = channels.Count;

            // Forward scan: the first periodic channel in list order wins, even when later ones
            // are also periodic.
            for (var i = 0; i < count; i++)
            {
                if (channels[i].DataSource.IsPeriodic())
                {
                    return i;
                }
            }

            return -1;
        }

        internal static ICacheChannel FindHighestFrequencyChannel(this IList<ICacheChannel> channels)
        {
            var channelIndex = channels.FindHighestFrequencyChannelIndex();
            return channelIndex != -1 ? channels[channelIndex] : null;
        }
    }
}
