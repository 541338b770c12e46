/*
 * Session-specific statistics store whose methods omit the session id the DAL takes; one
 * DeleteStatistics overload takes only a time range, with no parameter identifier.
 */
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Statistics
{
    internal interface IStatisticsRepository : ISessionSpecific
    {
        IDictionary<TimeRange, IParameterDataStatistics> GetStatistics(byte[] qualifiedParameterIdentifier);
        void AddStatistics(byte[] qualifiedParameterIdentifier, TimeRange timeRange, IParameterDataStatistics statistics);
        void DeleteStatistics(byte[] qualifiedParameterIdentifier, TimeRange timeRange);
        void DeleteStatistics(TimeRange timeRange);
        /// <summary>
        /// The dictionary keys are byte arrays, which the default comparer matches by reference,
        /// not by content.
        /// </summary>
        void AddStatistics(TimeRange timeRange, IDictionary<byte[], IParameterDataStatistics> statistics);
    }
}
