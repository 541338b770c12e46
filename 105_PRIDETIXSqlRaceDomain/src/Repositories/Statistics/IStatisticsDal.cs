/*
 * Reads, adds and deletes per-parameter data statistics for a session, keyed by a byte-array
 * parameter identifier and a TimeRange; one AddStatistics overload stores many parameters for a
 * single range.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Statistics
{
    internal interface IStatisticsDal
    {
        IDictionary<TimeRange, IParameterDataStatistics> GetStatistics(int sessionId, byte[] qualifiedParameterIdentifier);
        void AddStatistics(int sessionId, byte[] qualifiedParameterIdentifier, TimeRange timerange, IParameterDataStatistics statistics);
        void DeleteStatistics(int sessionId, byte[] qualifiedParameterIdentifier, TimeRange timerange);
        void AddStatistics(int sessionId, TimeRange timerange, IDictionary<byte[], IParameterDataStatistics> statistics);
    }
}
