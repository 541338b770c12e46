/*
 * Stores and loads statistics for a session, keyed by a qualified parameter identifier byte array
 * and a TimeRange. GetStatistics reads every stored range of one parameter into a dictionary. One
 * AddStatistics overload inserts a single record through scalar parameters. The other sends many
 * parameters that share one range as a table-valued parameter built by ConstructStatisticsTable.
 * DeleteStatistics removes records for a range, either for one parameter or, when the identifier
 * is null, without sending that parameter. Floating-point values pass through LimitValue before
 * they are written, in the ways noted at each write.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace PRIDETIX.SqlRace.Domain.Repositories.Statistics
{
    internal class StatisticsDal : DataAccessBase, IStatisticsDal
    {
        public StatisticsDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
            
        }

        public IDictionary<TimeRange, IParameterDataStatistics> GetStatistics(int sessionId, byte[] qualifiedParameterIdentifier)
        {
            var result = new Dictionary<TimeRange, IParameterDataStatistics>();

            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                // The identifier bytes are sent as VarBinary and must match the bytes used when
                // the statistics were stored.
                dh.AddParameter("pQualifiedParameterIdentifier", ParameterDirection.Input, SqlDbType.VarBinary, qualifiedParameterIdentifier);
                using (var reader = dh.ExecuteDataReader("dbo.prc_StatisticsGetByQualifiedIdentifier"))
                {
                    // All thirteen ordinals are resolved once before reading. If the procedure
                    // omits any of these columns, GetOrdinal throws before any row is read.
                    var startTimeOrdinal = reader.GetOrdinal("StartTime");
                    var endTimeOrdinal = reader.GetOrdinal("EndTime");
                    var minimumValueOrdinal = reader.GetOrdinal("MinimumValue");
                    var maximumValueOrdinal = reader.GetOrdinal("MaximumValue");
                    var meanValueOrdinal = reader.GetOrdinal("MeanValue");
                    var standardDeviationOrdinal = reader.GetOrdinal("StandardDeviation");
                    var minimumTimeOrdinal = reader.GetOrdinal("MinimumTime");
                    var maximumTimeOrdinal = reader.GetOrdinal("MaximumTime");
                    var minimumStatusOrdinal = reader.GetOrdinal("MinimumStatus");
                    var maximumStatusOrdinal = reader.GetOrdinal("MaximumStatus");
                    var numberOfSamplesOrdinal = reader.GetOrdinal("NumberOfSamples");
                    var sumOfSampleValuesOrdinal = reader.GetOrdinal("SumOfSampleValues");
                    var sumOfSquaredSampleValuesOrdinal = reader.GetOrdinal("SumOfSquaredSampleValues");
                    
                    while (reader.Read())
                    {
                        // Each row becomes one entry: its start and end times form the key, and
                        // the remaining columns fill a ParameterDataStatistics.
                        var timerange = new TimeRange(reader.GetLongValue(startTimeOrdinal), reader.GetLongValue(endTimeOrdinal));
                        var stats = new ParameterDataStatistics()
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
                        // Assigning through the indexer rather than calling Add means a later row
                        // with an equal TimeRange replaces the earlier one instead of throwing
                        // ArgumentException, so the last such row wins.
                        result[timerange] = stats;
                    }
                }
            }

            return result;
        }

        public void AddStatistics(int sessionId, byte[] qualifiedParameterIdentifier, TimeRange timerange, IParameterDataStatistics statistics)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                dh.AddParameter("pQualifiedParameterIdentifier", ParameterDirection.Input, SqlDbType.VarBinary, qualifiedParameterIdentifier);
                dh.AddParameter("pStartTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.StartTime);
                dh.AddParameter("pEndTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.EndTime);
                // MinimumValue and MaximumValue are sent as they are here, while the mean,
                // standard deviation and both sums go through LimitValue first.
                dh.AddParameter("pMinimumValue", ParameterDirection.Input, SqlDbType.Float, statistics.MinimumValue);
                dh.AddParameter("pMaximumValue", ParameterDirection.Input, SqlDbType.Float, statistics.MaximumValue);
                dh.AddParameter("pMeanValue", ParameterDirection.Input, SqlDbType.Float, statistics.MeanValue.LimitValue());
                dh.AddParameter("pStandardDeviation", ParameterDirection.Input, SqlDbType.Float, statistics.StandardDeviation.LimitValue());
                dh.AddParameter("pMinimumTime", ParameterDirection.Input, SqlDbType.BigInt, statistics.MinimumTime);
                dh.AddParameter("pMaximumTime", ParameterDirection.Input, SqlDbType.BigInt, statistics.MaximumTime);
                // Both status values are sent as TinyInt, so their numeric values must fit in a
                // single byte.
                dh.AddParameter("pMinimumStatus", ParameterDirection.Input, SqlDbType.TinyInt, statistics.MinimumStatus);
                dh.AddParameter("pMaximumStatus", ParameterDirection.Input, SqlDbType.TinyInt, statistics.MaximumStatus);
                dh.AddParameter("pNumberOfSamples", ParameterDirection.Input, SqlDbType.Int, statistics.NumberOfSamples);
                dh.AddParameter("pSumOfSampleValues", ParameterDirection.Input, SqlDbType.Float, statistics.SumOfSampleValues.LimitValue());
                dh.AddParameter("pSumOfSquaredSampleValues", ParameterDirection.Input, SqlDbType.Float, statistics.SumOfSquaredSampleValues.LimitValue());

                dh.ExecuteNonQuery("dbo.prc_StatisticsInsert");
            }
        }

        /// <summary>
        /// Every entry shares one session and one time range. Only the identifier and the
        /// statistics vary from row to row of the table-valued parameter.
        /// </summary>
        public void AddStatistics(int sessionId, TimeRange timerange, IDictionary<byte[], IParameterDataStatistics> statistics)
        {
            // The DataTable is built before the DataHelper and disposed after it, so it stays
            // alive until the bulk insert has run.
            using (var table = this.ConstructStatisticsTable(statistics))
            {
                using (var dh = new DataHelper(ConnectionString))
                {
                    dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                    dh.AddParameter("pStartTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.StartTime);
                    dh.AddParameter("pEndTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.EndTime);
                    // The table goes in as a Structured parameter. The column order set in
                    // ConstructStatisticsTable must match the table type that
                    // prc_StatisticsBulkInsert expects.
                    dh.AddParameter("pStatisticsTable", ParameterDirection.Input, SqlDbType.Structured, table);

                    dh.ExecuteNonQuery("dbo.prc_StatisticsBulkInsert");
                }
            }
        }

        /// <summary>
        /// Builds one row per dictionary entry, in the dictionary's enumeration order. An empty
        /// dictionary gives a table with columns but no rows, and the bulk insert still runs.
        /// Unless the caller's dictionary uses a custom comparer, byte[] keys compare by reference,
        /// so two arrays with equal contents are separate keys and produce two rows.
        /// </summary>
        private DataTable ConstructStatisticsTable(IDictionary<byte[], IParameterDataStatistics> statistics)
        {
            var table = new DataTable("StatisticsTable");
            table.AddColumns(new List<ColumnNameType>()
            {
                new ColumnNameType() { Name = "QualifiedParameterIdentifier", Type = "System.Byte[]" },
                new ColumnNameType() { Name = "MinimumValue", Type = "System.Double" },
                new ColumnNameType() { Name = "MaximumValue", Type = "System.Double" },
                new ColumnNameType() { Name = "MeanValue", Type = "System.Double" },
                new ColumnNameType() { Name = "StandardDeviation", Type = "System.Double" },
                new ColumnNameType() { Name = "MinimumTime", Type = "System.Int64" },
                new ColumnNameType() { Name = "MaximumTime", Type = "System.Int64" },
                new ColumnNameType() { Name = "MinimumStatus", Type = "System.Byte" },
                new ColumnNameType() { Name = "MaximumStatus", Type = "System.Byte" },
                new ColumnNameType() { Name = "NumberOfSamples", Type = "System.Int32" },
                new ColumnNameType() { Name = "SumOfSampleValues", Type = "System.Double" },
                new ColumnNameType() { Name = "SumOfSquaredSampleValues", Type = "System.Double" }
            });

            // Each statistic is fetched by key once per column. Unlike the single-record insert,
            // minimum and maximum also go through LimitValue here, as do the mean, standard
            // deviation and sums.
            foreach (var qualifiedId in statistics.Keys)
            {
                // Values are placed by position, in the column order declared above, and each cell
                // must convert to its column's declared type.
                table.Rows.Add(
                    qualifiedId,
                    statistics[qualifiedId].MinimumValue.LimitValue(),
                    statistics[qualifiedId].MaximumValue.LimitValue(),
                    statistics[qualifiedId].MeanValue.LimitValue(),
                    statistics[qualifiedId].StandardDeviation.LimitValue(),
                    statistics[qualifiedId].MinimumTime,
                    statistics[qualifiedId].MaximumTime,
                    statistics[qualifiedId].MinimumStatus,
                    statistics[qualifiedId].MaximumStatus,
                    statistics[qualifiedId].NumberOfSamples,
                    statistics[qualifiedId].SumOfSampleValues.LimitValue(),
                    statistics[qualifiedId].SumOfSquaredSampleValues.LimitValue());
            }
            
            return table;
        }

        /// <summary>
        /// Removes statistics for the given session and time range, either for one parameter or
        /// without a parameter filter.
        /// </summary>
        public void DeleteStatistics(int sessionId, byte[] qualifiedParameterIdentifier, TimeRange timerange)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                // A null identifier means the parameter is not added at all, rather than being
                // sent as a database null.
                if (qualifiedParameterIdentifier != null)
                {
                    dh.AddParameter("pQualifiedParameterIdentifier", ParameterDirection.Input, SqlDbType.VarBinary, qualifiedParameterIdentifier);
                }

                dh.AddParameter("pStartTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.StartTime);
                dh.AddParameter("pEndTime", ParameterDirection.Input, SqlDbType.BigInt, timerange.EndTime);

                dh.ExecuteNonQuery("dbo.prc_StatisticsDelete");
            }
        }
    }
}
