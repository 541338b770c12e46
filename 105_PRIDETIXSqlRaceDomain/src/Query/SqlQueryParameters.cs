/*
 * Collects the named SQL parameters for one query and hands them to Dapper as DynamicParameters.
 * BuildNewParameter names values in sequence, @P0, @P1 and so on. AddParameter stores an integer
 * under a name the caller chooses, as invariant-culture text.
 */
namespace PRIDETIX.SqlRace.Domain.Query
{
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess.Dapper;
    using System.Collections.Concurrent;
    using System.Data;
    using System.Globalization;

    internal class SqlQueryParameters
    {
        private readonly ConcurrentDictionary<string, QueryParameterInfo> queryParameters =
            new ConcurrentDictionary<string, QueryParameterInfo>();

        public QueryParameterInfo BuildNewParameter(string value)
        {
            var queryParameter = new QueryParameterInfo(GetNextParameterIdentifier(), value);

            // TryAdd ignores a name that is already present, so the first value stored under a
            // name is kept; AddParameter behaves the same way.
            this.queryParameters.TryAdd(queryParameter.Name, queryParameter);

            return queryParameter;
        }

        private int parameterId = 0;

        private string GetNextParameterIdentifier() => $"@P{this.parameterId++}";

        public DynamicParameters GetDynamicParameters()
        {
            var parameters = new DynamicParameters();
            foreach (var dataItem in this.queryParameters.Values)
                parameters.Add(dataItem.Name, dataItem.Value, DbType.String, ParameterDirection.Input);
            return parameters;
        }

        public void AddParameter(string name, int value)
        {
            var queryParameter = new QueryParameterInfo(name, value.ToString(CultureInfo.InvariantCulture));

            this.queryParameters.TryAdd(queryParameter.Name, queryParameter);
        }
    }
}
