using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Picks which of a parameter's channels a data request reads: the row and synchro channels,
    /// and of the periodic ones the slowest channel that is still at least as fast as the request
    /// (or the fastest one when none is).
    /// </summary>
    internal sealed class ChannelSelector : IChannelSelector
    {
        private readonly Func<List<ICacheChannel>> getChannels;
        private readonly IReadOnlyList<uint> channelIds;
        private readonly bool dataStoredOutsideSqlRace;

        /// <param name="getChannels">The parameter's channels as the data stores hold them.</param>
        /// <param name="channelIds">Limits the choice to these channels; empty for all.</param>
        /// <param name="dataStoredOutsideSqlRace">True when the data is read from elsewhere (a
        /// mounted file): every channel is handed over and the reader decides.</param>
        public ChannelSelector(Func<List<ICacheChannel>> getChannels, IReadOnlyList<uint> channelIds, bool dataStoredOutsideSqlRace)
        {
            this.getChannels = getChannels;
            this.channelIds = channelIds ?? new List<uint>();
            this.dataStoredOutsideSqlRace = dataStoredOutsideSqlRace;
        }

        public List<ICacheChannel> GetChannelsForRequest(long requestedInterval, bool useSubSampling)
        {
            var channels = getChannels() ?? new List<ICacheChannel>();
            if (channelIds.Count > 0)
            {
                channels = channels.Where(x => channelIds.Contains(x.Id)).ToList();
            }

            if (dataStoredOutsideSqlRace)
            {
                return channels;
            }

            var result = channels.Where(x => !IsPeriodic(x.DataSource)).ToList();
            var periodic = channels
                .Where(x => x.DataSource == ChannelDataSourceType.Periodic || (useSubSampling && x.DataSource == ChannelDataSourceType.SubSampledPeriodic))
                .ToList();

            if (periodic.Count > 0)
            {
                var chosen = periodic.Where(x => x.Interval > 0 && x.Interval <= requestedInterval).OrderByDescending(x => x.Interval).FirstOrDefault()
                             ?? periodic.OrderBy(x => x.Interval).First();
                result.Add(chosen);
            }

            return result;
        }

        private static bool IsPeriodic(ChannelDataSourceType dataSource)
        {
            return dataSource == ChannelDataSourceType.Periodic || dataSource == ChannelDataSourceType.SubSampledPeriodic;
        }
    }
}
