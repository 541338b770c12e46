/*
 * Reads, writes and deletes per-parameter statistics in SQL Server through stored procedures. Each
 * method makes one procedure call with a new SqlServerDataHelper. Statistics are identified by
 * session, a byte-array qualified parameter identifier and a time range given as start and end. A
 * single statistic is sent as scalar parameters. A whole set for one time range is packed into a
 * DataTable and sent in one call as a table-valued parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.Repositories.Statistics
{
    /// <summary>
    /// SqlServer Statistics access implementation
    /// </summary>
    internal class SqlServerStatisticsDal : DataAccessBase, IStatisticsDal
    {
        public SqlServerStatisticsDal(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
        }

        public IDictionary<TimeRange, IParameterDataStatistics> GetStatistics(int sessionId, byte[] qualifiedParameterIdentifier)
        {
            var statisticsTable = new Dictionary<TimeRange, IParameterDataStatistics>();

            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                helper.AddParameter("pQualifiedParameterIdentifier", ParameterDirection.Input, SqlDbType.VarBinary, qualifiedParameterIdentifier);

                // The procedure must return the columns named below. GetOrdinal throws if one is
                // missing, and that happens before any row is read.
                using (var reader = helper.ExecuteDataReader("dbo.prc_StatisticsGetByQualifiedIdentifier"))
                {
                    // Ordinals are resolved once, so the loop reads each row by index instead of
                    // matching names every time.
                    int startTimeOrdinal = reader.GetOrdinal("StartTime");
                    int endTimeOrdinal = reader.GetOrdinal("EndTime");
                    int minimumValueOrdinal = reader.GetOrdinal("MinimumValue");
                    int maximumValueOrdinal = reader.GetOrdinal("MaximumValue");
                    int meanValueOrdinal = reader.GetOrdinal("MeanValue");
                    int standardDeviationOrdinal = reader.GetOrdinal("StandardDeviation");
                    int minimumTimeOrdinal = reader.GetOrdinal("MinimumTime");
                    int maximumTimeOrdinal = reader.GetOrdinal("MaximumTime");
                    int minimumStatusOrdinal = reader.GetOrdinal("MinimumStatus");
                    int maximumStatusOrdinal = reader.GetOrdinal("MaximumStatus");
                    int numberOfSamplesOrdinal = reader.GetOrdinal("NumberOfSamples");
                    int sumOfSampleValuesOrdinal = reader.GetOrdinal("SumOfSampleValues");
                    int sumOfSquaredSampleValuesOrdinal = reader.GetOrdinal("SumOfSquaredSampleValues");

                    while (reader.Read())
                    {
                        // Each row becomes one entry keyed by its own start and end time. All rows
                        // belong to the session and identifier passed in.
                        var timerange = new TimeRange(reader.GetLongValue(startTimeOrdinal), reader.GetLongValue(endTimeOrdinal));
                        var statistics = new ParameterDataStatistics()
                        {
                            MinimumValue = reader.GetDoubleValue(minimumValueOrdinal),
                            MaximumValue = reader.GetDoubleValue(maximumValueOrdinal),
                            MeanValue = reader.GetDoubleValue(meanValueOrdinal),
                            StandardDeviation = reader.GetDoubleValue(standardDeviationOrdinal),
                            MinimumTime = reader.GetLongValue(minimumTimeOrdinal),
                            MaximumTime = reader.GetLongValue(maximumTimeOrdinal),
                            MinimumStatus = reader.GetDataStatusType(minimumStatusOrdinal),
                            MaximumStatus = reader.GetDataStatusType(maximumStatusOrdinal),
                            NumberOfSamples = reader.GetIntValue(numberOfSamplesOrdinal),
                            SumOfSampleValues = reader.GetDoubleValue(sumOfSampleValuesOrdinal),
                            SumOfSquaredSampleValues = reader.GetDoubleValue(sumOfSquaredSampleValuesOrdinal)
                        };

                        // The indexer is used instead of Add, so a row whose time range equals an
                        // earlier key replaces that entry instead of throwing.
                        statisticsTable[timerange] = statistics;
                    }
                }
            }

            return statisticsTable;
        }

        public void AddStatistics(int sessionId, byte[] qualifiedParameterIdentifier, TimeRange timerange, IParameterDataStatistics statistics)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                helper.AddParameter("pQualifiedParameterIdentifier", ParameterDirection.Input, SqlDbType.VarBinary, qualifiedParameterIdentifier);
                helper.AddParameter("pStartTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.StartTime);
                helper.AddParameter("pEndTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.EndTime);
                // Minimum and maximum are sent unchanged, while the mean, the standard deviation
                // and both sums pass through LimitValue first.
                helper.AddParameter("pMinimumValue", ParameterDirection.Input, SqlDbType.Float, statistics.MinimumValue);
                helper.AddParameter("pMaximumValue", ParameterDirection.Input, SqlDbType.Float, statistics.MaximumValue);
                helper.AddParameter("pMeanValue", ParameterDirection.Input, SqlDbType.Float, statistics.MeanValue.LimitValue());
                helper.AddParameter("pStandardDeviation", ParameterDirection.Input, SqlDbType.Float, statistics.StandardDeviation.LimitValue());
                helper.AddParameter("pMinimumTime", ParameterDirection.Input, SqlDbType.BigInt, statistics.MinimumTime);
                helper.AddParameter("pMaximumTime", ParameterDirection.Input, SqlDbType.BigInt, statistics.MaximumTime);
                // Statuses are sent as TinyInt, so their numeric values must lie between 0 and
                // 255.
                helper.AddParameter("pMinimumStatus", ParameterDirection.Input, SqlDbType.TinyInt, statistics.MinimumStatus);
                helper.AddParameter("pMaximumStatus", ParameterDirection.Input, SqlDbType.TinyInt, statistics.MaximumStatus);
                helper.AddParameter("pNumberOfSamples", ParameterDirection.Input, SqlDbType.Int, statistics.NumberOfSamples);
                helper.AddParameter("pSumOfSampleValues", ParameterDirection.Input, SqlDbType.Float, statistics.SumOfSampleValues.LimitValue());
                helper.AddParameter("pSumOfSquaredSampleValues", ParameterDirection.Input, SqlDbType.Float, statistics.SumOfSquaredSampleValues.LimitValue());

                helper.ExecuteNonQuery("dbo.prc_StatisticsInsert");
            }
        }

        public void AddStatistics(int sessionId, TimeRange timerange, IDictionary<byte[], IParameterDataStatistics> statistics)
        {
            // Sends every entry of the dictionary for one session and time range in a single
            // procedure call. The DataTable is disposed when the call returns or throws.
            using (var statisticsTable = ConstructStatisticsTable(statistics))
            {
                using (var helper = new SqlServerDataHelper(ConnectionString))
                {
                    helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                    helper.AddParameter("pStartTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.StartTime);
                    helper.AddParameter("pEndTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.EndTime);
                    // Structured marks a table-valued parameter. SQL Server matches its columns by
                    // position, so the column order built in ConstructStatisticsTable must follow
                    // the table type that the procedure declares.
                    helper.AddParameter("pStatisticsTable", ParameterDirection.Input, SqlDbType.Structured, statisticsTable);

                    helper.ExecuteNonQuery("dbo.prc_StatisticsBulkInsert");
                }
            }
        }

        private DataTable ConstructStatisticsTable(IDictionary<byte[], IParameterDataStatistics> statistics)
        {
            // Column types are given as CLR type name strings; for example,
            // typeof(byte[]).ToString() yields "System.Byte[]".
            var dataTable = new DataTable("StatisticsTable");
            dataTable.AddColumns(new List<ColumnNameType>
            {
                new() { Name = "QualifiedParameterIdentifier", Type = typeof (byte[]).ToString() },
                new() { Name = "MinimumValue", Type = typeof (double).ToString() },
                new() { Name = "MaximumValue", Type = typeof (double).ToString() },
                new() { Name = "MeanValue", Type = typeof (double).ToString() },
                new() { Name = "StandardDeviation", Type = typeof (double).ToString() },
                new() { Name = "MinimumTime", Type = typeof (long).ToString() },
                new() { Name = "MaximumTime", Type = typeof (long).ToString() },
                new() { Name = "MinimumStatus", Type = typeof (byte).ToString() },
                new() { Name = "MaximumStatus", Type = typeof (byte).ToString() },
                new() { Name = "NumberOfSamples", Type = typeof (int).ToString() },
                new() { Name = "SumOfSampleValues", Type = typeof (double).ToString() },
                new() { Name = "SumOfSquaredSampleValues", Type = typeof (double).ToString() }
            });

            // Looking each statistic up with a key taken from Keys works even with byte-array
            // keys, because the keys are the dictionary's own instances. An empty dictionary gives
            // a table with columns but no rows, and that table is still sent.
            foreach (var qualifiedParameterIdentifier in statistics.Keys)
            {
                // Rows.Add takes values by position, so they must stay in the column order above.
                // Unlike the single insert, minimum and maximum also pass through LimitValue here.
                dataTable.Rows.Add(
                    qualifiedParameterIdentifier,
                    statistics[qualifiedParameterIdentifier].MinimumValue.LimitValue(),
                    statistics[qualifiedParameterIdentifier].MaximumValue.LimitValue(),
                    statistics[qualifiedParameterIdentifier].MeanValue.LimitValue(),
                    statistics[qualifiedParameterIdentifier].StandardDeviation.LimitValue(),
                    statistics[qualifiedParameterIdentifier].MinimumTime,
                    statistics[qualifiedParameterIdentifier].MaximumTime,
                    statistics[qualifiedParameterIdentifier].MinimumStatus,
                    statistics[qualifiedParameterIdentifier].MaximumStatus,
                    statistics[qualifiedParameterIdentifier].NumberOfSamples,
                    statistics[qualifiedParameterIdentifier].SumOfSampleValues.LimitValue(),
                    statistics[qualifiedParameterIdentifier].SumOfSquaredSampleValues.LimitValue());
            }
            return dataTable;
        }

        public void DeleteStatistics(int sessionId, byte[] qualifiedParameterIdentifier, TimeRange timerange)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                // With a null identifier the parameter is not added at all, so the procedure runs
                // with only the session and time range.
                // StatisticsRepository.DeleteStatistics(TimeRange) uses this path.
                if (qualifiedParameterIdentifier != null)
                {
                    helper.AddParameter("pQualifiedParameterIdentifier", ParameterDirection.Input, SqlDbType.VarBinary, qualifiedParameterIdentifier);
                }
                helper.AddParameter("pStartTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.StartTime);
                helper.AddParameter("pEndTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.EndTime);

                helper.ExecuteNonQuery("dbo.prc_StatisticsDelete");
            }
        }
    }
}
