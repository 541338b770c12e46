using System;
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Statistics
{
    /// <summary>
    /// The statistics rows of a local file: one row per session, qualified parameter identifier
    /// and time range in the Statistics table.
    /// </summary>
    internal partial class SqliteStatisticsDal
    {
        /// <summary>
        /// A row that clashes with an existing one on a unique key of the table replaces it instead
        /// of failing. So writing statistics again for the same row overwrites them.
        /// </summary>
        private const string InsertSql = @"INSERT OR REPLACE INTO [Statistics]
            ([SessionId], [QualifiedParameterIdentifier], [StartTime], [EndTime], [MinimumValue], [MaximumValue], [MeanValue],
             [StandardDeviation], [MinimumTime], [MaximumTime], [MinimumStatus], [MaximumStatus], [NumberOfSamples],
             [SumOfSampleValues], [SumOfSquaredSampleValues], [CreateDateTime])
            VALUES
            (@pSessionId, @pQualifiedParameterIdentifier, @pStartTime, @pEndTime, @pMinimumValue, @pMaximumValue, @pMeanValue,
             @pStandardDeviation, @pMinimumTime, @pMaximumTime, @pMinimumStatus, @pMaximumStatus, @pNumberOfSamples,
             @pSumOfSampleValues, @pSumOfSquaredSampleValues, @pCreateDateTime)";

        /// <summary>
        /// Returns an empty dictionary when the session and parameter have no rows. The identifier
        /// is compared as a binary value, byte for byte.
        /// </summary>
        public IDictionary<TimeRange, IParameterDataStatistics> GetStatistics(int sessionId, byte[] qualifiedParameterIdentifier)
        {
            var statisticsTable = new Dictionary<TimeRange, IParameterDataStatistics>();
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                helper.AddParameter("pQualifiedParameterIdentifier", ParameterDirection.Input, DbType.Binary, qualifiedParameterIdentifier);
                using (var reader = helper.ExecuteDataReader(@"SELECT [StartTime], [EndTime], [MinimumValue], [MaximumValue], [MeanValue],
                        [StandardDeviation], [MinimumTime], [MaximumTime], [MinimumStatus], [MaximumStatus], [NumberOfSamples],
                        [SumOfSampleValues], [SumOfSquaredSampleValues]
                    FROM [Statistics]
                    WHERE [SessionId] = @pSessionId AND [QualifiedParameterIdentifier] = @pQualifiedParameterIdentifier"))
                {
                    while (reader.Read())
                    {
                        // The ordinals follow the column order of the SELECT above. Reordering
                        // either one changes which column lands in which field.
                        var timerange = new TimeRange(reader.GetInt64(0), reader.GetInt64(1));
                        // This assigns through the indexer rather than calling Add, so two rows
                        // with the same time range do not throw; the last one read wins.
                        statisticsTable[timerange] = new ParameterDataStatistics()
                        {
                            MinimumValue = reader.GetDouble(2),
                            MaximumValue = reader.GetDouble(3),
                            MeanValue = reader.GetDouble(4),
                            StandardDeviation = reader.GetDouble(5),
                            MinimumTime = reader.GetInt64(6),
                            MaximumTime = reader.GetInt64(7),
                            MinimumStatus = reader.GetDataStatusType(8),
                            MaximumStatus = reader.GetDataStatusType(9),
                            NumberOfSamples = reader.GetInt32(10),
                            SumOfSampleValues = reader.GetDouble(11),
                            SumOfSquaredSampleValues = reader.GetDouble(12)
                        };
                    }
                }
            }

            return statisticsTable;
        }

        /// <summary>
        /// Writes one row on its own connection with no transaction of its own.
        /// </summary>
        public void AddStatistics(int sessionId, byte[] qualifiedParameterIdentifier, TimeRange timerange, IParameterDataStatistics statistics)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                AddStatisticsRow(helper, sessionId, qualifiedParameterIdentifier, timerange, statistics);
            }
        }

        /// <summary>
        /// Writes the statistics of every parameter for the time range in one transaction.
        /// </summary>
        public void AddStatistics(int sessionId, TimeRange timerange, IDictionary<byte[], IParameterDataStatistics> statistics)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                // The transaction needs an open connection. Every row below goes through this same
                // helper, so all of them fall inside it.
                helper.OpenConnection();
                using (var transaction = helper.BeginTransaction())
                {
                    foreach (var parameterStatistics in statistics)
                    {
                        AddStatisticsRow(helper, sessionId, parameterStatistics.Key, timerange, parameterStatistics.Value);
                    }

                    // Commit is reached only after every row has been written. An empty dictionary
                    // commits a transaction with no rows.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// A null identifier deletes the time range's statistics of every parameter.
        /// </summary>
        public void DeleteStatistics(int sessionId, byte[] qualifiedParameterIdentifier, TimeRange timerange)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                // A null identifier is sent as DBNull so that the IS NULL test in the WHERE clause
                // matches and selects every parameter.
                helper.AddParameter("pQualifiedParameterIdentifier", ParameterDirection.Input, DbType.Binary, (object)qualifiedParameterIdentifier ?? DBNull.Value);
                helper.AddParameter("pStartTime", ParameterDirection.Input, DbType.Int64, timerange.StartTime);
                helper.AddParameter("pEndTime", ParameterDirection.Input, DbType.Int64, timerange.EndTime);
                // Start and end must both match exactly. Rows whose time range only overlaps this
                // one are kept.
                helper.ExecuteNonQuery(@"DELETE FROM [Statistics]
                    WHERE [SessionId] = @pSessionId AND [StartTime] = @pStartTime AND [EndTime] = @pEndTime
                      AND (@pQualifiedParameterIdentifier IS NULL OR [QualifiedParameterIdentifier] = @pQualifiedParameterIdentifier)");
            }
        }

        private static void AddStatisticsRow(SQLiteDataHelper helper, int sessionId, byte[] qualifiedParameterIdentifier, TimeRange timerange, IParameterDataStatistics statistics)
        {
            // The batch overload reuses one helper for every row, so the previous row's parameters
            // are cleared before this row's are added.
            helper.Reset();
            helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
            helper.AddParameter("pQualifiedParameterIdentifier", ParameterDirection.Input, DbType.Binary, qualifiedParameterIdentifier);
            helper.AddParameter("pStartTime", ParameterDirection.Input, DbType.Int64, timerange.StartTime);
            helper.AddParameter("pEndTime", ParameterDirection.Input, DbType.Int64, timerange.EndTime);
            helper.AddParameter("pMinimumValue", ParameterDirection.Input, DbType.Double, statistics.MinimumValue.LimitValue());
            helper.AddParameter("pMaximumValue", ParameterDirection.Input, DbType.Double, statistics.MaximumValue.LimitValue());
            helper.AddParameter("pMeanValue", ParameterDirection.Input, DbType.Double, statistics.MeanValue.LimitValue());
            helper.AddParameter("pStandardDeviation", ParameterDirection.Input, DbType.Double, statistics.StandardDeviation.LimitValue());
            helper.AddParameter("pMinimumTime", ParameterDirection.Input, DbType.Int64, statistics.MinimumTime);
            helper.AddParameter("pMaximumTime", ParameterDirection.Input, DbType.Int64, statistics.MaximumTime);
            // The status is stored as Int16 and read back with GetDataStatusType. Its values must
            // fit in a short.
            helper.AddParameter("pMinimumStatus", ParameterDirection.Input, DbType.Int16, (short)statistics.MinimumStatus);
            helper.AddParameter("pMaximumStatus", ParameterDirection.Input, DbType.Int16, (short)statistics.MaximumStatus);
            helper.AddParameter("pNumberOfSamples", ParameterDirection.Input, DbType.Int32, statistics.NumberOfSamples);
            helper.AddParameter("pSumOfSampleValues", ParameterDirection.Input, DbType.Double, statistics.SumOfSampleValues.LimitValue());
            helper.AddParameter("pSumOfSquaredSampleValues", ParameterDirection.Input, DbType.Double, statistics.SumOfSquaredSampleValues.LimitValue());
            // This is the UTC time of this write, so a replaced row takes the time of the new
            // write.
            helper.AddParameter("pCreateDateTime", ParameterDirection.Input, DbType.DateTime, DateTime.UtcNow);
            helper.ExecuteNonQuery(InsertSql);
        }
    }
}
