/*
 * Implements IStatisticsRepository with no storage. Every add and delete returns at once, and
 * GetStatistics returns a new empty dictionary on each call, so a lookup never finds statistics,
 * not even ones just added.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Statistics
{
    internal sealed class NullStatisticsRepository : IStatisticsRepository
    {
        public IDictionary<TimeRange, IParameterDataStatistics> GetStatistics(byte[] qualifiedParameterIdentifier)
        {
            return new Dictionary<TimeRange, IParameterDataStatistics>();
        }

        public void AddStatistics(TimeRange timeRange, IDictionary<byte[], IParameterDataStatistics> statistics)
        {
        }

        public void AddStatistics(byte[] qualifiedParameterIdentifier, TimeRange timeRange, IParameterDataStatistics statistics)
        {
        }

        public void DeleteStatistics(byte[] qualifiedParameterIdentifier, TimeRange timeRange)
        {
        }

        public void DeleteStatistics(TimeRange timeRange)
        {
        }
    }
}
