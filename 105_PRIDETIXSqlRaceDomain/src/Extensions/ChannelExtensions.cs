using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    public static class ChannelExtensions
    {
        /// <summary>
        /// Size in bytes of one value of the channel's data type. Any type not listed gives 0, so
        /// anything multiplied by it also comes out 0.
        /// </summary>
        internal static int GetSizeOfChannel(this IChannel self)
        {
            switch (self.DataType)
            {
                case Enumerators.DataType.TYPE_DOUBLE:
                    return 8;

                case Enumerators.DataType.TYPE_FLOAT:
                case Enumerators.DataType.TYPE_ULONG:
                case Enumerators.DataType.TYPE_LONG:
                case Enumerators.DataType.TYPE_UINT:
                    return 4;

                case Enumerators.DataType.TYPE_USHORT:
                case Enumerators.DataType.TYPE_SHORT:
                    return 2;

                case Enumerators.DataType.TYPE_BYTE:
                case Enumerators.DataType.TYPE_SBYTE:
                    return 1;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the index of the last periodic channel in list order. Returns -1 when no channel
        /// is periodic or the list is empty.
        /// </summary>
        internal static int FindLowestFrequencyChannelIndex(this IList<ICacheChannel> channels)
        {
            var i = channels.Count;
            while (i-- > 0)
            {
                if (channels[i].DataSource.IsPeriodic())
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Null when no channel in the list is periodic.
        /// </summary>
        internal static ICacheChannel FindLowestFrequencyChannel(this IList<ICacheChannel> channels)
        {
            var channelIndex = channels.FindLowestFrequencyChannelIndex();
            return channelIndex != -1 ? channels[channelIndex] : null;
        }

        /// <summary>
        /// Mirrors the search above and returns the index of the first periodic channel in list
        /// order, or -1 when there is none.
        /// </summary>
        internal static int FindHighestFrequencyChannelIndex(this IList<ICacheChannel> channels)
        {
            var count = channels.Count;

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
