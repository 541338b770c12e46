using System.Collections.Generic;
using System.Text;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Statistics;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// The statistics of one parameter that have been worked out for time ranges (laps), kept in
    /// the session's statistics repository under the parameter identifier, so they are not worked
    /// out again.
    /// </summary>
    internal sealed class StatisticsStore
    {
        private readonly IStatisticsRepository statisticsRepository;
        private readonly byte[] qualifiedParameterIdentifier;

        public StatisticsStore(IStatisticsRepository statisticsRepository, string parameterIdentifier)
        {
            this.statisticsRepository = statisticsRepository;
            qualifiedParameterIdentifier = Encoding.UTF8.GetBytes(parameterIdentifier);
        }

        public void Add(TimeRange timeRange, IParameterDataStatistics statistics)
        {
            statisticsRepository.AddStatistics(qualifiedParameterIdentifier, timeRange, statistics);
        }

        public bool TryGet(TimeRange timeRange, out IParameterDataStatistics statistics)
        {
            IDictionary<TimeRange, IParameterDataStatistics> stored = statisticsRepository.GetStatistics(qualifiedParameterIdentifier);
            statistics = null;
            return stored != null && stored.TryGetValue(timeRange, out statistics);
        }
    }
}
