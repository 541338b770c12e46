/*
 * Ties each statistics call to the current session. Every method reads SessionId from the stored
 * context and forwards the call to the IStatisticsDal. DataAccessFactory resolves that DAL once,
 * in the constructor, from the context's connection context. SessionId is read on each call rather
 * than copied, so the repository follows any change to the context's session.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Statistics
{
    /// <summary>
    /// Statistics repository
    /// </summary>
    internal class StatisticsRepository : IStatisticsRepository
    {
        private readonly ISessionContext sessionContext;
        private readonly IStatisticsDal statisticsDal;

        public StatisticsRepository(ISessionContext sessionContext)
        {
            this.sessionContext = sessionContext;
            // The DAL is resolved from ConnectionContext, unlike the item repositories, which pass
            // the whole session context to the factory.
            statisticsDal = DataAccessFactory.GetInstance<IStatisticsDal>(sessionContext.ConnectionContext);
        }

        public IDictionary<TimeRange, IParameterDataStatistics> GetStatistics(byte[] qualifiedParameterIdentifier)
        {
            return statisticsDal.GetStatistics(sessionContext.SessionId, qualifiedParameterIdentifier);
        }

        public void AddStatistics(byte[] qualifiedParameterIdentifier, TimeRange timeRange, IParameterDataStatistics statistics)
        {
            statisticsDal.AddStatistics(sessionContext.SessionId, qualifiedParameterIdentifier, timeRange, statistics);
        }

        public void AddStatistics(TimeRange timeRange, IDictionary<byte[], IParameterDataStatistics> statistics)
        {
            statisticsDal.AddStatistics(sessionContext.SessionId, timeRange, statistics);
        }

        public void DeleteStatistics(byte[] qualifiedParameterIdentifier, TimeRange timerange)
        {
            statisticsDal.DeleteStatistics(sessionContext.SessionId, qualifiedParameterIdentifier, timerange);
        }

        public void DeleteStatistics(TimeRange timerange)
        {
            // Passing null for the identifier makes the DAL leave that parameter off, so the
            // delete is limited by session and time range only.
            DeleteStatistics(null, timerange);
        }
    }
}
