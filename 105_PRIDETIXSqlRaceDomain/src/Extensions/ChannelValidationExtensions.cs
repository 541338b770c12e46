/*
 * Validates the channels attached to one parameter. Duplicate intervals or ids among periodic
 * channels, and more than one RowData channel, are only logged as warnings. More than one Synchro
 * channel throws. The identifier argument appears only in the messages.
 */
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    internal static class ChannelValidationExtensions
    {
        public static void CheckForDuplicatePeriodicChannelsByIdAndInterval(this IEnumerable<IChannel> channelsList,
            string identifier)
        {
            // Stays null until a duplicate is found, and null is what suppresses the warning. It
            // is built up to "interval", "id" or "interval or id".
            var identifiers = default(string);
            // Only periodic channels take part in either duplicate check. ToList stops the source
            // from being enumerated once per GroupBy.
            var periodicChannels = channelsList.Where(c => c.DataSource.IsPeriodic()).ToList();
            if (periodicChannels.GroupBy(channel => channel.Interval).Where(g => g.CountIsGreaterThan(1)).Count() > 0)
            {
                identifiers = "interval";
            }

            if (periodicChannels.GroupBy(channel => channel.Id).Where(g => g.CountIsGreaterThan(1)).Count() > 0)
            {
                // For example, duplicate intervals plus duplicate ids give "interval or id", and
                // duplicate ids alone give "id".
                identifiers += identifiers != null ? " or id" : "id";
            }

            if (identifiers != null)
            {
                Log.Warn("More than one Periodic channel with the same {0} exists for parameter {1}", identifiers,
                    identifier);
            }
        }

        public static void CheckForOnlyOneRowDataChannel(this IEnumerable<IChannel> channels, string identifier)
        {
            if (channels.Count(c => c.DataSource == SqlRace.Enumerators.ChannelDataSourceType.RowData) > 1)
            {
                Log.Warn(
                    "More than one channel of type RowData exists for parameter {0}.",
                    identifier);
            }
        }

        public static void CheckForOnlyOneSynchroChannel(this IEnumerable<IChannel> channels, string identifier)
        {
            if (channels.Count(c => c.DataSource == SqlRace.Enumerators.ChannelDataSourceType.Synchro) > 1)
            {
                // Unlike the two warnings above, this check rejects the channel set by throwing
                // ArgumentException against the channels argument.
                throw new ArgumentException(
                    $"Cannot add more than one channel of type Synchro to parameter {identifier}.",
                    nameof(channels));
            }
        }
    }
}
